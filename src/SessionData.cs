/*
 * Holds session state that outlives scene loads in a single lazily created object: the loaded
 * level packs, the current pack, values for the level screens, and the scene to load next. Setting
 * LoadScene resets time scale and tutorial state, stores the target name and opens the
 * "LoadingScreen" scene, which can read it back through the getter. Reading CurrentLevelPack
 * before any pack is assigned builds a one-level placeholder pack and grants inventory; assigning
 * a pack clears backToEditor, and both paths pass the pack to Ixrarex.Instance.StartPack. Saving
 * and restoring game state go to a GameController component found by object name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SessionData
{
    private static SessionData instance = null;
    public bool      backToEditor    = false;
    private GameObject gameController   = null;
    public bool      fullDecks       = true;
    public int cardsInDeck    = 0;
       
    // use this to controll gameflow from other scenes
    private string sceneToLoad;

    public bool readyForNextLevel = false;

    public bool returnFromMenu = false;

    public event EventHandler skipAnim;

    private SessionData()
    {
        LevelPacks = new List<LevelPack>();
        LoadedPacks = new Dictionary<string, object>();
        // Looked up again by _getController while none is held or the held one was destroyed;
        // with no GameController in the scene, SaveGameState and RestoreGameState do nothing.
        gameController = GameObject.Find("GameController");
    }
    
    /// <summary>
    /// The first read creates the object and every later read returns that same object, so state
    /// survives scene changes.
    /// </summary>
    public static SessionData Instance
    {
        get 
        {
            if (instance == null)
            {
                instance = new SessionData();
            }
            return instance;
        }
    }

    public List<LevelPack> LevelPacks
    {
        get;
        set;
    }

    public Dictionary<string, object> LoadedPacks
    {
        get;
        set;
    }

    public class LevelScoreOverride {
        public string uuid;
        public int blue_dot;
        public int green_dot;
        public int gold_dot;
    }
    public List<LevelScoreOverride> scoresOverride = new List<LevelScoreOverride>();
    //Progress

    public LevelPack CurrentLevelPack
    {
        get
        {
            // With no pack assigned, a placeholder "DevPack" is built with one level, per-level
            // arrays of length 1, and coins and powerups added to the Inventory; since the field
            // is then set, this happens again only after null is assigned.
            if (currentLevelPack == null)
            {
                backToEditor = true;
                currentLevelPack = new LevelPack();
                currentLevelPack.Restart();

                currentLevelPack.ThirdStarOverride = 30000;
                currentLevelPack.LevelsCount = 1;
                currentLevelPack.PackName = "DevPack";
                currentLevelPack.StarsLoaded = 0;

                currentLevelPack.CurrentLevel = 1;

                currentLevelPack.ScoreOnTable = new int[1];
                currentLevelPack.CardsOnTable = new int[1];
                currentLevelPack.Score = new int[1];

                Inventory.Instance.AddItem(Item.COINS, 10000);
                Inventory.Instance.AddItem(EPowerup.Shuffle, 10);
                Inventory.Instance.AddItem(EPowerup.Undo, 10);
                Inventory.Instance.AddItem(EPowerup.DeckRestore, 10);
                Ixrarex.Instance.StartPack(currentLevelPack);
            }
            return currentLevelPack;
        }
        set
        {
            // Any assignment, null included, clears backToEditor, and a null assignment makes the
            // next read build the placeholder again.
            backToEditor = false;
            currentLevelPack = value;
            Ixrarex.Instance.StartPack(currentLevelPack);
        }
    }

    public string tempLvlName
    {
        get;
        set;
    }

    public string tempLvlPathToRestore
    {
        get;
        set;
    }

    private LevelPack currentLevelPack;

    public bool NextChapterUnlocked
    {
        get;
        set;
    }

    public string UnlockedPackUuid
    {
        get;
        set;
    }

    public int LastChapter
    {
        get;
        set;
    }

    public int CardsOnTableOnCurrentLevel
    {
        get;
        set;
    }

    public string CurrentLevelUuid
    {
        get; 
        set;
    }

    public int StarsToShowInLvlSelector 
    {
        get; 
        set;
    }

    public void FireSkipAnimEvent()
    {
        // Invoke is called directly, so at least one handler must be subscribed to skipAnim first.
        skipAnim.Invoke(this, new EventArgs());
    }

    public string LoadScene
    {
        get
        {
            return sceneToLoad;
        }
        set 
        {
            // Time scale goes back to 1 and tutorial GUI and progress are cleared before the
            // loading scene starts.
            Time.timeScale = 1.0f;
            Tutorial.Instance.ClearGUI(false);
            Tutorial.Instance.ClearProgress();
            sceneToLoad = value;                
            readyForNextLevel = false;
            Application.LoadLevel("LoadingScreen");
        }
    }

    public void SaveLvlPacks(WyrmTale.JSON node) {
		// Every pack writes its progress into the same node, in list order.
		for (int i = 0; i < LevelPacks.Count; i++) {
			LevelPacks[i].SaveProgress(node);
		}
	}

    public void SaveGameState()
    {
        GameObject controller = _getController();
        if (controller != null)
        {

            controller.GetComponent<Garnodex.GameController>().SaveGame();
        }
    }

    public void RestoreGameState()
    {
        GameObject controller = _getController();
        if (controller != null)
        {
            controller.GetComponent<Garnodex.GameController>().RestoreGame();
        }
    }

    internal void Load(WyrmTale.JSON json)
    {
        // Only LoadedPacks and UnlockedPackUuid are replaced; LevelPacks is left as it is.
        this.LoadedPacks = json.ToJSON("lvlPacks").fields;
        this.UnlockedPackUuid = json.ToString("visualUnlockPack");
    }

    internal void Save(WyrmTale.JSON json)
    {
    }

    GameObject _getController()
    {
        // Unity makes a destroyed GameObject compare equal to null, so after a scene change the
        // controller is looked up again.
        if (this.gameController == null)
        {
            this.gameController = GameObject.Find("GameController");
        }
        return this.gameController;
    }

    public bool ReturnFromGameScene()
    {
        // This is also true once the placeholder pack exists, since any read of CurrentLevelPack
        // creates one.
        if(currentLevelPack == null) {
            return false;
        }
        return true;
    }

    public int GetCollectedStars() {
        int stars = 0;
        // Adds StarsLoaded over all packs, for example 3 and 5 give 8; an empty list gives 0.
        for (int i = 0; i < LevelPacks.Count; i++) {
            stars += LevelPacks[i].StarsLoaded;
        }
        return stars;
    }
}
