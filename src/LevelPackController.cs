using UnityEngine;
using System.Collections.Generic;
using WyrmTale;
using UnityEngine.UI;

/// <summary>
/// Presents the LevelSelector creates packs and body elements to accommodate
/// all chapters.
/// </summary>
public class LevelPackController : MonoBehaviour
{
	public GameObject HorizontalLayoutPanel;
	public GameObject ScrollBar;
	public Text ChapterName;
	public LevelPackHUD hud;
	public GameObject coinPrefab;
	/// <summary>
	/// Stored loaded packs and pings to their game objects.
	/// </summary>
	Dictionary<LevelPack, GameObject> lvlPacks = new Dictionary<LevelPack, GameObject>();
	/// <summary>
	/// Chapters are provided from server and cohere to LevelPacks.
	/// They are just groups that puts packs together and provides information like name or requered stars to unlock pack.
	/// </summary>
	List<Chapter> chapters;
	/// <summary>
	/// Blockers to chapters. They are symbolicly creating another screens with some kind of requirement to possess in
	/// order to unlock chapter.
	/// </summary>
	List<Blocker> blockers = new List<Blocker>();
	/// <summary>
	/// Counting of all screens except the main ones. These are blocking screens.
	/// </summary>
	int otherScreensCount;
	/// <summary>
	/// Gets or sets the last unlocked chapter.
	/// </summary>
	/// <value>The last unlocked.</value>
	public LevelPack LastUnlocked { get; set; }

	public GameObject catcher;

	private int acknowledgedCoins;
	
	void Awake ()
	{
		chapters = _getChaptersList ();
		_createLevelPacks (chapters);
	}
	
	void Start ()
	{
		_sortPacks (LevelPackConfig.COLUMNS_ON_PAGE, GridLayoutGroup.Constraint.FixedColumnCount);
		hud.SetStars (_countCollectedStars ());
		_lockChapters ();

		// initial sound loading
		SoundController.Instance.LoadSound (Sounds.LVL_SELECTOR_PAGE_CHANGE);

		SoundController.Instance.PlayMusic(Music.MENU);

		// stats queued so far, also those an earlier run kept in session.dat
		Ixrarex.Instance.TrySynchronizeData ();
	}

	/// <summary>
	/// On destroy we need to remove referenses to be sure that our instances will die.
	/// </summary>
	void OnDestroy ()
	{
		chapters = null;
		lvlPacks = null;
		SpawnPool.UnloadObject(coinPrefab);
		SpawnPool.DestroyPool();
	}

	void OnEnable()
	{
		float toShowRewardDelay = 1.75f;
		bool unlockChaptersAfter = false;

		// The coin total before this session's star reward. The inventory already holds the reward
		// coins, but they are not yet shown as collected.
		acknowledgedCoins = Inventory.Instance.GetItemCount(Item.COINS) - (SessionData.Instance.StarsToShowInLvlSelector * LevelPackConfig.COINS_FOR_STAR);
		// OnEnable runs after Awake and before Start, so lvlPacks is already filled here but the
		// pages are not laid out yet.
		if (SessionData.Instance.StarsToShowInLvlSelector != 0) {
			// Each new star adds one second before blockers are handled. Example: 2 stars gives
			// 1.75 + 2 = 3.75 s.
			toShowRewardDelay += SessionData.Instance.StarsToShowInLvlSelector * 1f;
			// lvlPacks is keyed by LevelPack instance, so the matching instance is looked up by
			// name in SessionData.LevelPacks. _createLevelPacks filled that list with the same
			// instances.
			LevelPack lvl = SessionData.Instance.LevelPacks.Find (p => p.PackName == SessionData.Instance.CurrentLevelPack.PackName);
			GameObject currentPack = lvlPacks [lvl].gameObject;
			EffectsController.TryShowCoins (SessionData.Instance.StarsToShowInLvlSelector * LevelPackConfig.COINS_FOR_STAR, currentPack.transform.position);
			currentPack.GetComponent<PackPrefab> ().ShowStarAnim (SessionData.Instance.StarsToShowInLvlSelector);
			// Lowers only the displayed count by the reward, so the flying coins can add it back
			// on screen.
			hud.RemoveCoins(SessionData.Instance.StarsToShowInLvlSelector * LevelPackConfig.COINS_FOR_STAR);
			// Cleared so the reward animation plays once per result.
			SessionData.Instance.StarsToShowInLvlSelector = 0;
		}

		if (SessionData.Instance.UnlockedPackUuid != string.Empty && SessionData.Instance.UnlockedPackUuid != null) {
			LevelPack lvl = SessionData.Instance.LevelPacks.Find (p => p.PackName == SessionData.Instance.UnlockedPackUuid);
			float unlockDelay = 1f;
			// Reaching the first pack of a chapter may satisfy a stars blocker. The unlock
			// animation then waits for the reward and the blocker removal. Example: 3.75 s reward
			// delay and one ready blocker gives 1.5 + 1.5 + 3.75 - 0.5 = 6.25 s.
			if (lvl.PositionInChapter == 1) { // first pack
				unlockChaptersAfter = true;
				unlockDelay = 1.5f;
				// Exactly one of the two blockade removals is scheduled per enable;
				// unlockChaptersAfter picks which one.
				Invoke ("_removeBlockadeAndUnlockChapters", toShowRewardDelay);
				if (lvl.ChapterId != 1) // only if new pack is from different chapter, first one - no need for that
					Invoke ("_moveToNewPackScreen", toShowRewardDelay + 0.1f);
				for (int i = 0; i < blockers.Count; i++) { // adding a little time for each blockade
					// Active is set only in Start, so the blockers _sortPacks will show are those not yet completed.
					if (!Player.RestoredChaptersBlockadeCompleted.Contains (blockers [i].Id) && blockers [i].BlockType == LockScreen.STARS_LOCK &&
						blockers [i].Amount <= _countCollectedStars ()) {
						unlockDelay += 1.5f;
					}
				}
				unlockDelay += toShowRewardDelay - 0.5f; 
			}
			lvlPacks [lvl].GetComponent<PackPrefab> ().ShowUnlockAnim (unlockDelay);
			// Cleared and saved so the unlock animation does not replay on the next visit.
			SessionData.Instance.UnlockedPackUuid = string.Empty;
			SessionData.Instance.SaveGameState ();
		}
		if (!unlockChaptersAfter) {
			Invoke ("_removeBlockade", toShowRewardDelay);
		}
	}

	/// <summary>
	/// Moves player (DragSnapper) to new pack screen that has been unlocked.
	/// </summary>
	void _moveToNewPackScreen ()
	{
		HorizontalLayoutPanel.transform.parent.GetComponent<DragSnapper> ().SetScreen (GetPackPosition (LastUnlocked));
	}

	/// <summary>
	/// First we look for a blocker. If possesing stars are enough, the blocker is removed and chapters are unlocked.
	/// </summary>
	void _removeBlockadeAndUnlockChapters ()
	{
		_removeBlockScreen(true);
	}

	/// <summary>
	/// First we look for a blocker. If possesing stars are enough, the blocker is removed.
	/// </summary>
	void _removeBlockade ()
	{
		_removeBlockScreen(false);
	}

	/// <summary>
	/// Removes / unlock previous blocker screen based on star count.
	/// </summary>
	void _removeBlockScreen(bool unlockChapters)
	{
		// Removes at most one blocker per call; the break also keeps RemoveAt from disturbing the
		// loop.
		for (int i = 0; i < blockers.Count; i++) {
			if (blockers [i].Active && blockers [i].BlockType == LockScreen.STARS_LOCK &&
				blockers [i].Amount <= _countCollectedStars ()) {
				// Input stays blocked for the whole 3.25 s sequence: scroll to the blocker, slide
				// away at 2.25 s, then rebuild.
				_lockScreen ();
				Invoke ("_unlockScreen", 3.25f);
				HorizontalLayoutPanel.transform.parent.GetComponent<DragSnapper> ().SetScreen (blockers [i].IndexInLvlSelector);
				if (unlockChapters) {
					if (IsInvoking ("_moveToNewPackScreen"))
						CancelInvoke ("_moveToNewPackScreen");
					Invoke ("_moveScreenForward", 2.25f);
                    Invoke("_refreshView", 3.25f);
				} else {
					Invoke ("_moveScreenBack", 2.25f);
					Invoke ("_refreshViewLastScreen", 3.25f);
				}
				// Recorded so that _sortPacks does not create this blocking screen again on later
				// loads.
				Player.RestoredChaptersBlockadeCompleted.Add (blockers [i].Id);
				// Destroyed just before the 3.25 s refresh, so _refreshView counts the children
				// without this holder.
				Destroy (blockers [i].Holder, (3.25f - 0.001f));
				blockers [i].Holder.transform.GetChild (0).GetComponent<LockScreen> ().Hide (0.75f);
				blockers.RemoveAt (i);
				// Keeps the page-dot count equal to pack pages plus blocking screens.
				otherScreensCount--;
				break;
			}
		}
		
	}

	/// <summary>
	/// Lock screen via catcher object in canvas.
	/// </summary>
	void _lockScreen ()
	{
		catcher.gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Unlock screen. I mean remove the overlayed catcher.
	/// </summary>
	void _unlockScreen ()
	{
		catcher.gameObject.SetActive (false);
	}
	/// <summary>
	/// Moves DragSnapper to next screen.
	/// </summary>
	void _moveScreenForward ()
	{
		HorizontalLayoutPanel.transform.parent.GetComponent<DragSnapper> ().NextScreen ();
	}
	
	/// <summary>
	/// Moves DragSnapper to previous screen.
	/// </summary>
	void _moveScreenBack ()
	{
		HorizontalLayoutPanel.transform.parent.GetComponent<DragSnapper> ().PreviousScreen ();
	}

	/// <summary>
	/// Invoke can only call methods by name without arguments, hence these wrappers around
	/// _refreshView(bool).
	/// </summary>
	void _refreshViewLastScreen ()
	{
		_refreshView (true);
	}

	void _refreshView ()
	{
		_refreshView (false);
	}

	void _refreshView (bool lastScreen = false)
	{
		// One dot per child of the panel, which after a removal means pages plus the blocking
		// screens left.
		ScrollBar.GetComponent<MyScrollBar> ().SetScrollBar (HorizontalLayoutPanel.transform.childCount);
		HorizontalLayoutPanel.transform.parent.GetComponent<DragSnapper> ().RefreshView (lastScreen);
		// Chapter indexes become chapter order again plus one for each blocking screen left
		// before them.
		for (int i = 0; i < chapters.Count; i++) {
			chapters [i].IndexInLvlPackSelector = i + blockers.FindAll (b => b.Active && b.BlockAfterChapter <= i).Count;
		}
	}
	/// <summary>
	/// Gets the packs. Used by screens constructor.
	/// </summary>
	/// <returns>The loaded packs.</returns>
	public Dictionary<LevelPack, GameObject> GetPacks ()
	{
		return lvlPacks;
	}

	/// <summary>
	/// Gets the chapters collection.
	/// </summary>
	List<Chapter> _getChaptersList ()
	{
		// Runs from Awake, so chapters and blockers exist before Start lays out the pages.
		List<Chapter> list = new List<Chapter> ();
		TextAsset chaptersFile = Resources.Load<TextAsset> (LevelPackConfig.AVAILABLE_CHAPTERS);
		
		JSON json = new JSON ();
		json.serialized = chaptersFile.ToString ();
		JSON[] chaptersJson = json.ToArray<JSON> ("chapters");
		int position = 0;
		for (int i = 0; i < chaptersJson.Length; i++) {

			// Locked chapters are left out entirely and do not take a position.
			if (chaptersJson [i].ToBoolean ("is_locked"))
				continue;

			Chapter chapter = new Chapter ();
			chapter.Id = chaptersJson [i].ToInt ("id");
			chapter.Name = Language.GetString (chaptersJson [i].ToString ("name"));
			chapter.Packs = new List<JSON> (chaptersJson [i].ToArray<JSON> ("packs"));
			chapter.Thumbnail = chaptersJson [i].ToString ("pic");
			chapter.ReqStars = chaptersJson [i].ToInt ("req_stars");
			chapter.IndexInLvlPackSelector = position;
			list.Add (chapter);
			position++;
		}

		// Overrides are appended to the session list on every load of this screen.
		JSON[] overriding = json.ToArray<JSON> ("score_override");
		for (int i = 0; i < overriding.Length; i++) {
			SessionData.Instance.scoresOverride.Add (new SessionData.LevelScoreOverride () {
				uuid = overriding [i].ToString ("uuid"),
				blue_dot = overriding [i].ToInt ("blue_dot"),
				green_dot = overriding [i].ToInt ("green_dot"),
				gold_dot = overriding [i].ToInt ("gold_dot")
			});
		}

		// fill list of blockers, that can 'block' chapter to be available/visiable in Level selector screen
		JSON[] blockersJson = json.ToArray<JSON> ("blockers");
		for (int i = 0; i < blockersJson.Length; i++) {
			Blocker bl = new Blocker () {
				Id = blockersJson [i].ToInt ("id"),
				BlockAfterChapter = blockersJson [i].ToInt ("block_after"),
				BlockType = blockersJson [i].ToString ("block_type"),
				Amount = blockersJson [i].ToInt ("amount")
			};
			blockers.Add (bl);
		}
		
		return list;
	}

	/// <summary>
	/// Gets the available packs.
	/// </summary>
	/// <returns>List of JSON files ready for creating Levelpacks.</returns>
	/// <param name="packs">Packs. Split's by ','.</param>
	List<JSON> _getAvailablePacks (string packs)
	{
		// Names are trimmed only to build the resource path; packPath keeps the untrimmed name.
		string[] packNames = packs.Split (',');
		List<JSON> packsToLoad = new List<JSON> ();
		
		for (int i = 0; i < packNames.Length; i++) {
			string packInfo = Resources.Load<TextAsset> (LevelPackConfig.PACKS_PATH + packNames [i].Trim () + "/info").text;
			JSON json = new JSON ();
			json.serialized = packInfo;
			json ["packPath"] = packNames [i];
			
			packsToLoad.Add (json);
		}
		return packsToLoad;
	}

	/// <summary>
	/// Creates the level packs.
	/// </summary>
	/// <param name="packs">Packs.</param>
	void _createLevelPacks (List<Chapter> chapters)
	{
		// Rebuilt from scratch. The pack order here is chapter order, which the previous-pack
		// lookup below depends on.
		SessionData.Instance.LevelPacks.Clear ();

		for (int i = 0; i < chapters.Count; i++) {
			for (int j = 0; j < chapters[i].Packs.Count; j++) {
				LevelPack lvl = new LevelPack ();
				lvl.Load (chapters[i].Packs [j]);
				lvl.Image = chapters [i].Thumbnail + "/" + (j+1);
				lvl.PositionInChapter = j+1;
				if (SessionData.Instance.LoadedPacks.ContainsKey (lvl.PackName)) {
					lvl.RestoreProgress ((JSON)SessionData.Instance.LoadedPacks [lvl.PackName]);
				}
				if (i == 0 && j == 0) { // first chapter and first pack
					lvl.IsLocked = false;
				}
				if (i > 0 && j == 0) { // first pack in another chapter, its locked by default even if player has completed all packs before
					// This is the last pack of the previous chapter, because packs are appended in
					// order.
					LevelPack last = SessionData.Instance.LevelPacks [SessionData.Instance.LevelPacks.Count-1]; // grab last pack from previous chapter
					if (last.BestScore > 0 && last.StarsLoaded > 0) { // if has something to acknowledge
						lvl.IsLocked = false;
					}
				}
				// Later unlocked packs overwrite earlier ones, so this ends as the last unlocked
				// pack in play order.
				if (!lvl.IsLocked) { // unlocked packs means lastly unlocked!
					LastUnlocked = lvl;
                }
				GameObject obj = _loadLevelPackPrefab ();
				obj.GetComponent<PackPrefab> ().SetPack (lvl);
				lvlPacks.Add (lvl, obj);
				SessionData.Instance.LevelPacks.Add (lvl);
			}
		}
		// Needs at least one unlocked pack. The first pack of the first chapter is always
		// unlocked, so the first chapter must have a pack.
		lvlPacks [LastUnlocked].GetComponent<PackPrefab> ().IndicateLastPack ();
	}

	GameObject _loadLevelPackPrefab ()
	{
		return Instantiate (Resources.Load<GameObject> (LevelPackConfig.LVL_PACK_PREFAB));
	}

	/// <summary>
	/// Sort packs into defined number of Grid's.
	/// </summary>
	/// <param name="elementsCount">Elements count allowed in one screen at the moment.</param>
	/// <param name="constraint">Grid layout group constrain - count of elements in vertical and horisontal direction.</param>
	void _sortPacks (int elementsCount, GridLayoutGroup.Constraint constraint)
	{
		int totalRequredScreens = 0; // how many screens in total we need to acomodate all packs in HorizontalLayoutPanel.
		for (int i = 0; i < chapters.Count; i++) {

			// we look if it is necessary to place a blocking screen
			Blocker block = blockers.Find (b => b.BlockAfterChapter == i);
			// a completed blocker does not need its blocking screen
			if (block != null && !Player.RestoredChaptersBlockadeCompleted.Contains (block.Id)) {
				// if blocker exist we instanciate it form holder (see creation of GridLayoutNamed and Holder stucture in hierarchy for more information)
				GameObject blockHolder = Instantiate (Resources.Load ("LevelPacks/Holder")) as GameObject;
				blockHolder.transform.SetParent (HorizontalLayoutPanel.transform, false);
				// place the prefab
				GameObject lockScreen = Instantiate (Resources.Load<GameObject> ("LevelPacks/LockScreen"));
				// setting it`s type and needed amounts of something to gain for smooth scale of progress bar
				lockScreen.GetComponent<LockScreen> ().SetType (block.BlockType, block.Amount);
				lockScreen.transform.SetParent (blockHolder.transform, false);
				lockScreen.transform.localScale = new Vector3 (1, 1, 1);

				// adding 1 screen to counter
				otherScreensCount++;

				// updating other chapters indexes in HorizontalLayout panel
				for (int j = i; j < chapters.Count; j++) {
					chapters [j].IndexInLvlPackSelector++;
				}

				// setting blocker to be active
				block.Active = true;
				block.IndexInLvlSelector = i;
				// giving a holder
				block.Holder = blockHolder;
				// only stars can block chapters now becase of implemented in DragSnapper lazy loading system. Other blockers like trophy and others cant properly work.
				if (block.BlockType == LockScreen.STARS_LOCK) {
					// A stars blocker overrides the chapter's own star requirement, which
					// _lockChapters then uses.
					chapters [i].ReqStars = block.Amount;
				}
			}

			// calculating required by screen transform component screens needed to hold amount of packs
			int screensCount = Mathf.CeilToInt (chapters [i].Packs.Count / (2f * elementsCount));
			// storing references to them
			List<GameObject> gridLayouts = new List<GameObject> ();
			for (int j = 0; j < screensCount; j++) {
				// instantiating prefab
				GameObject namedGridHolder = Instantiate (Resources.Load<GameObject> ("LevelPacks/GridLayoutNamed"));

				// setting up grid
				namedGridHolder.transform.FindChild ("GridLayout").GetComponent<GridLayoutGroup> ().constraint = constraint;
				namedGridHolder.transform.FindChild ("GridLayout").GetComponent<GridLayoutGroup> ().constraintCount = elementsCount;
				// adding chapter name
				namedGridHolder.transform.FindChild ("ChapterName").GetComponent<Text> ().text = chapters [i].Name;
				// adding instantiated grids to list
				gridLayouts.Add (namedGridHolder.transform.FindChild ("GridLayout").gameObject);
				// attaching instantiated prefab to panel that holds all inside TransformPanels
				namedGridHolder.transform.SetParent (HorizontalLayoutPanel.transform, false);
				// setting to default local scale (somewhy calculated reverce scale based A LOT on parent object)
				namedGridHolder.transform.localScale = new Vector3 (1, 1, 1);
			}

			// now we are ready to position packs in their grid
			int posInGrid = 0; // if we place packs in last 4 positions - we must rotate it to right direction for styles
			int gridNum = 0; // what grid we are in
			// for all packs in this chapter
			List<LevelPack> chapterPacks = new List<LevelPack> (lvlPacks.Keys).FindAll (lvl => lvl.ChapterId == chapters [i].Id);
			foreach (var pack in chapterPacks) {
				// The 6 must equal 2 * elementsCount, or packs land on the wrong page or past
				// PACKS_POS.
				if (posInGrid >= 6) { // grid (screen) layout includes 6 packs (3x2)
					gridNum++;
					posInGrid = 0;
				}
				// instantiate special holder that hold positions of packs in canvas (positions that we precalculated for all
				// level packs
				GameObject holder = Instantiate (Resources.Load ("LevelPacks/Holder")) as GameObject;
				// attaching it to a grid (this is transform screen #N that layouts packs in it to visible area and being
				// managed by DragSnapper)
				holder.transform.SetParent (gridLayouts [gridNum].transform, false);
				// attaching instance to a holder
				lvlPacks [pack].transform.SetParent (holder.transform);
				// reseting to default local position internal of parent
				lvlPacks [pack].GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (0, 0, 0);
				// setting canvas scale manulay to 1 because calculation is CRAZY and unimplicable hardware wise - Unity is borring.
				lvlPacks [pack].transform.localScale = new Vector3 (1, 1, 1);
				// placing it into it`s positon (LevelPackConfig)
				lvlPacks [pack].transform.gameObject.GetComponent<RectTransform> ().anchoredPosition3D = LevelPackConfig.PACKS_POS [posInGrid];
				// setting special look based on position
				lvlPacks [pack].GetComponent<PackPrefab> ().SetPackLook (posInGrid, posInGrid);
				posInGrid++;

			}
			totalRequredScreens += gridLayouts.Count;
			gridNum++;
		}
		
		RectTransform rt = HorizontalLayoutPanel.GetComponent<RectTransform> ();
		HorizontalLayoutPanel.transform.parent.GetComponent<DragSnapper> ().StartSnapper ();
		// The dot count includes the blocking screens as well as the pack pages.
		ScrollBar.GetComponent<MyScrollBar> ().SetScrollBar (totalRequredScreens + otherScreensCount);
		ScrollBar.GetComponent<Scrollbar> ().enabled = false;

	}

	/// <summary>
	/// Locks the level by star count required. Because player can play other chapter that has been unlocked
	/// but can have no prerequsite points to play this chapter. Levelpacks are created with GRID pattern in
	/// to screens (transform).
	/// </summary>
	void _lockChapters ()
	{
		int stars = _countCollectedStars ();
		bool accumulate = false;
		for (int i = 0; i < chapters.Count; i++) {
			// Once a chapter is locked, every later chapter is locked too, even if it needs fewer
			// stars. Example: with 10 stars and requirements 0, 20, 5, the last two chapters are
			// locked.
			if (chapters [i].ReqStars > stars || accumulate) { // now is a time to lock
				List<LevelPack> locks = SessionData.Instance.LevelPacks.FindAll (p => p.ChapterId == chapters [i].Id);
				for (int j = 0; j < locks.Count; j++) {
					locks [j].IsLocked = true;
					lvlPacks [locks [j]].GetComponent<PackPrefab> ().LockPack ();
				}
				accumulate = true;
			}
		}
	}

	/// <summary>
	/// Name scale goes 1 to 0.1 and back while alpha goes 1 to 0 and back. The text is swapped at
	/// zero alpha so the change is not seen.
	/// </summary>
	public void ChangeChapterName (int chapterIndex)
	{

		Chapter chapter = chapters.Find (c => c.IndexInLvlPackSelector == chapterIndex);
		string newName = string.Empty;
		if (chapter != null) {
			newName = chapter.Name;
		}
		LeanTween.value (ChapterName.gameObject, 1f, 0.1f, 0.2f).setOnUpdate ((float val) => {
			ChapterName.transform.localScale = new Vector3 (val, val, 1f);
		}).setLoopPingPong ().loopCount = 2;
		LeanTween.value (gameObject, 1f, 0f, 0.2f).setOnUpdate ((float val) => {
			Color c = ChapterName.color;
			c.a = val;
			ChapterName.color = c;
			if (val == 0f) {
				ChapterName.text = newName;
			}
		}).setLoopPingPong ().loopCount = 2;
	}

	public void ChangeChapterNameInstant(int chapterIndex)
	{
		Chapter chapter = chapters.Find (c => c.IndexInLvlPackSelector == chapterIndex);
		if (chapter != null) {
			ChapterName.text = chapter.Name;
		} else {
			ChapterName.text = string.Empty;
		}
	}

	/// <summary>
	/// Simply returns the amount of stars that player have.
	/// </summary>
	int _countCollectedStars ()
	{
		// Stars are counted from the loaded packs, not read from the HUD or the session.
		int stars = 0;
		foreach (var pack in lvlPacks) {
			stars += pack.Key.StarsLoaded;
		}
		return stars;
	}

	/// <summary>
	/// Gets the screen position of specific lvl pack.
	/// </summary>
	/// <returns>The pack position.</returns>
	/// <param name="pack">Pack.</param>
	public int GetPackPosition (LevelPack pack)
	{
		// Throws if the pack's chapter was skipped as locked in the chapters file.
		Chapter chapter = chapters.Find (c => c.Id == pack.ChapterId);
		return chapter.IndexInLvlPackSelector;
	}

	/// <summary>
	/// Gets the chapter position.
	/// </summary>
	/// <returns>The chapter position.</returns>
	/// <param name="chapterId">Chapter identifier.</param>
	public int GetChapterPosition (int chapterId)
	{
		Chapter chapter = chapters.Find(c => c.Id == chapterId);
		return chapter.IndexInLvlPackSelector;
	}
}

/// <summary>
/// Chapter class
/// </summary>
public class Chapter
{
	public int Id { get; set; }

	public string Name { get; set; }

	public string Thumbnail { get; set; }

	public List<JSON> Packs { get; set; }

	public int ReqStars { get; set; }

	public int IndexInLvlPackSelector { get; set; }
}

/// <summary>
/// Blocker class
/// </summary>
public class Blocker
{
	public int Id {  get; set; }

	public bool Active { get; set; }

	public int BlockAfterChapter { get; set; }

	public string BlockType { get; set; }

	public int Amount { get; set; }

	public int IndexInLvlSelector { get; set; }

	public GameObject Holder { get; set; }
}
