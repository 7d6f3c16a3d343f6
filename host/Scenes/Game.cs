/*
 * Builds the Game scene and the prefabs it uses entirely from code. RegisterGame first registers
 * each prefab as a factory under a path string, then registers Scene as the builder for "Game".
 * Scene creates the GameKeeper and HUD objects, lays out the HUD's decor, buttons, wildcard fan,
 * floating wildcard, buy panel and canvas, and passes the wildcard box and the menus to
 * BuildWildcardBox and BuildMenus. Each component is wired by assigning its fields the objects
 * built just before it. The card, card style, score text, matrix and end-screen objects are
 * reached later by the same path strings, through Engine.Prefab or the end screens' PrefabLoader.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	static partial class Scenes
	{
		/// <summary>
		/// Game, one table of a pack (landscape, world units; the canvases are scaled 0.01, so 100 UI units = 1 unit).
		/// Cards lie at z 0 and more, the stock and the holders' cards at z -1 and less (GameKeeper); the HUD's
		/// colliders lie behind them (z 1), the modal catchers in front (z -5 and less).
		/// - GameKeeper (GameKeeper): Hud, cardPrefab Card/CardPrefab, CardStylePrefab Card/CardStyle,
		///   ScoreTextInSpawnPool Game/ScoreText, EndScreens = CongratulationScreen
		/// - HUD (HudScript, GuiStyleScript; the children named as GuiStyleScript's elements carry HSBAdjustmentScript):
		///   main_hud, cards_hud, deck_holder (at the stock), holder1, holder2, holder3 (BonusHolder, inactive), flare, bonus_meter, multiplier_canvas/
		///   multiplier_text; the ButtonScript buttons pause, shuffle, undo, deck_restore (at the stock, behind its
		///   cards), bank (each a collider; "add" child on shuffle, undo, deck_restore), coins_icon (coins fly there);
		///   wildcards (the fan: one child per wildcard Wildcard2..WildcardA, Joker with shadow and hidden;
		///   wildcards_area with WildcardsButtonScript and a CircleCollider2D; fan_darken), wildcards_glow;
		///   floating_wildcard (FloatingWildcardScript, shadow, selection); top_bar/btnNoMoreMoves (ButtonScript);
		///   buy_panel (InGameBuyPanelScript, inactive) and buy_panel_catcher;
		///   canvas: the labels, darken (WildcardBoxDarkenScript, its collider on while the box is open),
		///   wildcard_box (WildcardBoxScript, inactive: close_button, cards_row_N/card_RANK and card_Joker,
		///   ui_slots/slot_RANK and slot_RANK_ui (WildcardSlotUiScript), interface/buy_missing_button ...),
		///   pause_menu (InGameMenuController, SoundMenu in options), restart_window, quit_window (its Yes loads
		///   LevelPack).
		/// - CongratulationScreen (PrefabLoader, inactive until a table ends): the end screens CongratulationScreen2/...
		/// - MainCamera; FontStyleManager, TextMeshStyleManager and the HUD's bitmap-font title (Styles.cs).
		///   The Tutorial and _http objects come from Boot (kept over scene loads).
		/// </summary>
		static partial void RegisterGame()
		{
			GameParts.RegisterPrefabs();
			Engine.RegisterScene("Game", GameParts.Scene);
		}

		static class GameParts
		{
			/// <summary>
			/// Each name yields one prefab, Themes/&lt;name&gt;/rev/CardsRev, whose only back is
			/// the sprite card_back_&lt;name&gt;, so adding a name here adds both the path and the
			/// sprite name it looks up.
			/// </summary>
			static readonly string[] Themes = { "beach", "gold", "ice", "leather", "malachite", "purple", "table", "tarot", "trunk" };

			/// <summary>
			/// Short form of Build.Sprite; it is also passed as a method group to ConvertAll when
			/// the card style's wildcard sprites are collected.
			/// </summary>
			static Sprite S(string name)
			{
				return Build.Sprite(name);
			}

			/// <summary>
			/// Cuts the enum name's "Wildcard" prefix and keeps its case, so WildcardQ gives
			/// "wildcard_Q" and Wildcard10 gives "wildcard_10"; Joker has no such prefix and is
			/// named "wildcard_joker" outright.
			/// </summary>
			static string WildName(EPowerup w)
			{
				return w == EPowerup.Joker ? "wildcard_joker" : "wildcard_" + w.ToString().Substring("Wildcard".Length);
			}

			/// <summary>
			/// Steps through the enum's integer values from Wildcard2 up to Joker, so it relies on
			/// that declaration order, and any member declared between them would be included too;
			/// the fan, the card style's wildcards array and the box all take their order from this
			/// list.
			/// </summary>
			static List<EPowerup> Wildcards()
			{
				var list = new List<EPowerup>();
				for (EPowerup w = EPowerup.Wildcard2; w <= EPowerup.Joker; w++) list.Add(w);
				return list;
			}

			/// <summary>
			/// Index r - 1 holds rank r, named from the ERank and ESuit enum names as
			/// "&lt;rank&gt;_of_&lt;suit&gt;", so ranks 1 through 13 fill the array with no gap.
			/// </summary>
			static Sprite[] Suit(Card.ESuit suit)
			{
				var faces = new Sprite[13];
				for (int r = 1; r <= 13; r++) faces[r - 1] = S((Card.ERank)r + "_of_" + suit);
				return faces;
			}

			/// <summary>Where WildcardBoxScript puts each wildcard's matrix; its card and slots sit there too.</summary>
			static Vector2 BoxPlace(EPowerup w)
			{
				// The checks run from the top row down, and their order matters because WildcardJ
				// and above also pass the Wildcard6 test. Each row counts back from its highest
				// card: WildcardA gives (-80, 300) and each step down the enum adds 169 on x;
				// Wildcard10 gives (-169, 130) with steps of 172; Wildcard5 gives (-84, -40) with
				// steps of 176.
				if (w == EPowerup.Joker) return new Vector2(-465f, 130f);
				if (w >= EPowerup.WildcardJ) return new Vector2(-80f + 169f * (EPowerup.WildcardA - w), 300f);
				if (w >= EPowerup.Wildcard6) return new Vector2(-169f + 172f * (EPowerup.Wildcard10 - w), 130f);
				return new Vector2(-84f + 176f * (EPowerup.Wildcard5 - w), -40f);
			}

			static GameObject Styled(string name, GameObject parent, string sprite)
			{
				return Build.SpriteObj(name, parent, sprite).With<HSBAdjustmentScript>();
			}

			static GameObject Label(string name, GameObject parent, string key)
			{
				return Build.Text(name, parent, "").With<Localizer>(l => l.LocalizationKey = key);
			}

			static GameObject WorldCanvas(string name, GameObject parent)
			{
				// At 0.01 scale, children of these canvases are placed in UI units while the
				// canvas itself is placed in world units.
				return Build.Ui(name, parent).Scaled(0.01f).With<Canvas>();
			}

			/// <summary>A full-screen blocker in a canvas: its collider keeps taps from what lies behind.</summary>
			static GameObject Catcher(GameObject parent, float alpha)
			{
				GameObject c = Build.Image("catcher", parent, "darken");
				c.GetComponent<Image>().color = new Color(0f, 0f, 0f, alpha);
				// 1920 by 1080 UI units is 19.2 by 10.8 world units under a 0.01 canvas, the same
				// size buy_panel_catcher gets directly in world units.
				Build.Box(c, 1920f, 1080f);
				return c;
			}

			static GameObject MenuButton(string name, GameObject parent, string key, UnityEngine.Events.UnityAction onClick)
			{
				GameObject b = Build.Button(name, parent, onClick, "button_menu");
				Label("Text", b, key);
				return b;
			}

			static ButtonScript HudButton(string name, GameObject parent, string sprite, float x, float y, bool styled, bool addIcon)
			{
				// At z 1 the button lies behind the cards, and its collider is always 1.2 units
				// square, whatever the sprite.
				GameObject go = Build.SpriteObj(name, parent, sprite).At(x, y, 1f);
				if (styled) go.Add<HSBAdjustmentScript>();
				Build.Box(go, 1.2f, 1.2f);
				ButtonScript b = go.Add<ButtonScript>();
				// The "add" child is offset (0.4, 0.4) toward the upper right, 0.01 in front of
				// its button, and is handed to ButtonScript as AddIcon.
				if (addIcon) b.AddIcon = Build.SpriteObj("add", go, "add_icon").At(0.4f, 0.4f, -0.01f);
				return b;
			}

			static void DotFaces(GameObject body)
			{
				// The end screen's Dot prefab and LevelsIndicator2's FlyingDot both get this same
				// set: Normal shown; Red, Blue and On hidden; Wreath hidden under On.
				Build.Image("Normal", body, "dot_normal");
				Build.Image("Red", body, "dot_red").Inactive();
				Build.Image("Blue", body, "dot_blue").Inactive();
				GameObject on = Build.Image("On", body, "dot_on").Inactive();
				Build.Image("Wreath", on, "dot_wreath").Inactive();
			}

			/// <summary>TotalScoreBar's child 0: Fill, ScoreText and the star marks along the bar.</summary>
			static void ScoreBar(GameObject root)
			{
				GameObject bar = Build.Image("Bar", root, "score_bar");
				// Fill starts with an x scale of 0, so the bar is empty when built.
				Build.Image("Fill", bar, "score_bar_fill").Scaled(0f, 1f);
				Build.Text("ScoreText", bar, "").At(0f, 45f);
				// Stars stand at x = -300 + 200 * i, which is -100, 100 and 300 for i = 1, 2 and
				// 3.
				for (int i = 1; i <= 3; i++) Build.Image("Star" + i, bar, "score_bar_star").At(-300f + 200f * i, 0f);
			}

			static void TutorialTextBox(string path, string frame)
			{
				// The root is named by the path without its "Tutorial/" prefix, e.g.
				// "Tutorial/TextBoxDeck" gives "TextBoxDeck"; its 500 by 220 box is 5 by 2.2 world
				// units at 0.01 scale, and the Text is nested under Frame.
				Build.Prefab(path, () =>
				{
					GameObject root = Build.Ui(path.Substring("Tutorial/".Length)).Scaled(0.01f);
					root.Add<TextBox>();
					Build.Box(root, 500f, 220f);
					Build.Text("Text", Build.Image("Frame", root, frame), "");
					return root;
				});
			}

			/// <summary>
			/// The path strings registered here are the keys that Engine.Prefab calls and the
			/// PrefabLoader entries later in this file use.
			/// </summary>
			public static void RegisterPrefabs()
			{
				// the card: root (tagged CardParent, its collider takes the taps) and child 0 the card itself
				Build.Prefab("Card/CardPrefab", () =>
				{
					GameObject root = Build.Go("CardPrefab").Tagged("CardParent");
					// The tap collider lies on the root and is sized by Card.CardSize, while the
					// Card component sits on child 0.
					Build.Box(root, Card.CardSize.x, Card.CardSize.y);
					GameObject face = Build.Go("Card", root);
					SpriteRenderer sprite = face.Add<SpriteRenderer>();
					// The z offsets set the layer order: shadow 0.001 behind the face, key and
					// lock 0.001 in front of it, and selection 0.002 in front, nearest of all.
					GameObject shadow = Build.SpriteObj("shadow", face, null).At(0.07f, -0.07f, 0.001f);
					Build.SpriteObj("key", face, null).At(0f, 0f, -0.001f).Inactive();
					Build.SpriteObj("lock", face, null).At(0f, 0f, -0.001f).Inactive();
					GameObject selection = Build.SpriteObj("selection", face, null).At(0f, 0f, -0.002f);
					face.Add<Card>(c =>
					{
						c.shadow = shadow;
						c.Selection = selection.GetComponent<SpriteRenderer>();
						c.CardSprite = sprite;
					});
					return root;
				});

				// the cards' art (GameKeeper.CardStylePrefab); the back is replaced by the theme's
				Build.Prefab("Card/CardStyle", () => Build.Go("CardStyle").With<CardsHolder>(h =>
				{
					h.shadow = S("card_shadow");
					h.revers = S("card_back");
					h.selection = S("card_selection");
					h.SingleKey = S("key_single");
					h.SingleLock = S("lock_single");
					h.MultiKey = S("key_multi");
					h.MultiLock = S("lock_multi");
					h.UndoBonus = S("bonus_undo");
					h.ShuffleBonus = S("bonus_shuffle");
					h.FillBonus = S("bonus_fill");
					h.DeckRestoreBonus = S("bonus_deck_restore");
					h.HolderBonus = S("bonus_holder");
					h.BonusRevers = S("bonus_back");
					h.clubs = Suit(Card.ESuit.Clubs);
					h.spades = Suit(Card.ESuit.Spades);
					h.hearts = Suit(Card.ESuit.Hearts);
					h.diamonds = Suit(Card.ESuit.Diamonds);
					// Names come from Wildcards() through WildName, and sprites come through S, so
					// index 0 is Wildcard2 and the array follows the enum order up to Joker.
					h.wildcards = Wildcards().ConvertAll(WildName).ConvertAll(S).ToArray();
				}));

				// each theme's card backs (Level.GetThemeRevers)
				foreach (string theme in Themes)
				{
					// The lambda captures theme, and each pass of a C# foreach gets its own
					// variable, so every factory loads its own theme's back rather than the last
					// one.
					Build.Prefab("Themes/" + theme + "/rev/CardsRev", () =>
						Build.Go("CardsRev").With<CardsThemeRev>(r => r.Revers = new[] { S("card_back_" + theme) }));
				}

				Build.Prefab("Game/ScoreText", () => TextMeshLabel("ScoreText", null, TextMeshStyleManager.TextMeshStyle.GUI).With<ScoreTextEffect>());

				Build.Prefab("WildcardBox/CardMatrix", () =>
				{
					GameObject root = Build.Ui("CardMatrix").With<CardMatrixScript>();
					Build.Image("base", root, "wildcard_matrix");
					Build.Button("add_button", root, null, "add_icon").At(0f, -60f);
					return root;
				});

				// the tutorial's text boxes (child 0 holds the Text) and pointer (Arrow and Circle)
				TutorialTextBox("Tutorial/TextBox", "tutorial_frame");
				TutorialTextBox("Tutorial/TextBoxDeck", "tutorial_frame_deck");
				TutorialTextBox("Tutorial/TextBoxPowerup", "tutorial_frame_powerup");
				Build.Prefab("Tutorial/PointingArrow", () =>
				{
					GameObject root = Build.Ui("PointingArrow").Scaled(0.01f).With<PointingArrow>();
					// Both parts get an Image and a Glow whose sprites use the lower-cased part
					// name, e.g. tutorial_arrow and tutorial_arrow_glow.
					foreach (string part in new[] { "Arrow", "Circle" })
					{
						GameObject p = Build.Ui(part, root);
						Build.Image("Image", p, "tutorial_" + part.ToLower());
						Build.Image("Glow", p, "tutorial_" + part.ToLower() + "_glow");
					}
					return root;
				});

				RegisterEndScreens();
			}

			/// <summary>
			/// The end-of-table screens, brought in by the CongratulationScreen's PrefabLoader; PackStars2 comes from
			/// BonusPanelAlt after a pack's last table, the dots and stars from LvlIndicator and StarsPack2.
			/// </summary>
			static void RegisterEndScreens()
			{
				Build.Prefab("CongratulationScreen/Dot", () =>
				{
					GameObject root = Build.Ui("Dot").With<TableIndicatorDot>().With<Animator>();
					DotFaces(Build.Ui("Body", root));
					return root;
				});

				Build.Prefab("CongratulationScreen/FullStar", () =>
				{
					GameObject root = Build.Ui("FullStar").Scaled(0.01f).With<Canvas>();
					Build.Image("Star", root, "star_full");
					// Blink is offset (-120, 100) from the star and is handed to FlyingStar as
					// blinkRect.
					Image blink = Build.Image("Blink", root, "star_blink").At(-120f, 100f).GetComponent<Image>();
					root.Add<FlyingStar>(f => f.blinkRect = blink);
					return root;
				});

				// made at the root and then put under the screen keeping its world place, so it is built in world terms
				Build.Prefab("CongratulationScreen2/PackStars2", () =>
				{
					// z -6 matches the CongratulationScreen canvas's own z, and 3.3 is in world
					// units. The three slots stand 150 UI units apart at x -150, 0 and 150, each
					// with its Gained star hidden.
					GameObject root = Build.Ui("PackStars2").At(0f, 3.3f, -6f).Scaled(0.01f).With<StarsPack2>();
					for (int i = 0; i < 3; i++)
					{
						GameObject slot = Build.Image("Star" + (i + 1), root, "star_slot").At(-150f + 150f * i, 0f);
						Build.Image("Gained", slot, "star_full").Inactive();
					}
					return root;
				});

				Build.Prefab("CongratulationScreen2/Background", () =>
				{
					// z 10 puts the background behind the other end-screen parts, which are built
					// at z 0.
					GameObject root = Build.Ui("Background").At(0f, 0f, 10f);
					foreach (string part in new[] { "Gradient", "Glow", "Whirl", "Whirl2", "Whirl3" })
						Build.Image(part, root, "end_" + part.ToLower());
					// The material is loaded when the prefab is built; Resources.Load gives null
					// if no asset sits at Materials/whirl.
					root.Add<BackgroundController>(b => b.whirlMaterial = Resources.Load<Material>("Materials/whirl"));
					return root;
				});

				Build.Prefab("CongratulationScreen2/Congratulations", () =>
				{
					GameObject root = Build.Ui("Congratulations").At(0f, 420f).With<CongratulationsText>().With<Animator>();
					Build.Text("MainText", root, "CONGRATULATIONS!");
					Build.Image("Decor", root, "congratulations_decor").At(0f, -50f);
					// The TRY AGAIN text is built but left inactive, beside the active
					// CONGRATULATIONS! text.
					Build.Text("MainText_old", root, "TRY AGAIN").Inactive();
					return root;
				});

				Build.Prefab("CongratulationScreen2/BonusPanelAlt", () =>
				{
					GameObject root = Build.Ui("BonusPanelAlt").At(0f, 250f);
					GameObject panel = Build.Ui("BonusPanel", root);
					Build.Image("DecorUp", panel, "bonus_decor_up").At(0f, 50f);
					Build.Image("DecorDown", panel, "bonus_decor_down").At(0f, -20f);
					GameObject dot = Build.Image("Dot", panel, "bonus_dot");
					Build.Image("Glow", dot, "bonus_dot_glow");
					Build.Text("Text", dot, "").At(280f, 0f);
					// BonusPanelAlt gets the inner BonusPanel as bonusPanel, not its own root.
					root.Add<BonusPanelAlt>(b => b.bonusPanel = panel);
					return root;
				});

				Build.Prefab("CongratulationScreen2/LevelsIndicator2", () =>
				{
					GameObject root = Build.Ui("LevelsIndicator2").At(0f, -120f).With<LvlIndicator>().With<Animator>();
					Build.Text("TableSummaryText", root, "").At(0f, 60f);
					Build.Ui("DotsPanel", root);
					// PackSummaryText shares TableSummaryText's place at (0, 60) but starts
					// hidden, so only the table summary shows at first.
					Build.Text("PackSummaryText", root, "").At(0f, 60f).Inactive();
					Build.Text("TableScoreText", root, "").At(0f, -60f);
					// FlyingDot lies 150 above the indicator, and DotFaces builds its Body, so it
					// has the same faces as a Dot prefab.
					DotFaces(Build.Ui("Body", Build.Ui("FlyingDot", root).At(0f, 150f).With<FlyingDot>()));
					return root;
				});

				Build.Prefab("CongratulationScreen2/TotalScoreBar2", () =>
				{
					GameObject root = Build.Ui("TotalScoreBar2").At(0f, -280f).With<TotalScoreBar>().With<Animator>();
					ScoreBar(root);
					return root;
				});

				Build.Prefab("CongratulationScreen2/TapText", () =>
				{
					GameObject root = Build.Ui("TapText").At(0f, -420f);
					// StartNextLevel sits on the label child, not on TapText's root.
					Label("Text", root, "gui_tap_to_continue").With<StartNextLevel>();
					return root;
				});

				// its buttons are saved not interactable (EnableButtons turns them on)
				Build.Prefab("CongratulationScreen2/ButtonsPanel", () =>
				{
					GameObject root = Build.Ui("ButtonsPanel");
					ButtonsPanel p = root.Add<ButtonsPanel>();
					// ExitToLevelSelector and StartNextLevel are bound to p, the panel created on
					// the line above, so each button calls that very instance.
					p.MenuBtn = MenuButton("MenuBtn", root, "gui_back", p.ExitToLevelSelector).At(-660f, -470f);
					p.ContinueBtn = MenuButton("ContinueBtn", root, "gui_next_table", p.StartNextLevel).At(660f, -470f);
					p.MenuBtn.GetComponent<Button>().interactable = false;
					p.ContinueBtn.GetComponent<Button>().interactable = false;
					// anchored at the panel's left edge, from which Init's slide counts
					foreach (GameObject button in new[] { p.MenuBtn, p.ContinueBtn })
						((RectTransform)button.transform).anchorMin = ((RectTransform)button.transform).anchorMax = new Vector2(0f, 0.5f);
					// The Background starts inactive and fully transparent.
					p.Background = Build.Image("Background", root, "darken").Inactive().GetComponent<Image>();
					p.Background.color = new Color(0f, 0f, 0f, 0f);
					return root;
				});
			}

			public static void Scene()
			{
				AddFontManagers();
				// GameKeeper's object is created first, but its component is added last, after the
				// HUD and end screens exist, because its setup reads hud and end.
				GameObject keeperGo = Build.Go("GameKeeper");
				GameObject hudGo = Build.Go("HUD");
				HudScript hud = hudGo.Add<HudScript>();
				hudGo.Add<GuiStyleScript>();
				AddStyleLabels(hudGo);

				// decor and the bonus meter
				Styled("main_hud", hudGo, "main_hud").At(0f, -4.4f, 5f);
				// Decor lies at z 5 and the holders at z 4, in front of the decor but behind the
				// buttons at z 1. The holders step 1.481 apart on x: 2.267, 3.748 and 5.229.
				Styled("cards_hud", hudGo, "cards_hud").At(3f, -4.49f, 5f);
				Styled("deck_holder", hudGo, "deck_holder").At(-0.98f, -4.49f, 4f);
				Styled("holder1", hudGo, "holder1").At(2.267f, -4.49f, 4f);
				Styled("holder2", hudGo, "holder2").At(3.748f, -4.49f, 4f);
				// holder3 is built inactive and is kept by HudScript as BonusHolder.
				hud.BonusHolder = Styled("holder3", hudGo, "holder3").At(5.229f, -4.49f, 4f).Inactive();
				// The bonus column shares x -8.3. z falls from 1 for the meter to 0.9 for the
				// flare and 0.8 for the multiplier canvas, so each later part lies in front of the
				// one before.
				hud.bonusMeter = Build.SpriteObj("bonus_meter", hudGo, "bonus_meter").At(-8.3f, 0.2f, 1f).GetComponent<SpriteRenderer>();
				hud.flareTransform = Styled("flare", hudGo, "flare").At(-8.3f, -2.15f, 0.9f).transform;
				GameObject multiplier = WorldCanvas("multiplier_canvas", hudGo).At(-8.3f, -1.65f, 0.8f);
				hud.BonusFillMultiplierCanvas = multiplier.transform;
				hud.BonusFillMultiplierText = Build.Text("multiplier_text", multiplier, "").With<Shadow>().With<Outline>().GetComponent<Text>();

				// buttons
				hud.pauseButton = HudButton("pause", hudGo, "button_pause", -8.2f, 4.4f, true, false);
				// All HUD buttons are styled except bank, and only shuffle, undo and deck_restore
				// get an add icon.
				hud.shuffleButton = HudButton("shuffle", hudGo, "button_shuffle", -7.6f, -4.3f, true, true);
				hud.undoButton = HudButton("undo", hudGo, "button_undo", -6.1f, -4.3f, true, true);
				// deck_restore shares the deck holder's (-0.98, -4.49), at z 1 in front of it.
				hud.deckRestoreButton = HudButton("deck_restore", hudGo, "button_deck_restore", -0.98f, -4.49f, true, true);
				hud.bankButton = HudButton("bank", hudGo, "button_bank", 8.3f, 4.4f, false, false);
				hud.coinDestination = Build.SpriteObj("coins_icon", hudGo, "coins_icon").At(6.2f, 4.4f, 1f).transform;
				hud.coinPrefab = Engine.Prefab("Effects/Coin");
				hud.ShuffleIcon = S("icon_shuffle");
				hud.UndoIcon = S("icon_undo");

				// the wildcard fan, the floating wildcard
				GameObject fan = Build.Go("wildcards", hudGo).At(7.2f, -4f, 1f);
				hud.wildcardsGroup = fan;
				List<EPowerup> wildcards = Wildcards();
				// Card i sits at x = -0.6 + 0.1i and z = -0.01i and is turned 30 - 5i degrees. So
				// the first card is at x -0.6 turned 30 degrees, the seventh is at x 0 and
				// upright, and each later card lies in front of the earlier ones. Each child takes
				// the enum name, e.g. WildcardQ.
				for (int i = 0; i < wildcards.Count; i++)
				{
					GameObject card = Build.SpriteObj(wildcards[i].ToString(), fan, WildName(wildcards[i])).At(-0.6f + 0.1f * i, 0f, -0.01f * i);
					card.transform.localRotation = Quaternion.Euler(0f, 0f, 30f - 5f * i);
					Build.SpriteObj("shadow", card, null).At(0.07f, -0.07f, 0.001f);
					Build.SpriteObj("hidden", card, "wildcard_hidden").At(0f, 0f, -0.001f);
				}
				// At z -0.2 the circle of radius 1.1 lies in front of every fan card, and
				// fan_darken at -0.3 lies in front of the circle. Both are handed to the floating
				// wildcard below.
				GameObject area = Build.Go("wildcards_area", fan).At(0f, 0f, -0.2f);
				CircleCollider2D areaCollider = area.Add<CircleCollider2D>(c => c.radius = 1.1f);
				area.Add<WildcardsButtonScript>(w => w.hud = hud);
				GameObject fanDarken = Build.SpriteObj("fan_darken", fan, "wildcards_darken").At(0f, 0f, -0.3f);
				// Color.clear keeps the darken invisible until something recolors it.
				fanDarken.GetComponent<SpriteRenderer>().color = Color.clear;
				// The glow shares the fan's place at z 1.1, just behind the fan at z 1, and starts
				// hidden.
				hud.WildcardsGlow = Build.SpriteObj("wildcards_glow", hudGo, "wildcards_glow").At(7.2f, -4f, 1.1f).Inactive();

				// x 14 lies beyond the 9.6 half width that the 19.2-unit catchers cover, so the
				// floating wildcard starts off screen, and its card-sized collider starts
				// disabled.
				GameObject floating = Build.SpriteObj("floating_wildcard", hudGo, null).At(14f, -4f, 2.379f);
				Build.Box(floating, Card.CardSize.x, Card.CardSize.y).enabled = false;
				hud.FloatingWildcard = floating.Add<FloatingWildcardScript>(f =>
				{
					f.shadowRenderer = Build.SpriteObj("shadow", floating, null).At(0.07f, -0.07f, 0.001f).GetComponent<SpriteRenderer>();
					f.Selection = Build.SpriteObj("selection", floating, "card_selection").At(0f, 0f, -0.001f).GetComponent<SpriteRenderer>();
					// Selection starts with alpha 0.
					f.Selection.color = new Color(1f, 1f, 1f, 0f);
					// Each field gets the same sprite the fan uses for that wildcard.
					f.wildcard2 = S(WildName(EPowerup.Wildcard2));
					f.wildcard3 = S(WildName(EPowerup.Wildcard3));
					f.wildcard4 = S(WildName(EPowerup.Wildcard4));
					f.wildcard5 = S(WildName(EPowerup.Wildcard5));
					f.wildcard6 = S(WildName(EPowerup.Wildcard6));
					f.wildcard7 = S(WildName(EPowerup.Wildcard7));
					f.wildcard8 = S(WildName(EPowerup.Wildcard8));
					f.wildcard9 = S(WildName(EPowerup.Wildcard9));
					f.wildcard10 = S(WildName(EPowerup.Wildcard10));
					f.wildcardJ = S(WildName(EPowerup.WildcardJ));
					f.wildcardQ = S(WildName(EPowerup.WildcardQ));
					f.wildcardK = S(WildName(EPowerup.WildcardK));
					f.wildcardA = S(WildName(EPowerup.WildcardA));
					f.wildcardJoker = S(WildName(EPowerup.Joker));
					f.wildcardsArea = areaCollider;
					f.wildcardFanDarken = fanDarken;
				});

				// top bar (shown while the table is stuck)
				GameObject topBar = Build.Go("top_bar", hudGo).At(0f, 4.3f, -2f);
				// The bar at z -2 lies in front of the cards. The button gets a 3 by 0.8 collider
				// and a ButtonScript with no handler set here, and its label canvas sits 0.01 in
				// front of it.
				GameObject noMoreMoves = Build.SpriteObj("btnNoMoreMoves", topBar, "button_no_more_moves");
				Build.Box(noMoreMoves, 3f, 0.8f);
				noMoreMoves.Add<ButtonScript>();
				Label("label", WorldCanvas("canvas", noMoreMoves).At(0f, 0f, -0.01f), "gui_no_more_moves");

				// buy panel (slides up from below) and its catcher
				GameObject buyCatcher = Build.Go("buy_panel_catcher", hudGo).At(0f, 0f, -5f).Inactive();
				// 19.2 by 10.8 world units covers the same area as the 1920 by 1080 catchers in
				// the 0.01 canvases. The catcher at z -5 and the panel at z -6 both start
				// inactive, and the panel's y -7.4 is below the 5.4 half height.
				Build.Box(buyCatcher, 19.2f, 10.8f);
				GameObject buyPanel = Styled("buy_panel", hudGo, "buy_panel").At(0f, -7.4f, -6f).Inactive();
				hud.BuyPanel = buyPanel.Add<InGameBuyPanelScript>(p =>
				{
					// The handlers and labels are all built inside this setup lambda, so p is
					// always this panel's own InGameBuyPanelScript.
					p.Catcher = buyCatcher;
					p.PowerupIcon = Build.SpriteObj("icon", buyPanel, null).At(-2.5f, 0.3f, -0.01f).GetComponent<SpriteRenderer>();
					GameObject panelCanvas = WorldCanvas("canvas", buyPanel).At(0f, 0f, -0.02f);
					p.CaptionLabel = Build.Text("caption", panelCanvas, "").At(0f, 120f).GetComponent<Text>();
					p.DescriptionLabel = Build.Text("description", panelCanvas, "").At(50f, 20f).GetComponent<Text>();
					GameObject buy = Build.Button("buy_button", panelCanvas, p.OnBuyClick, "button_buy").At(150f, -110f);
					p.PriceLabel = Build.Text("price", buy, "").GetComponent<Text>();
					Build.Button("close_button", panelCanvas, p.HidePanel, "button_close").At(350f, 120f);
				});

				// the HUD's canvas: labels, the wildcard box with its backdrop, the menus
				GameObject canvas = WorldCanvas("canvas", hudGo).At(0f, 0f, -5f);
				// Canvas labels are in UI units, so shuffle_label at (-715, -385) is (-7.15,
				// -3.85) in world units, beside the shuffle button's add icon at (-7.2, -3.9).
				hud.coinsLabel = Build.Text("coins_label", canvas, "").At(700f, 440f).GetComponent<Text>();
				hud.scoreLabel = Build.Text("score_label", canvas, "").At(-550f, 440f).GetComponent<Text>();
				hud.shuffleLabel = Build.Text("shuffle_label", canvas, "").At(-715f, -385f).GetComponent<Text>();
				hud.undoLabel = Build.Text("undo_label", canvas, "").At(-565f, -385f).GetComponent<Text>();
				hud.deckRestoreLabel = Build.Text("deck_restore_label", canvas, "").At(-53f, -404f).GetComponent<Text>();
				// oneLiner and introText start hidden.
				hud.oneLiner = Build.Text("one_liner", canvas, "").At(0f, 250f).Inactive().GetComponent<Text>();
				hud.introText = Build.Text("intro_text", canvas, "").Inactive().GetComponent<Text>();

				// Within the canvas, darken at z -1 and the box at z -2 lie in front of the
				// labels. darken starts transparent with its full-screen collider off, so at first
				// it neither shows nor blocks taps.
				GameObject darken = Build.Image("darken", canvas, "darken").At(0f, 0f, -1f);
				darken.GetComponent<Image>().color = Color.clear;
				Build.Box(darken, 1920f, 1080f).enabled = false;
				hud.darken = darken.GetComponent<RectTransform>();
				GameObject box = Build.Image("wildcard_box", canvas, "wildcard_box").At(0f, 500f, -2f).Inactive();
				WildcardBoxScript boxScript = box.Add<WildcardBoxScript>();
				// The darken's script gets the box script, so both refer to the same box.
				darken.Add<WildcardBoxDarkenScript>(d => d.wildcardBoxScript = boxScript);
				hud.wildcardBox = box;
				BuildWildcardBox(box, boxScript, hud);

				BuildMenus(canvas, hud);

				// the end-of-table screens
				GameObject end = WorldCanvas("CongratulationScreen", null).At(0f, 0f, -6f).Inactive();
				// Each entry pairs a CongratulationScreen2 prefab name with its enableTime, from
				// Background at 0 up to TapText and ButtonsPanel together at 3. The names must
				// match those registered in RegisterEndScreens.
				end.Add<PrefabLoader>(l =>
				{
					foreach (var entry in new[] { ("Background", 0f), ("Congratulations", 0.5f), ("BonusPanelAlt", 1f),
						("LevelsIndicator2", 2f), ("TotalScoreBar2", 2.5f), ("TapText", 3f), ("ButtonsPanel", 3f) })
					{
						l.prefabsToLoad.Add(new PrefabLoaderData { prefabToLoad = "CongratulationScreen2/" + entry.Item1, enableTime = entry.Item2 });
					}
				});

				keeperGo.Add<GameKeeper>(k =>
				{
					k.Hud = hud;
					k.cardPrefab = Engine.Prefab("Card/CardPrefab");
					k.CardStylePrefab = Engine.Prefab("Card/CardStyle");
					k.ScoreTextInSpawnPool = Engine.Prefab("Game/ScoreText");
					k.EndScreens = end;
				});

				Build.Camera();
			}

			static void BuildWildcardBox(GameObject box, WildcardBoxScript boxScript, HudScript hud)
			{
				boxScript.cardMatrixPrefab = Engine.Prefab("WildcardBox/CardMatrix");
				Build.Button("close_button", box, hud.HideWildcardBox, "button_close").At(520f, 330f);
				// Index 0 stays unused so that rows 1 to 3 match their names: row 1 holds J to A,
				// row 2 holds 6 to 10 and row 3 holds 2 to 5. This is the same split as BoxPlace,
				// and the Joker goes straight under the box.
				var rows = new GameObject[4];
				for (int r = 1; r <= 3; r++) rows[r] = Build.Ui("cards_row_" + r, box);
				GameObject slots = Build.Ui("ui_slots", box);
				foreach (EPowerup w in Wildcards())
				{
					Vector2 at = BoxPlace(w);
					GameObject parent = w == EPowerup.Joker ? box : rows[w >= EPowerup.WildcardJ ? 1 : w >= EPowerup.Wildcard6 ? 2 : 3];
					GameObject card = Build.Button("card_" + w, parent, null, WildName(w)).At(at.x, at.y);
					// card is a fresh local on each pass, so each button's listener reports its
					// own card to WildcardPicked.
					card.GetComponent<Button>().onClick.AddListener(() => boxScript.WildcardPicked(card));

					// The slot image and the hidden slot_ui panel sit at the card's own place,
					// under ui_slots rather than under the row.
					GameObject slot = Build.Image("slot_" + w, slots, "wildcard_slot").At(at.x, at.y);
					GameObject slotUiPanel = Build.Ui("slot_" + w + "_ui", slots).At(at.x, at.y).Inactive();
					GameObject slotUi = Build.Ui("slot_ui", slotUiPanel);
					RectTransform slotUiRect = slotUi.GetComponent<RectTransform>();
					// The buy button sits 70 below the slot's centre and the price tag 60 above
					// it. The listener passes this pass's own slot_ui rect.
					GameObject buy = Build.Button("buy_button", slotUi, () => boxScript.BuyWildcard(slotUiRect), "button_buy").At(0f, -70f);
					Label("Text", buy, "gui_buy");
					GameObject tag = Build.Image("price_tag", slotUi, "price_tag").At(0f, 60f);
					GameObject group = Build.Ui("group", tag);
					Build.Text("cost_label", group, "");
					Build.Image("coins_icon", group, "coins_icon").At(-40f, 0f);
					slotUiPanel.Add<WildcardSlotUiScript>(s =>
					{
						s.slotButton = slot;
						s.buyButton = buy.GetComponent<RectTransform>();
						// priceLabel gets the tag's rect, not the cost_label text.
						s.priceLabel = tag.GetComponent<RectTransform>();
					});
				}
				GameObject ui = Build.Ui("interface", box);
				// The buy-missing label sits 70 above its button at x -350, while the bank's coin
				// count and the add-coins button share y -250 on the right.
				boxScript.buyMissingButton = Build.Button("buy_missing_button", ui, boxScript.BuyMissingWildcards, "button_buy_missing").At(-350f, -250f);
				Label("Text", boxScript.buyMissingButton, "gui_buy_missing");
				boxScript.buyMissingLabel = Build.Image("buy_missing_label", ui, "price_tag").At(-350f, -180f);
				boxScript.buyAllMissingText = Build.Text("price", boxScript.buyMissingLabel, "").GetComponent<Text>();
				boxScript.coinsInBank = Build.Text("coins_label", ui, "").At(300f, -250f).GetComponent<Text>();
				boxScript.addCoinsButton = Build.Button("add_coins_button", ui, boxScript.PurchaseCoins, "add_icon").At(450f, -250f);
				// joker_count lies 110 below the Joker card at (-465, 130).
				boxScript.jokerCount = Build.Text("joker_count", ui, "").At(-465f, 20f).GetComponent<Text>();
			}

			static void BuildMenus(GameObject canvas, HudScript hud)
			{
				// The pause menu and both windows lie at z -10, in front of everything else on the
				// canvas, and each gets a catcher at alpha 0.8.
				GameObject menuGo = Build.Ui("pause_menu", canvas).At(0f, 0f, -10f).Inactive();
				Catcher(menuGo, 0.8f);
				Build.Image("title", menuGo, "title_pause").At(0f, 420f).With<ImageLocalizer>(l =>
				{
					l.defaultLang = S("title_pause");
					l.pl = S("title_pause_pl");
				});
				GameObject bar = Build.Ui("TotalScoreBar", menuGo).At(0f, 270f).With<TotalScoreBar>();
				ScoreBar(bar);
				GameObject indicator = Build.Ui("TableIndicator", menuGo).At(0f, 130f).With<LvlIndicator>();
				Build.Text("TableSummaryText", indicator, "");
				Build.Ui("DotsPanel", indicator).At(0f, -50f);

				InGameMenuController menu = menuGo.Add<InGameMenuController>();
				menu.TotalScoreBar = bar;
				menu.TableIndicator = indicator;
				GameObject options = Build.Ui("options", menuGo).At(0f, 200f).Inactive();
				menu.OptionsMenu = options;
				// The buttons go down in steps of 110: resume at -60, options at -170, restart at
				// -280 and quit at -390.
				menu.BtnBackToGame = MenuButton("btn_resume", menuGo, "gui_resume", () => menu.BackToGame(false)).At(0f, -60f);
				// The options button both tells the menu and shows the options panel itself; the
				// back button below undoes both in reverse.
				menu.BtnOptions = MenuButton("btn_options", menuGo, "gui_options", () =>
				{
					menu.ShowOptionsMenu();
					options.SetActive(true);
				}).At(0f, -170f);
				menu.BtnRestartLvlPack = MenuButton("btn_restart", menuGo, "gui_restart", menu.ShowRestartPackWindow).At(0f, -280f);
				menu.BtnLevelSelector = MenuButton("btn_quit", menuGo, "gui_quit", menu.ExitToLevelSelector).At(0f, -390f);

				SoundMenu sound = options.Add<SoundMenu>();
				// The music toggle sits at y -80 and the sound toggle at 80, so sound shows above
				// music.
				sound.MusicBtn = SoundToggle("music", options, "gui_music", -80f, sound.MusicVolumeChanged);
				sound.SoundBtn = SoundToggle("sound", options, "gui_sound", 80f, sound.SoundVolumeChanged);
				sound.ShowReturnButton = true;
				sound.returnBtn = MenuButton("btn_back", options, "gui_back", () =>
				{
					sound.PushButton();
					menu.ShowBaseMenu();
					options.SetActive(false);
				}).At(0f, -200f);

				GameObject restart = Build.Ui("restart_window", canvas).At(0f, 0f, -10f).Inactive();
				Catcher(restart, 0.8f);
				Label("question", restart, "gui_restart").At(0f, 150f);
				// Yes hands over to RestartLevelPack, while No only hides this window and shows
				// the pause menu again.
				MenuButton("btn_yes", restart, "gui_yes", menu.RestartLevelPack).At(-200f, -100f);
				MenuButton("btn_no", restart, "gui_no", () =>
				{
					restart.SetActive(false);
					menuGo.SetActive(true);
				}).At(200f, -100f);
				// This window is given to the menu, while the quit window below is given to the
				// HUD instead.
				menu.RestartPackWindow = restart;

				// Yes goes to the selector (the loading screen restarts time)
				GameObject quit = Build.Ui("quit_window", canvas).At(0f, 0f, -10f).Inactive();
				Catcher(quit, 0.8f);
				Label("question", quit, "gui_quit_question").At(0f, 150f);
				// Yes only sets SessionData.Instance.LoadScene, and No returns to the pause menu
				// the way the restart window's No does.
				MenuButton("btn_yes", quit, "gui_yes", () => SessionData.Instance.LoadScene = "LevelPack").At(-200f, -100f);
				MenuButton("btn_no", quit, "gui_no", () =>
				{
					quit.SetActive(false);
					menuGo.SetActive(true);
				}).At(200f, -100f);
				hud.pauseMenu = menuGo;
				hud.quitWindow = quit;
			}

			static Toggle SoundToggle(string name, GameObject parent, string key, float y, UnityEngine.Events.UnityAction<bool> changed)
			{
				// The label sits 200 to the left of the toggle. highlight starts with alpha 0, and
				// icon starts with the on sprite.
				GameObject go = Build.Image(name, parent, "toggle_base").At(0f, y);
				Label("Text", go, key).At(-200f, 0f);
				Toggle toggle = go.Add<Toggle>();
				ButtonAnim anim = go.Add<ButtonAnim>(a =>
				{
					a.highlight = Build.Image("highlight", go, "toggle_highlight").GetComponent<Image>();
					a.highlight.color = new Color(1f, 1f, 1f, 0f);
					a.glow = Build.Image("glow", go, "toggle_glow").GetComponent<Image>();
					a.icon = Build.Image("icon", go, "toggle_on").GetComponent<Image>();
					a.toggleOn = S("toggle_on");
					a.toggleOff = S("toggle_off");
				});
				// changed is hooked up before anim.ToggleButton, so the volume handler is added
				// first.
				Build.Listen(toggle.onValueChanged, changed);
				Build.Listen(toggle.onValueChanged, anim.ToggleButton);
				return toggle;
			}
		}
	}
}
