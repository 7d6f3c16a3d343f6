using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	static partial class Scenes
	{
		/// <summary>
		/// Editor, the level editor (4:3, orthographic size 7.2; the canvas is scaled 0.01, so 100 UI units = 1 unit).
		/// - MainCamera with EditorCamera (aspectRect = AspectRect, the 4:3 frame F1 switches).
		/// - Table: the tableCollider (z 50, behind the cards); Hud: the game HUD's outline (Ctrl+U hides it);
		///   SaveMargin: the lines LinesToggle shows.
		/// - CardsHolder (tag CardsHolder): an instance of Card/CardStyle (Game.cs); the cards take their art from it.
		/// - EventSystem; Tutorial (inactive tutorial, with GUIHolder) for the scene switch to Game.
		/// - EditorController: cardPrefab Card/CardPrefab (Game.cs), framePrefab Editor/CardFrame, and the UICanvas:
		///   TopPanel (ThemeInputField, ThemeToggle -> ToggleThemeEditMode, PrevDetail/NextDetail, Powerups, LinesToggle,
		///   FixedCardButton opening FixedCardMenu), DownPanel (LoadInputField, Load, Previous, Next, SavePlatformInputField,
		///   SaveInputField, Save, DeckTurnInputField, HoldersInputField, Play, Clear), Stats, WarningWindow (Discard, Close),
		///   KeyLockMenu (KeyLockMenuButtons), FixedCardMenu (FixedCardButton: Suits/Ranks/Powerups toggles named after the
		///   enum values), CardInDeckMenu (ScrollView/Content, Scrollbar, Summary, CardSelect with FixedCardInDeckPanel),
		///   DeckControllerMenu (CardsInDeck, FullDeck). Menus are saved inactive; keys open them (KeypadEnter, Keypad0, F2).
		/// Prefabs: EditorCardButton, SelectionFrame_2, SelectionBox, Editor/CardFrame, Themes/default/rev/CardsRev.
		/// </summary>
		static partial void RegisterEditor()
		{
			EditorParts.RegisterPrefabs();
			Engine.RegisterScene("Editor", EditorParts.Scene);
		}

		static class EditorParts
		{
			public static void RegisterPrefabs()
			{
				// a button of the fixed-cards-in-deck list; SetButton gives it its click
				Build.Prefab("EditorCardButton", () =>
				{
					GameObject root = Build.Button("EditorCardButton", null, null, "button_editor");
					root.GetComponent<RectTransform>().sizeDelta = new Vector2(270f, 30f);
					Text label = Build.Text("Label", root, "").GetComponent<Text>();
					root.Add<SetCardInDeckBtn>(b => b.nameLabel = label);
					return root;
				});

				Build.Prefab("SelectionFrame_2", () => Build.SpriteObj("SelectionFrame_2", null, "selection_frame_2"));
				Build.Prefab("SelectionBox", () => Build.Go("SelectionBox").With<MeshFilter>().With<MeshRenderer>());
				Build.Prefab("Editor/CardFrame", () => Build.SpriteObj("CardFrame", null, "card_frame"));

				// the backs of the theme a layout saved without a theme gets ("" reads as "default"); Game.cs has the others
				Build.Prefab("Themes/default/rev/CardsRev", () =>
					Build.Go("CardsRev").With<CardsThemeRev>(r => r.Revers = new[] { Build.Sprite("card_back_default") }));
			}

			static GameObject Field(string name, GameObject parent, string text, float x, float y)
			{
				GameObject go = Build.Image(name, parent, "input_field").At(x, y);
				go.Add<InputField>(f => f.text = text);
				return go;
			}

			static Toggle Toggle(string name, GameObject parent, bool on, ToggleGroup group = null)
			{
				Toggle t = Build.Image(name, parent, "toggle").Add<Toggle>();
				t.isOn = on;
				t.group = group;
				Build.Text("Label", t.gameObject, name);
				return t;
			}

			static GameObject Button(string name, GameObject parent, UnityEngine.Events.UnityAction onClick, float x, float y)
			{
				GameObject b = Build.Button(name, parent, onClick, "button_editor").At(x, y);
				Build.Text("Text", b, name);
				return b;
			}

			/// <summary>A toggle group with one toggle per name, all off, laid in a row.</summary>
			static ToggleGroup Group(string name, GameObject parent, float y, string[] names)
			{
				GameObject go = Build.Ui(name, parent).At(0f, y);
				ToggleGroup group = go.Add<ToggleGroup>(g => g.allowSwitchOff = true);
				for (int i = 0; i < names.Length; i++) Toggle(names[i], go, false, group).gameObject.At(-600f + 60f * i, 0f);
				return group;
			}

			static string[] Names<T>(Func<T, bool> which = null)
			{
				return Array.ConvertAll(Array.FindAll((T[])Enum.GetValues(typeof(T)), v => which == null || which(v)), v => v.ToString());
			}

			public static void Scene()
			{
				GameObject aspectRect = Build.SpriteObj("AspectRect", null, "aspect_rect_4_3").At(0f, 0f, 60f);
				Build.Camera(7.2f).Add<EditorCamera>(c => c.aspectRect = aspectRect);

				GameObject table = Build.SpriteObj("Table", null, "editor_table").At(0f, 0f, 50f);
				Build.Box(table, 19.2f, 14.4f);
				GameObject hud = Build.Go("Hud");
				Build.SpriteObj("main_hud", hud, "main_hud").At(0f, -4.4f, 5f);
				Build.SpriteObj("deck_holder", hud, "deck_holder").At(-0.98f, -4.49f, 4f);
				Build.SpriteObj("holder1", hud, "holder").At(2.267f, -4.49f, 4f);
				Build.SpriteObj("holder2", hud, "holder").At(3.748f, -4.49f, 4f);
				GameObject margin = Build.SpriteObj("SaveMargin", null, "save_margin").At(0f, 0f, 40f).Inactive();

				GameObject cardsHolder = UnityEngine.Object.Instantiate(Engine.Prefab("Card/CardStyle"));
				cardsHolder.name = "CardsHolder";
				cardsHolder.tag = "CardsHolder";

				Build.Go("EventSystem").Add<EventSystem>();
				GameObject tutorial = Build.Go("Tutorial").With<Tutorial>(t => t.active = false);
				Build.Go("GUIHolder", tutorial);

				GameObject controllerGo = Build.Go("EditorController");
				EditorController editor = controllerGo.Add<EditorController>();
				editor.tableCollider = table;
				editor.hud = hud;
				editor.cardPrefab = Engine.Prefab("Card/CardPrefab");
				editor.framePrefab = Engine.Prefab("Editor/CardFrame");

				GameObject canvas = Build.Canvas("UICanvas").At(0f, 0f, -9f).With<Canvas>();
				editor.UICanvas = canvas;

				GameObject top = Build.Image("TopPanel", canvas, "panel").At(0f, 660f);
				Field("ThemeInputField", top, "", -700f, 0f);
				Toggle theme = Toggle("ThemeToggle", top, false);
				theme.gameObject.At(-550f, 0f);
				Build.Listen(theme.onValueChanged, on => editor.ToggleThemeEditMode());
				Button("PrevDetail", top, () => editor.NextDetail(-1), -400f, 0f);
				Button("NextDetail", top, () => editor.NextDetail(1), -300f, 0f);
				Toggle("Powerups", top, true).gameObject.At(-150f, 0f);
				Toggle lines = Toggle("LinesToggle", top, false);
				lines.gameObject.At(-50f, 0f);
				Build.Listen(lines.onValueChanged, margin.SetActive);

				GameObject down = Build.Image("DownPanel", canvas, "panel").At(0f, -660f);
				Field("LoadInputField", down, "", -800f, 0f);
				Button("Load", down, () => editor.LoadTable(""), -650f, 0f);
				Button("Previous", down, () => editor.LoadNextTable(-1), -550f, 0f);
				Button("Next", down, () => editor.LoadNextTable(1), -450f, 0f);
				Field("SavePlatformInputField", down, "", -300f, 0f);
				Field("SaveInputField", down, "", -150f, 0f);
				Button("Save", down, () => editor.SaveTable(""), 0f, 0f);
				Field("DeckTurnInputField", down, "1", 150f, 0f);
				Field("HoldersInputField", down, "2", 250f, 0f);
				Button("Play", down, editor.PlayTable, 600f, 0f);
				Button("Clear", down, editor.ClearTable, 750f, 0f);

				Build.Text("Stats", canvas, "").At(-700f, 500f).Inactive();

				GameObject warning = Build.Image("WarningWindow", canvas, "panel").At(0f, 0f, -1f).Inactive();
				GameObject answers = Build.Ui("Answers", warning);
				Button("Discard", answers, () =>
				{
					warning.SetActive(false);
					editor.DiscardChanges();
				}, -100f, -100f);
				Button("Close", warning, () => warning.SetActive(false), 100f, -100f);
				warning.Add<WarningWindow>(w =>
				{
					w.message = Build.Text("Message", warning, "").At(0f, 50f).GetComponent<Text>();
					w.answerButtons = answers;
				});

				// one button for each key or lock, type (Padlock, Flood) and kind (Stones, Lava)
				GameObject keyLock = Build.Image("KeyLockMenu", canvas, "panel").At(0f, 0f, -1f).Inactive();
				editor.KeyLockMenu = keyLock;
				int n = 0;
				foreach (bool isKey in new[] { true, false })
					for (int type = 0; type < 2; type++)
						for (int kind = 0; kind < 2; kind++, n++)
						{
							string name = (isKey ? "Key" : "Lock") + "_" + (type == 0 ? "Padlock" : "Flood") + "_" + (kind == 0 ? "Stones" : "Lava");
							GameObject b = Button(name, keyLock, null, -350f + 100f * n, 0f);
							KeyLockMenuButton k = b.Add<KeyLockMenuButton>();
							k.EditorController = controllerGo;
							k.isKey = isKey;
							k.type = type;
							k.kind = kind;
							Build.Listen(b.GetComponent<Button>().onClick, k.SetKeyLock);
						}
				Button("Close", keyLock, () => keyLock.SetActive(false), 0f, -100f);

				GameObject fixedMenu = Build.Image("FixedCardMenu", canvas, "panel").At(0f, 0f, -1f).Inactive();
				FixedCardButton fixedCard = fixedMenu.Add<FixedCardButton>();
				fixedCard.MainController = controllerGo;
				fixedCard.SuitG = Group("Suits", fixedMenu, 150f, Names<Card.ESuit>());
				fixedCard.RankG = Group("Ranks", fixedMenu, 75f, Names<Card.ERank>());
				fixedCard.PowerupG = Group("Powerups", fixedMenu, 0f, Names<EPowerup>(p => p < EPowerup.Count));
				Button("SetCard", fixedMenu, fixedCard.SetCardSuitAndRank, -300f, -100f);
				Button("SetPowerup", fixedMenu, fixedCard.SetCardPowerup, -100f, -100f);
				Button("ClearFixed", fixedMenu, editor.ClearFixedCards, 100f, -100f);
				Button("Close", fixedMenu, () =>
				{
					fixedCard.Disable();
					fixedMenu.SetActive(false);
				}, 300f, -100f);
				Button("FixedCardButton", top, () => fixedMenu.SetActive(true), 100f, 0f);

				GameObject inDeck = Build.Image("CardInDeckMenu", canvas, "panel").At(0f, 0f, -1f).Inactive();
				editor.CardInDeckMenu = inDeck;
				editor.CardInDeckScrollRect = Build.Ui("Content", Build.Ui("ScrollView", inDeck).At(-200f, 0f));
				Build.Image("Scrollbar", inDeck, "scrollbar").At(-50f, 0f).Add<Scrollbar>();
				Build.Text("Summary", inDeck, "").At(-200f, 350f);
				GameObject select = Build.Image("CardSelect", inDeck, "panel").At(300f, 0f, -1f).Inactive();
				FixedCardInDeckPanel panel = select.Add<FixedCardInDeckPanel>();
				panel.SuitG = Group("Suits", select, 100f, Names<Card.ESuit>());
				panel.RankG = Group("Ranks", select, 0f, Names<Card.ERank>());
				Button("SetCard", select, panel.SetCard, -100f, -100f);
				Button("Close", select, () => select.SetActive(false), 100f, -100f);
				Button("Close", inDeck, () => inDeck.SetActive(false), -200f, -400f);

				GameObject deckMenu = Build.Image("DeckControllerMenu", canvas, "panel").At(0f, 0f, -1f).Inactive();
				editor.DeckControllerMenu = deckMenu;
				Build.Listen(Field("CardsInDeck", deckMenu, "0", 0f, 50f).GetComponent<InputField>().onEndEdit, text => editor.SetCardsInDeckCount());
				Toggle fullDeck = Toggle("FullDeck", deckMenu, false);
				fullDeck.gameObject.At(0f, -20f);
				Build.Listen(fullDeck.onValueChanged, on => editor.SetFullDecks());
				Button("Close", deckMenu, () => deckMenu.SetActive(false), 0f, -100f);
			}
		}
	}
}
