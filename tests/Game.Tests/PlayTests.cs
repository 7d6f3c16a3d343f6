using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Playing a table, powerups, the end of a table, the pause menu, rewards back in the selector; and the rules
	/// they rest on: pairs by rank of open cards only, cover, keys and locks, undo, a stuck table.
	/// Taps are world points of first-steps-1, keys-and-locks-1 and frozen-lake-1 (Assets/Resources/Levels).
	/// </summary>
	public class PlayTests
	{
		const string Packs = "click Canvas/Pager/HorizontalLayoutPanel/GridLayoutNamed(Clone)#";
		const string FirstSteps = Packs + "0/GridLayout/Holder(Clone)#0/LevelPackPrefab(Clone)";
		const string KeysAndLocks = Packs + "0/GridLayout/Holder(Clone)#1/LevelPackPrefab(Clone)";
		const string FrozenLake = Packs + "1/GridLayout/Holder(Clone)/LevelPackPrefab(Clone)";
		const string Stock = "-0.98 -4.49", Holder1 = "2.267 -4.49", Holder2 = "3.748 -4.49";
		static readonly string[] Tens = { "-0.75 -1.3", "0.75 -1.3" };
		static readonly string[] SidePiles = { "-3.3 -0.6", "3.3 -0.6", "-3.3 0", "3.3 0", "-3.3 0.6", "3.3 0.6" };
		// the Queen of Hearts face up in its place (a hint's shake may leave it a little aside)
		const string Queen = @"Card \[Queen_of_Hearts\] \(-?0[.\d]* -0.35\)";
		// a card on the first holder
		const string Held = @"Card \[\w+\] \(2.27 -4.49\)";
		static readonly (string, string, object) NoTutorial = ("lvlPacks/first-steps", "best_score", 1);

		[Fact]
		public void ANewPlayerTakesPairsFreesCoveredCardsAndDealsOntoHolders()
		{
			using (var game = new GameHost())
			{
				// the tutorial's asked moves: every pair of the first table but the King
				string[] s = Screens(game.Play(null, Script("wait 1", FirstSteps, "wait 3", "scene", "tree", Tap(Tens), "wait 1", "scene", "tree",
					Tap(Stock), "scene", "tree", Tap("0 -0.35", Holder1, Stock, Stock, Holder1, Holder2, Stock, "0 0.6", Holder1,
					"-0.75 1.55", "0.75 1.55"), Tap(SidePiles), "wait 3", "scene", "tree")));
				Assert.Contains("Card [Ten_of_Hearts]", s[1]);
				Assert.DoesNotContain("[Queen_of_Hearts]", s[1]);
				Assert.Contains("Card [Ten_of_Hearts] (10", s[2]);
				Assert.Matches(Queen, s[2]);
				Assert.Contains("score_label \"50\"", s[2]);
				Assert.Matches(@"Card \[Queen_of_Clubs\] \([23][.\d]* -4.49\)", s[3]);
				Assert.Contains("Card [King_of_Hearts] (0 2.5)", s[4]);
				Assert.Contains("Card [Seven_of_Diamonds] (10", s[4]);
				int coins = game.ReadSave().ToJSON("inventory").ToInt("coins");
				Assert.True(coins > 1000);
				Assert.Contains("coins_label \"" + coins + "\"", s[4]);
			}
		}

		[Fact]
		public void CardsPairOnlyByRankAndOnlyWhenOpen()
		{
			using (var game = new GameHost())
			{
				game.Profile(NoTutorial);
				string[] s = Screens(game.Play(null, Script("wait 1", FirstSteps, "wait 4", Tap(Tens[0], "-3.3 -0.6", "0 -0.35"), "scene", "tree",
					Tap(Tens), Tap(Stock, Stock, Stock, Holder1, Holder2), "wait 1", "scene", "tree")));
				// a Ten and a Seven stay, the Seven selected; the covered Queen stays face down
				Assert.Contains("Card [Ten_of_Hearts] (-0.75 -1.3)", s[1]);
				Assert.Contains("selection [card_selection] (-3.3 -0.6)", s[1]);
				Assert.DoesNotContain("[Queen_of_Hearts]", s[1]);
				// the Tens pair and free the Queen; the Queens on top of both holders pair, the one under stays
				Assert.Contains("Card [Ten_of_Hearts] (10", s[2]);
				Assert.Matches(Queen, s[2]);
				Assert.Contains("Card [Queen_of_Spades] (10", s[2]);
				Assert.Contains("Card [Queen_of_Diamonds] (10", s[2]);
				Assert.Contains("Card [Queen_of_Clubs] (2.27 -4.49)", s[2]);
			}
		}

		[Fact]
		public void KeysOpenTheirLocksAndBonusCardsGiveTheirPowerup()
		{
			using (var game = new GameHost())
			{
				game.Profile(NoTutorial, ("lvlPacks/first-steps", "stars", 1), ("lvlPacks/keys-and-locks", "best_score", 1),
					("lvlPacks/keys-and-locks", "stars", 1), ("lvlPacks/frozen-lake", "best_score", 1));
				// frozen-lake-1: two open Flood locks; the Aces hold their keys
				string[] s = Screens(game.Play(null, Script("wait 1", FrozenLake, "wait 5", Tap("-3.75 1.9"), "scene", "tree",
					Tap("-3 -0.35", "3 -0.35"), "wait 1", "scene", "tree", "click HUD/undo", "wait 1", "scene", "tree")));
				Assert.Contains("Card [card_back_ice] (-3.75 1.9)", s[1]);
				Assert.DoesNotContain("selection [card_selection] (-3.75 1.9)", s[1]);
				Assert.DoesNotContain("lock [lock_multi]", s[2]);
				Assert.Matches(@"Card \[\w+_of_\w+\] \(-3.75 1.9\)", s[2]);
				Assert.Matches(@"Card \[\w+_of_\w+\] \(3.75 1.9\)", s[2]);
				Assert.Contains("lock [lock_multi] (-3.75 1.9)", s[3]);
				Assert.Contains("Card [card_back_ice] (3.75 1.9)", s[3]);

				// keys-and-locks-1: the padlock key opens the Jack's lock at once; the Four of Hearts holds a Shuffle
				s = Screens(game.Play(null, Script("wait 1", KeysAndLocks, "wait 5", "scene", "tree", Tap("-3 -0.35", "-1.5 -0.35"), "scene", "tree")));
				Assert.Contains("lock [lock_single] (0 1.55)", s[1]);
				Assert.Contains("Card [bonus_shuffle] (-1.5 -0.35)", s[1]);
				Assert.DoesNotContain("lock [lock_single]", s[2]);
				Assert.DoesNotContain("key [key_single]", s[2]);
				Assert.Contains("Card [Four_of_Hearts] (-1.5 -0.35)", s[2]);
				Assert.Contains("shuffle_label \"4\"", s[2]);
				Assert.Equal(4, game.ReadSave().ToJSON("inventory").ToInt("Shuffle"));
			}
		}

		[Fact]
		public void ABonusHolderCardAddsAHolderThatTheStockDealsOnto()
		{
			using (var game = new GameHost())
			{
				// keys-and-locks-2: the bonus holder lies open at 0.75 -1.9; the third card dealt goes onto the new holder
				game.Profile(NoTutorial, ("lvlPacks/first-steps", "stars", 1), ("lvlPacks/keys-and-locks", "best_score", 1), ("lvlPacks/keys-and-locks", "currentLvl", 1));
				string[] s = Screens(game.Play(null, Script("wait 1", KeysAndLocks, "wait 5", Tap("0.75 -1.9", Stock, Stock, Stock), "scene", "tree")));
				Assert.Contains("holder3 [holder3] (5.23 -4.49)", s[1]);
				Assert.Matches(@"Card \[\w+_of_\w+\] \(5.23 -4.49\)", s[1]);
				Assert.Equal(0, game.ReadSave().ToJSON("inventory").ToInt("BonusHolder"));
			}
		}

		[Fact]
		public void PowerupsUseOneFromStockAndTheBuyPanelSellsOrSendsToTheShop()
		{
			using (var game = new GameHost())
			{
				game.Profile(NoTutorial, ("inventory", "Undo", 1));
				string[] s = Screens(game.Play(null, Script("wait 1", FirstSteps, "wait 4", Tap(Tens), "click HUD/undo", "wait 1", "scene", "tree",
					"click HUD/undo", "wait 1", "scene", "tree HUD/buy_panel", "click HUD/buy_panel/canvas/buy_button", "wait 1", Tap(Stock), "scene", "tree",
					"click HUD/undo", "wait 1", "scene", "tree", "click HUD/undo", "wait 1", "tree HUD/buy_panel", "click HUD/buy_panel/canvas/buy_button",
					"wait 1", "tree Shop(Clone)", "click Shop(Clone)/CloseButton", "click HUD/shuffle", "wait 1", DealAll, "scene", "tree",
					"click HUD/deck_restore", "wait 1", "scene", "tree")));
				// undo: the Tens are back and cover the Queen again
				Assert.Contains("Card [Ten_of_Hearts] (-0.75 -1.3)", s[1]);
				Assert.DoesNotContain("[Queen_of_Hearts]", s[1]);
				Assert.Contains("undo_label \"0\"", s[1]);
				// none left: one bought for 400 undoes a deal (the card goes back), then 800 is more than is left
				Assert.Contains("price \"400\"", s[2]);
				Assert.Contains("coins_label \"600\"", s[3]);
				Assert.Contains("undo_label \"1\"", s[3]);
				Assert.Matches(Held, s[3]);
				Assert.DoesNotMatch(Held, s[4]);
				Assert.Contains("price \"800\"", s[4]);
				Assert.Contains("Title \"Shop\"", s[4]);
				// shuffle, then the whole stock dealt: deck restore takes the holders back
				Assert.Contains("shuffle_label \"2\"", s[5]);
				Assert.Matches(Held, s[5]);
				Assert.DoesNotMatch(Held, s[6]);
				Assert.Contains("deck_restore_label \"2\"", s[6]);
				WyrmTale.JSON inventory = game.ReadSave().ToJSON("inventory");
				Assert.Equal(new[] { 600, 0, 2, 2 }, new[] { inventory.ToInt("coins"), inventory.ToInt("Undo"), inventory.ToInt("Shuffle"), inventory.ToInt("DeckRestore") });
			}
		}

		[Fact]
		public void AStuckTableOffersNoMoreMovesWhichEndsIt()
		{
			using (var game = new GameHost())
			{
				// the Queen is left open with no Queen to come; the holders' last cards pair now and then, so those are tried
				game.Profile(NoTutorial);
				string[] s = Screens(game.Play(null, Script("wait 1", FirstSteps, "wait 4", Tap(Tens), Tap(SidePiles), "scene", "tree", DealAll,
					Tap(Holder1, Holder2, Holder1, Holder2, Holder1, Holder2, Holder1, Holder2), "wait 1", "scene", "tree", "click HUD/top_bar/btnNoMoreMoves", "wait 8", "scene", "tree")));
				Assert.DoesNotContain("btnNoMoreMoves", s[1]);
				Assert.Contains("label \"No more moves\"", s[2]);
				Assert.Contains("TableSummaryText \"TABLE COMPLETED\"", s[3]);
				WyrmTale.JSON pack = game.ReadSave().ToJSON("lvlPacks").ToJSON("first-steps");
				Assert.Equal(1, pack.ToInt("currentLvl"));
				Assert.Empty(pack.ToArray<int>("lvlsCleared"));
			}
		}

		[Fact]
		public void AClearedTableShowsItsTallyAndTheNextTableDeals()
		{
			using (var game = new GameHost())
			{
				game.Profile(NoTutorial);
				string[] s = Screens(game.Play(null, Script("wait 1", FirstSteps, "wait 4", Tap(Tens), Tap(Stock, Stock, Stock, Holder1, "0 -0.35",
					Holder1, Holder2, Stock, "0 0.6", Holder1, "-0.75 1.55", "0.75 1.55"), Tap(SidePiles), Tap(Stock, Stock, "0 2.5", Holder2),
					"wait 8", "scene", "tree CongratulationScreen", "tap 0 0", "wait 4", "scene", "tree HUD/canvas")));
				Assert.Contains("Text \"Table clear : 1000\"", s[1]);
				Assert.Contains("TableSummaryText \"TABLE CLEARED!\"", s[1]);
				Assert.Contains("Wreath [dot_wreath]", s[1]);
				Assert.Contains("intro_text \"Table 2 of 2\"", s[2]);
				int score = int.Parse(Regex.Match(s[1], "TABLE SCORE: (\\d+)").Groups[1].Value);
				WyrmTale.JSON pack = game.ReadSave().ToJSON("lvlPacks").ToJSON("first-steps");
				Assert.Equal(score, pack.ToJSON("tableScore").ToInt("first-steps-1"));
				Assert.Equal(new[] { 3, 0 }, pack.ToArray<int>("scoreGained"));
				Assert.Equal(new[] { 1 }, pack.ToArray<int>("lvlsCleared"));
			}
		}

		[Fact]
		public void ThePauseMenuStopsTimeRestartsThePackAndQuitsToTheSelector()
		{
			using (var game = new GameHost())
			{
				game.Profile(NoTutorial);
				string output = game.Play(null, Script("wait 1", FirstSteps, "wait 4", Tap(Tens), "click HUD/pause", "wait 0.5", "scene",
					"tree", "wait 1", "scene", "tree ScoreText(Clone)", "click HUD/canvas/pause_menu/btn_resume", "wait 0.5", "scene", "tree ScoreText(Clone)",
					"key Escape", "click HUD/canvas/pause_menu/btn_restart", "click HUD/canvas/restart_window/btn_yes", "wait 5", "scene", "tree",
					"key Escape", "click HUD/canvas/pause_menu/btn_quit", "click HUD/canvas/quit_window/btn_yes", "wait 3", "scene"));
				string[] s = Screens(output);
				Assert.Contains("TableSummaryText \"Table 1/2\"", s[1]);
				string text = Regex.Match(s[1], "ScoreText\\(Clone\\) .*").Value;
				Assert.Contains(text, s[2]);
				Assert.DoesNotContain(text, s[3]);
				Assert.Contains("Card [Ten_of_Hearts] (-0.75 -1.3)", s[4]);
				Assert.Contains("score_label \"0\"", s[4]);
				Assert.EndsWith("LevelPack\n", output);
				Assert.Equal(0, game.ReadSave().ToJSON("lvlPacks").ToJSON("first-steps").ToInt("currentLvl"));
			}
		}

		[Fact]
		public void AQuitTableIsDealtAgainWhenThePackOpens()
		{
			using (var game = new GameHost())
			{
				// the Fives and Sixes in a row pay coins, which saves the pack as it is; a shuffle while the coin flies in
				game.Profile(NoTutorial);
				string played = game.Play(null, Script("wait 1", FirstSteps, "wait 4", Tap(Tens), Tap(Stock, Stock, Stock, Holder1, "0 -0.35", Holder1, Holder2, Stock,
					"0 0.6", Holder1, "-0.75 1.55", "0.75 1.55"), "click HUD/shuffle", "wait 3", "tree HUD/canvas/coins_label", "key Escape",
					"click HUD/canvas/pause_menu/btn_quit", "click HUD/canvas/quit_window/btn_yes", "wait 3"));
				Assert.Equal(0, game.ReadSave().ToJSON("lvlPacks").ToJSON("first-steps").ToInt("currentLvl"));
				Assert.Contains("coins_label \"" + game.ReadSave().ToJSON("inventory").ToInt("coins") + "\"", played);
				string[] s = Screens(game.Play(null, "wait 1", FirstSteps, "wait 4", "scene", "tree HUD/canvas/intro_text"));
				Assert.Contains("intro_text \"Table 1 of 2\"", s[1]);
			}
		}

		[Fact]
		public void AFinishedPackPaysItsStarInCoinsAndUnlocksTheNextPack()
		{
			// first-steps-2 is dealt at random: twelve jokers take it, front row to back
			string[] places = { "-3 -0.35", "-1.5 -0.35", "0 -0.35", "1.5 -0.35", "3 -0.35", "-2.25 0.6", "-0.75 0.6", "0.75 0.6", "2.25 0.6",
				"-1.5 1.55", "0 1.55", "1.5 1.55" };
			var takes = new List<string>();
			for (int i = 0; i < 12; i++)
				takes.AddRange(new[] { "tap 7.2 -4", "wait 1", "click HUD/canvas/wildcard_box/card_Joker", "wait 1", "tap " + places[i], "wait 1" });
			var selector = new List<string>();
			for (int i = 0; i < 8; i++) selector.AddRange(new[] { "wait 0.5", "scene", "tree Canvas/HUD/CoinsButton" });
			using (var game = new GameHost())
			{
				// the first table was cleared with a gold result before
				game.Profile(("lvlPacks/first-steps", "currentLvl", 1), ("lvlPacks/first-steps", "scoreGained", new[] { 3, 0 }), ("inventory", "Joker", 12));
				string output = game.Play(null, Script("wait 1", FirstSteps, "wait 4", takes, "wait 12", "scene", "tree", "tap 0 0", "wait 1",
					selector, "tree Canvas/Pager/HorizontalLayoutPanel/GridLayoutNamed(Clone)#0/GridLayout/Holder(Clone)#1"));
				string[] s = Screens(output);
				Assert.Contains("FullStar(Clone)", s[1]);
				// the star's 20 coins are counted up on the label
				Assert.Matches("CoinsLabel \"1000\"(.|\n)*CoinsLabel \"1020\"", output);
				Assert.Contains("Locked [pack_locked] alpha 0", s[s.Length - 1]);
				WyrmTale.JSON save = game.ReadSave();
				Assert.Equal(1020, save.ToJSON("inventory").ToInt("coins"));
				Assert.Equal(1, save.ToJSON("lvlPacks").ToJSON("first-steps").ToInt("stars"));
				Assert.False(save.ToJSON("lvlPacks").ToJSON("keys-and-locks").ToBoolean("isLocked"));
			}
		}

		[Fact]
		public void AStarGateThatIsMetIsRemovedAndThePageDotsKeepTheirEnds()
		{
			using (var game = new GameHost())
			{
				game.Profile(("lvlPacks/first-steps", "stars", 2));
				string output = game.Play(null, "wait 6", "tree Canvas");
				Assert.DoesNotContain("LockScreen", output);
				Assert.Equal(2, Regex.Matches(output, @"Link\(Clone\)").Count);
				Assert.Contains("DecorLeft [dots_decor_left] (-0.9 -4.9)", output);
				Assert.Contains("DecorRight [dots_decor_right] (0.9 -4.9)", output);
			}
		}

		/// <summary>The whole stock of first-steps-1 dealt onto the holders.</summary>
		static IEnumerable<string> DealAll
		{
			get
			{
				for (int i = 0; i < 39; i++)
				{
					yield return "tap " + Stock;
					yield return "wait 0.2";
				}
			}
		}

		/// <summary>A tap on each world point "x y", half a second apart.</summary>
		static IEnumerable<string> Tap(params string[] points)
		{
			foreach (string p in points)
			{
				yield return "tap " + p;
				yield return "wait 0.5";
			}
		}

		/// <summary>The commands in order, lists among them spliced in.</summary>
		static string[] Script(params object[] parts)
		{
			var all = new List<string>();
			foreach (object p in parts)
			{
				if (p is string c) all.Add(c);
				else all.AddRange((IEnumerable<string>)p);
			}
			return all.ToArray();
		}

		/// <summary>What was printed after each `scene`: the screens in order, [0] being what came before the first.</summary>
		static string[] Screens(string output)
		{
			return Regex.Split(output, "^(?:Game|LevelPack|LoadingScreen)$", RegexOptions.Multiline);
		}
	}
}
