using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The tutorial: the guided steps of the first table, the key steps, the no-more-moves steps, and the rules
	/// that skip a step already done or restored. Taps are world points of first-steps-1 and keys-and-locks-1.
	/// </summary>
	public class TutorialTests
	{
		const string Packs = "click Canvas/Pager/HorizontalLayoutPanel/GridLayoutNamed(Clone)#0/GridLayout/Holder(Clone)#";
		const string FirstSteps = Packs + "0/LevelPackPrefab(Clone)", KeysAndLocks = Packs + "1/LevelPackPrefab(Clone)";
		const string Stock = "-0.98 -4.49", Holder1 = "2.267 -4.49", Holder2 = "3.748 -4.49";
		const string Box = "HUD/canvas/wildcard_box/";
		static readonly string[] Tens = { "-0.75 -1.3", "0.75 -1.3" };
		static readonly string[] SidePiles = { "-3.3 -0.6", "3.3 -0.6", "-3.3 0", "3.3 0", "-3.3 0.6", "3.3 0.6" };

		[Fact]
		public void ANewPlayerIsGuidedStepByStepThroughTheFirstTableAndTheKeys()
		{
			// each asked move, and the text of the step it leads to
			var chain = new (string[] moves, string text)[]
			{
				(Tens, "Tap the deck to deal"), (new[] { Stock }, "A card on a holder pairs"), (new[] { "0 -0.35", Holder1 }, "Tap the deck to deal"),
				(new[] { Stock }, "Deal one more card"), (new[] { Stock }, "on the holders make a pair"), (new[] { Holder1, Holder2 }, "Deal another card"),
				(new[] { Stock }, "Pairs taken in rank order"), (new[] { "0 0.6", Holder1 }, "one rank higher."), (new[] { "-0.75 1.55", "0.75 1.55" }, "Keep the sequence"),
				(new[] { SidePiles[0], SidePiles[1] }, "And one more rank up"), (new[] { SidePiles[2], SidePiles[3] }, "one rank down"),
				(new[] { SidePiles[4], SidePiles[5] }, "see your wildcards"), (new[] { "7.2 -4" }, "Tap its slot"),
				(new[] { "click " + Box + "matrix_WildcardK/add_button" }, "Buy the missing"), (new[] { "click " + Box + "interface/buy_missing_button" }, "Pick the King"),
				(new[] { "click " + Box + "cards_row_1/card_WildcardK" }, "tap the King on the table"),
			};
			using (var game = new GameHost())
			{
				// the Tens tapped before the first step starts are not taken; then a tap on a covered card shakes them
				var commands = new List<string> { "wait 1", FirstSteps, "wait 1", "tap " + Tens[0], "tap " + Tens[1], "wait 2", "scene", "tree",
					"tap 0 0.6", "wait 1", "scene", "tree" };
				foreach (var step in chain)
					commands.AddRange(Moves(step.moves).Concat(new[] { "wait 1", "scene", "tree Tutorial" }));
				commands.AddRange(new[] { "tap 0 2.5", "wait 1", "scene", "tree Tutorial", "wait 6", "scene", "tree CongratulationScreen" });
				string[] s = Screens(game.Play(null, commands.ToArray()));
				Assert.Contains("Start with the two Tens!", s[1]);
				Assert.Equal(2, Regex.Matches(s[1], "PointingArrow").Count);
				string ten = @"Card \[Ten_of_Spades\] \(([\d.]+) -1.3\)";
				Assert.NotEqual(Regex.Match(s[1], ten).Groups[1].Value, Regex.Match(s[2], ten).Groups[1].Value);
				for (int i = 0; i < chain.Length; i++)
				{
					Assert.Contains(chain[i].text, s[3 + i]);
					Assert.Contains("PointingArrow", s[3 + i]);
				}
				// the King taken with the wildcard: the free game, the table cleared
				Assert.DoesNotContain("TextBox", s[3 + chain.Length]);
				Assert.Contains("TABLE CLEARED!", s[4 + chain.Length]);

				// the first table with a padlock: its key, then the bonus card
				SetPack(game, "keys-and-locks", "isLocked", false);
				s = Screens(game.Play(null, "wait 1", KeysAndLocks, "wait 4", "scene", "tree Tutorial", "tap -3 -0.35", "wait 1", "scene",
					"tree Tutorial", "tap -1.5 -0.35", "wait 1", "scene", "tree Tutorial", "tree HUD/canvas/shuffle_label"));
				Assert.Contains("Take the card with the key", s[1]);
				Assert.Contains("PointingArrow(Clone)#1 (0 1.55)", s[1]);
				Assert.Contains("A bonus card gives you", s[2]);
				Assert.DoesNotContain("TextBox", s[3]);
				Assert.Contains("shuffle_label \"4\"", s[3]);
			}
		}

		[Fact]
		public void NoMoreMovesStepsRunOnceAndAreNotRunAgainInTheSameGameOrAfterARestart()
		{
			var stuck = new List<string> { "wait 4" };
			stuck.AddRange(Moves(Tens.Concat(SidePiles).ToArray()));
			for (int i = 0; i < 39; i++) stuck.AddRange(new[] { "tap " + Stock, "wait 0.2" });
			// the Queen is left open with no Queen to come; the holders' last cards pair now and then, so try those
			for (int i = 0; i < 4; i++) stuck.AddRange(Moves(Holder1, Holder2));
			stuck.AddRange(new[] { "wait 1", "scene", "tree Tutorial", "tree HUD/top_bar" });
			using (var game = new GameHost())
			{
				game.Play(null, "wait 1");
				SetPack(game, "first-steps", "best_score", 1);
				SetPack(game, "keys-and-locks", "isLocked", false);
				// the key step of keys-and-locks left unfinished for the selector first
				var commands = new List<string> { "wait 1", KeysAndLocks, "wait 4", "key Escape", "click HUD/canvas/pause_menu/btn_quit",
					"click HUD/canvas/quit_window/btn_yes", "wait 3", FirstSteps };
				commands.AddRange(stuck);
				// opening the wildcard box is one of the moves the steps ask for, and the Queen can then be taken with a wildcard;
				// then the table starts again
				commands.AddRange(new[] { "tap 7.2 -4", "wait 1", "scene", "tree Tutorial", "click " + Box + "cards_row_1/card_WildcardQ", "wait 1",
					"tap 0 -0.35", "wait 1", "tree", "key Escape",
					"click HUD/canvas/pause_menu/btn_restart", "click HUD/canvas/restart_window/btn_yes", "wait 1" });
				commands.AddRange(stuck);
				string[] s = Screens(game.Play(null, commands.ToArray()));
				Assert.Contains("No more moves!", s[1]);
				Assert.Contains("btnNoMoreMoves", s[1]);
				Assert.DoesNotContain("TextBox", s[2]);
				Assert.DoesNotMatch(@"Card \[Queen_of_Hearts\] \(-?0[.\d]* -0.35\)", s[2]);
				Assert.Contains("btnNoMoreMoves", s[3]);
				Assert.DoesNotContain("TextBox", s[3]);
				Assert.Equal(new[] { "noMoreMoves", "noMoreMoves2", "noMoreMovesEnd" },
					game.ReadSave().ToJSON("player").ToJSON("tutorial").ToArray<string>("stepsDone"));

				// the game restarted on the same table (the pack was left at its first table)
				SetPack(game, "first-steps", "currentLvl", 0);
				s = Screens(game.Play(null, new[] { "wait 1", FirstSteps }.Concat(stuck).ToArray()));
				Assert.Contains("btnNoMoreMoves", s[1]);
				Assert.DoesNotContain("TextBox", s[1]);
			}
		}

		[Fact]
		public void ATableClearedOnceDoesNotRunTheTutorialAgain()
		{
			using (var game = new GameHost())
			{
				// the pack was restarted after its first table was cleared
				game.Play(null, "wait 1");
				SetPack(game, "first-steps", "tableScore", new WyrmTale.JSON { ["first-steps-1"] = 1650 });
				string[] s = Screens(game.Play(null, "wait 1", FirstSteps, "wait 4", "scene", "tree Tutorial"));
				Assert.DoesNotContain("TextBox", s[1]);
			}
		}

		/// <summary>Each move: a command as it is, or a tap on the world point "x y"; half a second apart.</summary>
		static IEnumerable<string> Moves(params string[] moves)
		{
			foreach (string m in moves)
			{
				yield return m.StartsWith("click") ? m : "tap " + m;
				yield return "wait 0.5";
			}
		}

		/// <summary>Sets a value of a pack in the save, as earlier play would have left it.</summary>
		static void SetPack(GameHost game, string pack, string key, object value)
		{
			WyrmTale.JSON save = game.ReadSave(), packs = save.ToJSON("lvlPacks");
			if (!(packs[pack] is WyrmTale.JSON)) packs[pack] = new WyrmTale.JSON();
			((WyrmTale.JSON)packs[pack])[key] = value;
			save["lvlPacks"] = packs;
			File.WriteAllText(game.SavePath, Garnodex.GameController.EncryptAndCompressData(save.serialized));
		}

		/// <summary>What was printed after each `scene`, [0] being what came before the first.</summary>
		static string[] Screens(string output)
		{
			return Regex.Split(output, "^(?:Game|LevelPack|LoadingScreen)$", RegexOptions.Multiline);
		}
	}
}
