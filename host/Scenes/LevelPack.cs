using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	static partial class Scenes
	{
		/// <summary>
		/// LevelPack, the level selector (UI units, 1920 x 1080: 100 = 1 world unit):
		/// - Canvas (CanvasGroup: the background that DailyBonusScript blocks)
		///   - ChapterName: the chapter title Text
		///   - Pager (DragSnapper) / HorizontalLayoutPanel: the pages LevelPackController fills from the prefabs
		///     LevelPacks/GridLayoutNamed (ChapterName, GridLayout), LevelPacks/Holder, LevelPacks/LevelPackPrefab,
		///     LevelPacks/LockScreen
		///   - ArrowLeft, ArrowRight (LevelSelectorArrow, Button: the pager's previous / next screen)
		///   - ScrollBar (Scrollbar, MyScrollBar): DecorLeft, SlidingArea, DecorRight; the page dots are LevelPacks/Link
		///   - HUD (LevelPackHUD): CoinsButton/CoinsLabel (opens the shop's coins), StarsLabel, BankButton (the shop)
		///   - QuitMenu (inactive; Escape shows it): YesButton quits, NoButton hides it
		///   - Catcher (inactive): blocks input while a star gate opens
		///   - LevelPackController (made after EffectsController, whose Awake its OnEnable needs)
		/// - EffectsController: coins (prefab Effects/Coin) fly to CoinsButton
		/// - DailyBonus (DailyBonusScript): Darken, PopupCatcher, PopupDialog (RewardLabel, GetRewardButton), inactive
		/// - MainCamera (size 5.4: the canvas is 1920 x 1080); _http comes from Boot (kept over scene loads)
		/// Prefab Shop/Shop (ShopController) is registered here; the Game scene uses it too.
		/// </summary>
		static void RegisterLevelPack()
		{
			RegisterLevelPackPrefabs();
			Engine.RegisterScene("LevelPack", () =>
			{
				GameObject canvas = Build.Canvas();
				canvas.Add<CanvasGroup>();
				Text chapterName = Build.Text("ChapterName", canvas, "").At(0f, 440f).GetComponent<Text>();

				GameObject pager = Build.Ui("Pager", canvas);
				GameObject panel = Build.Ui("HorizontalLayoutPanel", pager);
				DragSnapper snapper = pager.Add<DragSnapper>();
				snapper.Panel = panel.GetComponent<RectTransform>();
				snapper.ScreenWidth = 1920f;
				GameObject left = Build.Button("ArrowLeft", canvas, snapper.PreviousScreen, "arrow_left").At(-860f, 0f);
				GameObject right = Build.Button("ArrowRight", canvas, snapper.NextScreen, "arrow_right").At(860f, 0f);
				snapper.PreviousArrow = left.Add<LevelSelectorArrow>();
				snapper.NextArrow = right.Add<LevelSelectorArrow>();

				GameObject scrollBar = Build.Ui("ScrollBar", canvas).At(0f, -480f);
				snapper.PageBar = scrollBar.Add<Scrollbar>();
				scrollBar.Add<MyScrollBar>(s =>
				{
					s.Decors = new[] { Build.Image("DecorLeft", scrollBar, "dots_decor_left"), null };
					s.SlidingArea = Build.Ui("SlidingArea", scrollBar);
					s.Decors[1] = Build.Image("DecorRight", scrollBar, "dots_decor_right");
				});

				GameObject hudObject = Build.Ui("HUD", canvas);
				LevelPackHUD hud = hudObject.Add<LevelPackHUD>();
				GameObject coins = Build.Button("CoinsButton", hudObject, hud.OnCoinsClicked, "coins_icon").At(-600f, 480f);
				hud.coinsLabel = Build.Text("CoinsLabel", coins, "").At(110f, 0f).GetComponent<Text>();
				hud.starsLabel = Build.Text("StarsLabel", Build.Image("Stars", hudObject, "star_icon").At(500f, 480f), "").At(90f, 0f).GetComponent<Text>();
				Build.Button("BankButton", hudObject, hud.OnShopClicked, "bank_button").At(820f, 480f);

				GameObject quitMenu = Build.Ui("QuitMenu", canvas).Inactive();
				Build.Image("Darken", quitMenu, "darken");
				Build.Label("Question", quitMenu, "gui_quit_question").At(0f, 100f);
				Build.Label("Text", Build.Button("YesButton", quitMenu, hud.ExitGame, "button_yes").At(-150f, -100f), "gui_yes");
				Build.Label("Text", Build.Button("NoButton", quitMenu, () => quitMenu.SetActive(false), "button_no").At(150f, -100f), "gui_no");
				hud.quitGameMenu = quitMenu;

				GameObject catcher = Build.Image("Catcher", canvas).Inactive();
				catcher.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);

				// made before LevelPackController: its OnEnable sends the reward coins through EffectsController.Instance
				Build.Go("EffectsController").Add<EffectsController>(e =>
				{
					e.coinPrefab = Engine.Prefab("Effects/Coin");
					e.coinTarget = coins.transform;
					e.hud = hud;
				});

				snapper.Controller = Build.Ui("LevelPackController", canvas).Add<LevelPackController>(c =>
				{
					c.HorizontalLayoutPanel = panel;
					c.ScrollBar = scrollBar;
					c.ChapterName = chapterName;
					c.hud = hud;
					c.coinPrefab = Engine.Prefab("Effects/Coin");
					c.catcher = catcher;
				});

				GameObject bonus = Build.Canvas("DailyBonus");
				bonus.Add<DailyBonusScript>(d =>
				{
					d.BackgroundCanvas = canvas.GetComponent<CanvasGroup>();
					d.Darken = Build.Image("Darken", bonus, "darken").Inactive().GetComponent<Image>();
					d.Darken.color = new Color(0f, 0f, 0f, 0f);
					d.PopupCatcher = Build.Image("PopupCatcher", bonus).Inactive();
					d.PopupCatcher.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
					d.PopupDialog = Build.Image("PopupDialog", bonus, "daily_bonus_popup").Scaled(0.8f).Inactive();
					Build.Label("Title", d.PopupDialog, "gui_daily_bonus_title").At(0f, 200f);
					Build.Label("Text", d.PopupDialog, "gui_daily_bonus_text").At(0f, 100f);
					d.RewardLabel = Build.Text("RewardLabel", d.PopupDialog, "").GetComponent<Text>();
					GameObject get = Build.Button("GetRewardButton", d.PopupDialog, d.OnGetRewardButtonClicked, "button_get").At(0f, -200f);
					Build.Label("Text", get, "gui_daily_bonus_button");
				});

				Build.Camera(5.4f);
			});
		}

		static ShopController.Product Product(string id, string category, string item, int amount)
		{
			return new ShopController.Product { Id = id, Category = category, Item = item, Amount = amount };
		}

		/// <summary>
		/// The prefabs the selector loads by path (LevelPacks/...) and the flying coin.
		/// </summary>
		static void RegisterLevelPackPrefabs()
		{
			// one pack: PackPrefab on a Button whose click opens it (or shakes a locked one)
			Build.Prefab("LevelPacks/LevelPackPrefab", () =>
			{
				GameObject root = Build.Image("LevelPackPrefab", null);
				PackPrefab pack = root.Add<PackPrefab>();
				root.Add<Button>().onClick.AddListener(pack.ButtonAction);
				pack.image = Build.Image("Image", root);
				pack.frame = Build.Image("Frame", root);
				pack.darkDetail = Build.Image("DarkDetail", root, "pack_dark_detail");
				pack.label = Build.Image("Label", root, "pack_label").At(0f, -120f);
				pack.packName = Build.Text("PackName", pack.label, "");
				pack.lvlsCount = Build.Text("LevelsCount", pack.label, "");
				pack.trophy = Build.Image("Trophy", root, "trophy").At(90f, 120f);
				pack.starsPanelIn = Build.Image("StarsPanelIn", root, "stars_panel").At(0f, -170f);
				pack.starsPanel = Build.Ui("StarsPanel", root).At(0f, -170f);
				for (int i = 0; i < 3; i++) Build.Image("Star", pack.starsPanel, "star").At(-50f + 50f * i, 0f).Inactive();
				pack.locked = Build.Image("Locked", root, "pack_locked").Inactive();
				pack.head = Build.Image("Head", root, "pack_head").At(0f, 150f).Inactive();
				return root;
			});

			// a page: the chapter name over a grid of 3 x 2 holders
			Build.Prefab("LevelPacks/GridLayoutNamed", () =>
			{
				GameObject root = Build.Ui("GridLayoutNamed");
				Build.Ui("GridLayout", root).Add<GridLayoutGroup>();
				Build.Text("ChapterName", root, "").At(0f, 560f);
				return root;
			});

			// a place in a grid (or a page of its own for a lock screen)
			Build.Prefab("LevelPacks/Holder", () => Build.Ui("Holder"));

			// a star gate before a chapter
			Build.Prefab("LevelPacks/LockScreen", () =>
			{
				GameObject root = Build.Ui("LockScreen");
				root.Add<LockScreen>(l =>
				{
					l.imageToShow = Build.Image("Icon", root).At(0f, 200f).GetComponent<Image>();
					l.textToShow = Build.Text("Text", root, "").GetComponent<Text>();
					l.bar = Build.Image("Bar", root, "lock_bar").At(0f, -200f).GetComponent<Image>();
					l.counter = Build.Text("Counter", root, "").At(0f, -200f).GetComponent<Text>();
					l.star = Build.Sprite("lock_star");
					l.trophy = Build.Sprite("lock_trophy");
				});
				return root;
			});

			// a page dot
			Build.Prefab("LevelPacks/Link", () => Build.Image("Link", null, "dot"));

			// a flying coin (EffectsController)
			Build.Prefab("Effects/Coin", () => Build.SpriteObj("Coin", null, "coin").Scaled(0.5f));

			// the shop (ShopController.Show, from the selector's coins and bank buttons and from the game):
			// a row a product, named by its id, buying it; a close button; the store's answer
			Build.Prefab(ShopController.PREFAB_PATH, () =>
			{
				GameObject root = Build.Canvas("Shop");
				ShopController shop = root.Add<ShopController>();
				Build.Image("Background", root, "shop_background");
				Build.Label("Title", root, "gui_shop").At(0f, 440f);
				shop.Products = new[]
				{
					Product("coins_1000", "inapp_currency", Item.COINS, 1000),
					Product("coins_5000", "inapp_currency", Item.COINS, 5000),
					Product("shuffle_5", "inapp_powerup", EPowerup.Shuffle.ToString(), 5),
					Product("undo_5", "inapp_powerup", EPowerup.Undo.ToString(), 5),
					Product("deckrestore_5", "inapp_powerup", EPowerup.DeckRestore.ToString(), 5),
				};
				for (int i = 0; i < shop.Products.Length; i++)
				{
					string id = shop.Products[i].Id;
					GameObject row = Build.Button(id, root, () => shop.Buy(id), "shop_row").At(0f, 300f - 140f * (i < 2 ? i : i - 2));
					Build.Text("Amount", row, shop.Products[i].Amount.ToString());
				}
				shop.Message = Build.Text("Message", root, "").At(0f, -250f).GetComponent<Text>();
				Build.Label("Text", Build.Button("CloseButton", root, shop.Hide, "button_close").At(0f, -400f), "gui_back");
				return root;
			});
		}
	}
}
