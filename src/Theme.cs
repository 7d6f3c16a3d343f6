using System.Collections.Generic;

/// <summary>
/// A level's look: the theme's name and the details placed on its table.
/// </summary>
public class Theme
{
	public string ThemeName { get; set; }
	public List<ThemeDetail> Details { get; set; }

	/// <summary>
	/// Keeps its own list, so later changes to the given one don't reach a level made from it.
	/// </summary>
	public Theme(string themeName, List<ThemeDetail> details)
	{
		ThemeName = themeName;
		Details = new List<ThemeDetail>(details);
	}
}
