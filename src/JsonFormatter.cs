/*
 * Re-indents JSON text in a single pass, four spaces a level, by tracking only the nesting depth
 * and whether it is inside a string; it does not parse or check the JSON. Whitespace outside
 * strings is dropped and rebuilt, so indented input comes out the same as compact input.
 */
using System.Text;

/// <summary>
/// Indents compact JSON text, one value a line, so saved levels and styles can be read and diffed.
/// </summary>
public static class JsonFormatter
{
    private const string INDENT = "    ";

    public static string PrettyPrint(string json)
    {
        StringBuilder sb = new StringBuilder();
        int depth = 0;
        bool inString = false;

        for (int i = 0; i < json.Length; i++)
        {
            char c = json[i];

            // Inside a string every character is copied, and a backslash copies the next one too,
            // so an escaped quote never ends the string.
            if (inString)
            {
                sb.Append(c);
                if (c == '\\' && i + 1 < json.Length)
                {
                    sb.Append(json[++i]);
                }
                else if (c == '"')
                {
                    inString = false;
                }
                continue;
            }

            switch (c)
            {
                case '"':
                    inString = true;
                    sb.Append(c);
                    break;
                case '{':
                case '[':
                    sb.Append(c);
                    // An empty object or array stays on one line.
                    if (i + 1 < json.Length && (json[i + 1] == '}' || json[i + 1] == ']'))
                    {
                        sb.Append(json[++i]);
                        break;
                    }
                    depth++;
                    _newLine(sb, depth);
                    break;
                case '}':
                case ']':
                    // Depth drops before the newline, so a closing bracket lines up with the line
                    // that opened it.
                    depth--;
                    _newLine(sb, depth);
                    sb.Append(c);
                    break;
                case ',':
                    sb.Append(c);
                    _newLine(sb, depth);
                    break;
                case ':':
                    // Every colon outside strings gets one space after it, e.g. {"a":1} becomes {,
                    // "a": 1 and } on three lines.
                    sb.Append(": ");
                    break;
                default:
                    // Existing spaces and line breaks are skipped here, so only _newLine adds
                    // layout.
                    if (!char.IsWhiteSpace(c))
                    {
                        sb.Append(c);
                    }
                    break;
            }
        }

        return sb.ToString();
    }

    private static void _newLine(StringBuilder sb, int depth)
    {
        sb.Append('\n');
        for (int i = 0; i < depth; i++)
        {
            sb.Append(INDENT);
        }
    }
}
