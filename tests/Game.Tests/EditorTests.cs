/*
 * Drives the level editor through GameHost with scripted taps, drags, keys and clicks, then checks
 * the card positions in the printed scene trees against the level files the editor saved. Each
 * test instance has its own temporary working folder, so saved levels never carry over between
 * tests, and the folder is deleted on dispose. The output is cut at the lines a scene command
 * prints, so each slice belongs to one stage. The helpers at the end turn both trees and files
 * into sorted position strings that compare directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>The level editor; it writes C:/HWF2P/Levels under its working folder, here a temp folder.</summary>
	public class EditorTests : IDisposable
	{
		const string Down = "UICanvas/DownPanel/";
		/// <summary>
		/// xUnit builds a new instance for every test, so each test gets its own folder, and the
		/// GUID keeps tests running in parallel apart.
		/// </summary>
		readonly string work = Path.Combine(Path.GetTempPath(), "pairs-editor-" + Guid.NewGuid().ToString("N"));

		public EditorTests() { Directory.CreateDirectory(work); }

		public void Dispose() { Directory.Delete(work, true); }

		[Fact]
		public void PlacedCardsAreSavedLoadedBackAndDealtInTheGame()
		{
			string output = Editor("wait 0.5", "press -3.5 2", "wait 0.4", "release 3.5 2", "wait 0.1", "tap 3.5 2", "tap 0 -2", "tap 4 -2",
				"press 4 -2 right", "release 4 -2 right", "wait 0.1", "tree", "type " + Down + "SaveInputField j18", "click " + Down + "Save",
				"click " + Down + "Clear", "wait 0.1", "scene", "type " + Down + "LoadInputField j18", "click " + Down + "Load", "wait 0.1", "tree",
				"click " + Down + "Play", "wait 3", "scene", "tree");
			// Cutting at the scene-name lines leaves three slices: the editor tree before saving,
			// the tree after loading j18 back, and the game's tree after Play.
			string[] parts = output.Split(new[] { "\nEditor\n", "\nGame\n" }, StringSplitOptions.None);
			string[] placed = Cards(parts[0]);
			Assert.Equal(9, placed.Length);
			Assert.Contains("-3.5 2", placed);
			Assert.Contains("0 -2", placed);
			// The card at 4 -2 got a right-button press and release, and the test expects it to be
			// gone.
			Assert.DoesNotContain("4 -2", placed);

			Level level = Read("j18");
			// Positions from the saved file go through the same Pos format and ordinal sort as the
			// tree, so the arrays compare element by element; for example -3.5f and 2f give "-3.5
			// 2".
			Assert.Equal(placed, level.CardsList.Select(c => Pos(c.position.x, c.position.y)).OrderBy(p => p, StringComparer.Ordinal));
			Assert.Equal(placed, Cards(parts[1]));
			// The game's tree also holds a card at one further position, which is filtered out
			// before comparing.
			Assert.Equal(placed, Cards(parts[2]).Where(p => p != "-0.98 -4.49"));
		}

		[Fact]
		public void LayoutFileKeepsRotationKeysLocksFixedCardsPowerupsAndDeckSettings()
		{
			const string Fixed = "UICanvas/FixedCardMenu/";
			Editor("wait 0.5", "tap -3 1", "tap 3 1", "tap 0 -2",
				"hold LeftControl", "tap -3 1", "scroll 1", "key RightArrow", "unhold LeftControl", "key KeypadEnter", "click UICanvas/KeyLockMenu/Key_Flood_Lava",
				"hold LeftControl", "tap 0 -2", "unhold LeftControl", "key KeypadEnter", "click UICanvas/KeyLockMenu/Lock_Padlock_Stones",
				"hold LeftControl", "tap 3 1", "unhold LeftControl", "click UICanvas/TopPanel/FixedCardButton",
				"click " + Fixed + "Suits/Hearts", "click " + Fixed + "Ranks/Ace", "click " + Fixed + "SetCard",
				"hold LeftControl", "tap 3 1", "unhold LeftControl", "click " + Fixed + "Powerups/Shuffle", "click " + Fixed + "SetPowerup", "click " + Fixed + "Close",
				"key F2", "type UICanvas/DeckControllerMenu/CardsInDeck 20", "click UICanvas/DeckControllerMenu/FullDeck", "click UICanvas/DeckControllerMenu/Close",
				"type " + Down + "DeckTurnInputField 3", "type " + Down + "HoldersInputField 3", "click UICanvas/TopPanel/Powerups",
				"key Keypad0", "click UICanvas/CardInDeckMenu/ScrollView/Content/EditorCardButton(Clone)#2",
				"click UICanvas/CardInDeckMenu/CardSelect/Suits/Clubs", "click UICanvas/CardInDeckMenu/CardSelect/Ranks/Two",
				"click UICanvas/CardInDeckMenu/CardSelect/SetCard", "click UICanvas/CardInDeckMenu/Close", "wait 0.1",
				"type " + Down + "SaveInputField r/1", "click " + Down + "Save", "click " + Down + "Clear", "wait 0.1",
				"type " + Down + "LoadInputField r/1", "click " + Down + "Load", "wait 0.1", "click " + Down + "Load", "wait 0.1",
				"click " + Down + "Next", "wait 0.1", "type " + Down + "SaveInputField r/2", "click " + Down + "Save");

			Level level = Read("r/1");
			// Cards come back in the order they were placed: index 0 was tapped at -3 1, index 1
			// at 3 1 and index 2 at 0 -2.
			JSONCard key = level.CardsList[0], ace = level.CardsList[1], locked = level.CardsList[2];
			// With Control held, RightArrow moved the selected card from -3 to -2.95 and the
			// scroll turned it to 45 degrees, which is checked on the z Euler angle to two
			// decimals.
			Assert.Equal("-2.95 1", Pos(key.position.x, key.position.y));
			Assert.Equal(45f, key.rotation.eulerAngles.z, 2);
			Assert.Equal(("Key", "Flood", "Lava"), (key.KeyLock, key.LockType, key.LockKind));
			Assert.Equal(("Lock", "Padlock", "Stones"), (locked.KeyLock, locked.LockType, locked.LockKind));
			Assert.Equal((Card.ESuit.Hearts, Card.ERank.Ace, EPowerup.Shuffle), (ace.Suit.Value, ace.Rank.Value, ace.Powerup));
			Assert.Null(key.Suit);
			Assert.Equal(EPowerup.None, key.Powerup);
			// The typed values 3, 3 and 20 come back, and the Powerups and FullDeck toggles, each
			// clicked once, read false.
			Assert.Equal((3, 3, false, false, 20), (level.DeckTurnCount, level.HoldersCount, level.PowerupsAvailable, level.FullDeck, level.CardsInDeck));
			Assert.Equal(new[] { "Clubs,Two,2" }, level.FixedCardsInDeck);
			// r/2 did not exist at Next, so the table, its fixed deck cards included, stayed as loaded
			Assert.Equal(File.ReadAllText(LevelFile("r/1")), File.ReadAllText(LevelFile("r/2")));
		}

		[Fact]
		public void APlainClickLeavesNoSelectionBoxAndTheNextDragSelectsItsOwnArea()
		{
			string output = Editor("wait 0.5", "tap -3 1", "tap 3 1", "hold LeftControl", "hold LeftShift", "tap 4 -1",
				"press -4.5 2.5", "release -1.5 -0.5", "unhold LeftShift", "key RightArrow", "unhold LeftControl", "tree");
			// Only the boxed card moved: -3 1 became -2.95 1 and 3 1 stayed. An ordinal sort puts
			// the leading minus before the digit.
			Assert.Equal(new[] { "-2.95 1", "3 1" }, Cards(output));
			Assert.DoesNotContain("SelectionBox", output);
		}

		[Fact]
		public void AnUnsavedChangeWarnsBeforeNextOrPreviousAndDiscardGoesOn()
		{
			// lv/1 is saved with a card at -3 1 and lv/2 with cards at 3 1 and 3 -2. After loading
			// lv/1 and pressing Next, a tap at 0 -2 is left unsaved, so Previous raises the
			// warning and Discard then goes on to lv/1.
			string output = Editor("wait 0.5", "tap -3 1", "type " + Down + "SaveInputField lv/1", "click " + Down + "Save", "click " + Down + "Clear",
				"tap 3 1", "tap 3 -2", "type " + Down + "SaveInputField lv/2", "click " + Down + "Save", "type " + Down + "LoadInputField lv/1",
				"click " + Down + "Load", "click " + Down + "Next", "wait 0.1", "tap 0 -2", "click " + Down + "Previous", "wait 0.1", "tree",
				"scene", "click UICanvas/WarningWindow/Answers/Discard", "wait 0.1", "tree",
				// a card hidden before stepping back to the missing lv/0 can still be shown again and removed
				"hold LeftControl", "tap -3 1", "hold LeftShift", "key H", "unhold LeftControl", "click " + Down + "Previous", "wait 0.1",
				"hold LeftControl", "key DownArrow", "unhold LeftShift", "unhold LeftControl", "press -3 1 right", "release -3 1 right", "scene", "tree");
			string[] parts = output.Split(new[] { "\nEditor\n" }, StringSplitOptions.None);
			Assert.Contains("Message \"Unsaved changes.\"", parts[0]);
			// In ordinal order "0 -2" comes first because '0' sorts before '3', and "3 -2" comes
			// before "3 1" because '-' sorts before '1'.
			Assert.Equal(new[] { "0 -2", "3 -2", "3 1" }, Cards(parts[0]));
			Assert.DoesNotContain("WarningWindow", parts[1]);
			Assert.Equal(new[] { "-3 1" }, Cards(parts[1]));
			Assert.Contains("LoadInputField [input_field] input \"lv/1\"", parts[1]);
			// The card at -3 1 was hidden, shown again and then removed by the right-button press
			// and release, so the last tree has no cards.
			Assert.Empty(Cards(parts[2]));
		}

		/// <summary>Runs the host at Editor in the temp folder.</summary>
		string Editor(params string[] commands)
		{
			// Each call makes a new host that is disposed when Play returns, so every call starts
			// the editor again on the same folder.
			using (var game = new GameHost { WorkingDirectory = work })
				return game.Play("Editor", commands);
		}

		string LevelFile(string name) => Path.Combine(work, "C:/HWF2P/Levels/" + name + ".txt");

		Level Read(string name) => new JSONLevelParser().LoadLevel(File.ReadAllText(LevelFile(name)));

		/// <summary>
		/// Uses the invariant culture and at most two decimals: -2.95f gives "-2.95" and 3f gives
		/// "3".
		/// </summary>
		static string Pos(float x, float y) => string.Format(CultureInfo.InvariantCulture, "{0:0.##} {1:0.##}", x, y);

		/// <summary>The positions of the cards a tree shows, sorted.</summary>
		static string[] Cards(string tree) =>
			Regex.Matches(tree, @"CardPrefab\(Clone\)(#\d+)? \((\S+ \S+)\)").Select(m => m.Groups[2].Value).OrderBy(p => p, StringComparer.Ordinal).ToArray();
	}
}
