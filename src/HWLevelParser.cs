/// <summary>
/// The LayoutParser Level uses for layout text that does not start with "{". The project holds
/// no layout of another format, so what this reads is a JSON layout behind a byte-order mark or
/// blank lines, as text editors may save it; any other text is refused.
/// </summary>
public class HWLevelParser : LayoutParser
{
	public Level LoadLevel(string text)
	{
		string layout = text.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
		if (layout.StartsWith("{"))
		{
			return new JSONLevelParser().LoadLevel(layout);
		}

		string start = layout.Length > 20 ? layout.Substring(0, 20) : layout;
		throw new System.FormatException("Unknown level layout format: \"" + start + "\"");
	}
}
