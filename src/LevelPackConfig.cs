/*
 * Holds static tuning data for level packs: resource paths, the page grid, per-slot placement of
 * packs, score thresholds for stars and dot colours, and item costs. The const members are fixed,
 * while the other statics are plain fields any code can reassign at runtime.
 */
using UnityEngine;

public static class LevelPackConfig
{
    public const string LVL_PACK_PREFAB = "LevelPacks/LevelPackPrefab";
    public const string AVAILABLE_CHAPTERS = "Levels/Chapters";

    public const int ROWS_ON_PAGE = 2;     //Rows on one map
    public const int COLUMNS_ON_PAGE = 3;  //Columns on one map

    //-------------------------------------------------------------------------
    //Constants
    //-------------------------------------------------------------------------
    private static string   currentPlatform = "iphone";

    /// <summary>
    /// Built once when the class initialises, so reassigning currentPlatform afterwards leaves this
    /// path unchanged.
    /// </summary>
    public static string    PACKS_PATH      = "Levels/" + currentPlatform + "/adventures/";

    /// <summary>
    /// PACKS_POS, PACKS_ROTATION and PACKS_PIVOTS each hold six entries, matching ROWS_ON_PAGE ×
    /// COLUMNS_ON_PAGE = 6.
    /// </summary>
    public static Vector3[] PACKS_POS = new Vector3[] 
    {
        new Vector3(0f, 0f, 0f),
        new Vector3(0f, -15f, 0f),
        new Vector3(0f, 0f, 0f),
        new Vector3(0f, 0f, 0f),
        new Vector3(0f, -5f, 0f),
        new Vector3(0f, 15f, 0f)
    };

    /// <summary>
    /// Only the z component is non-zero in these entries.
    /// </summary>
    public static Vector3[] PACKS_ROTATION = new Vector3[] 
    {
        new Vector3( 0f, 0f, -1f),
        new Vector3( 0f, 0f, 0.2f),
        new Vector3( 0f, 0f, -2f),
        new Vector3( 0f, 0f, -3f),
        new Vector3( 0f, 0f, -1f),
        new Vector3( 0f, 0f, 1f)
    };

    public static Vector2[] PACKS_PIVOTS = new Vector2[] 
    {
        new Vector2(0.5f, 0.5f),
        new Vector2(15f, 0.5f),
        new Vector2(0.5f, 0.5f),
        new Vector2(2f, 0.5f),
        new Vector2(0.5f, 0.5f),
        new Vector2(-2f, 0.5f)
    };

    public static string    FRAMES_PATH     = "LevelPacks/Frames/";
    public static string    SHADOW_PATH     = "LevelPacks/Shadows/";

    //-------------------------------------------------------------------------
    public static int   SMALL_PACK_FIRST_STAR   = 19000;
    public static int   SMALL_PACK_SECOND_STAR  = 23000;
    public static int   SMALL_PACK_THIRD_STAR   = 33000;

    public static int   BIG_PACK_FIRST_STAR     = 35000;
    public static int   BIG_PACK_SECOND_STAR    = 43000;
    public static int   BIG_PACK_THIRD_STAR     = 60000;

    public static int   COINS_FOR_STAR          = 20;

    //-------------------------------------------------------------------------
    public static int   RED_DOT_POINTS  = -1;
    public static int   BLUE_DOT_POINTS = 0;
    public static int   GREEN_DOT_POINTS = 1;
    public static int   GOLD_DOT_POINTS = 2;

    //small table
    public static int SMALL_TABLE_BLUE_DOT = 2000;
    public static int SMALL_TABLE_GREEN_DOT = 4500;
    public static int SMALL_TABLE_GOLD_DOT = 7000;
    //big table
    public static int BIG_TABLE_BLUE_DOT = 8000;
    public static int BIG_TABLE_GREEN_DOT = 13000;
    public static int BIG_TABLE_GOLD_DOT = 16500;

    //challenge small table
    public static int CHALLENGE_TABLE_BLUE_DOT = 3000;
    public static int CHALLENGE_TABLE_GREEN_DOT = 6000;
    public static int CHALLENGE_TABLE_GOLD_DOT = 8000;
    //challenge big table
    public static int CHALLENGE_BIG_TABLE_BLUE_DOT = 12000;
    public static int CHALLENGE_BIG_TABLE_GREEN_DOT = 16500;
    public static int CHALLENGE_BIG_TABLE_GOLD_DOT = 20000;

    //-------------------------------------------------------------------------
    public static int WILDCARD_COST         = 500;
    public static int WILDCARD_JOKER_COST   = 1500;
}
