/// <summary>
/// Resources paths of the music tracks: the menu's and one for each table theme.
/// </summary>
public static class Music
{
	public const string MENU = "Music/menu";
	public const string BEACH = "Music/beach";
	public const string GOLD = "Music/gold";
	public const string ICE = "Music/ice";
	public const string LEATHER = "Music/leather";
	public const string MALACHITE = "Music/malachite";
	public const string PURPLE = "Music/purple";
	public const string TABLE = "Music/table";
	public const string TAROT = "Music/tarot";
	public const string TRUNK = "Music/trunk";
}
