/// <summary>
/// Serializable bundle pairing a table prefab name with a level and its game mode.
/// </summary>
[System.Serializable]
public class SolitaireLevel
{
	public string table;
	public Level level;
	public GameKeeper.GameMode mode;

	public SolitaireLevel(string tablePrefab, Level level, GameKeeper.GameMode mode)
	{
		table = tablePrefab;
		this.level = level;
		this.mode = mode;
	}
}
