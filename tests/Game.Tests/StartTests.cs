/*
 * Drives the game through a host that runs script commands (waits, clicks, taps, typed text, key
 * presses, tree and scene dumps) and checks the start-up path. A first profile is written and read
 * back, and a damaged save falls back to its .bak copy and then to a fresh profile. An older save
 * version is migrated, and the name prompt and the developer's profile list behave as expected.
 * The pack selector and the loading screen lead into the game. Each test owns one host, disposed
 * at the end of its using block, and checks both the dumped text and the save file decoded through
 * the game's own JSON reader.
 */
using System;
using System.IO;
using Host;
using Xunit;

namespace Game.Tests
{
	/// <summary>The start, the profile, the selector and the scene switches.</summary>
	public class StartTests
	{
		/// <summary>
		/// Path prefix of the selector's pack grid; tests append
		/// Holder(Clone)#n/LevelPackPrefab(Clone), where #0 opens and #1 is the locked pack.
		/// </summary>
		const string Packs = "Canvas/Pager/HorizontalLayoutPanel/GridLayoutNamed(Clone)#0/GridLayout/";

		[Fact]
		public void FirstStartWritesANewProfileThatTheNextStartRestores()
		{
			using (var game = new GameHost())
			{
				string first = game.Play(null, "wait 1", "scene", "tree Canvas/HUD");
				Assert.Contains("LevelPack", first);
				Assert.Contains("CoinsLabel \"1000\"", first);
				// The save itself must hold the new-profile inventory: 1000 coins, 3 Shuffle, one
				// Wildcard2 and no WildcardK.
				WyrmTale.JSON inventory = game.ReadSave().ToJSON("inventory");
				Assert.Equal(1000, inventory.ToInt("coins"));
				Assert.Equal(3, inventory.ToInt("Shuffle"));
				Assert.Equal(1, inventory.ToInt("Wildcard2"));
				Assert.Equal(0, inventory.ToInt("WildcardK"));
				// The uuid is kept so the next start can prove the profile was read back rather
				// than regenerated.
				string uuid = game.ReadSave().ToJSON("player").ToString("uuid");

				game.Play(null, "wait 1");
				Assert.Equal(uuid, game.ReadSave().ToJSON("player").ToString("uuid"));
			}
		}

		[Fact]
		public void DamagedSaveFallsBackToTheBackupThenToANewProfile()
		{
			using (var game = new GameHost())
			{
				// Two starts are needed, the second typing a name, before a .bak copy is expected
				// beside the save.
				game.Play(null, "wait 1");
				string uuid = game.ReadSave().ToJSON("player").ToString("uuid");
				game.Play(null, "wait 1", "type GameController/InputName Alice", "wait 0.2");
				Assert.True(File.Exists(game.SavePath + ".bak"));

				File.WriteAllText(game.SavePath, "not a save");
				game.Play(null, "wait 1");
				WyrmTale.JSON player = game.ReadSave().ToJSON("player");
				Assert.Equal(uuid, player.ToString("uuid"));
				// The backup holds the profile from before the name was typed, so the restored
				// name is the default while the uuid still matches.
				Assert.Equal("player", player.ToString("name"));

				File.WriteAllText(game.SavePath, "not a save");
				File.Delete(game.SavePath + ".bak");
				game.Play(null, "wait 1");
				// With both the save and its backup unreadable, the start makes a new profile with
				// a different uuid.
				Assert.NotEqual(uuid, game.ReadSave().ToJSON("player").ToString("uuid"));

				// a stats file cut short is dropped; a profile beside the save cut short throws: crashlog.txt, then the game quits
				game.WorkingDirectory = game.DataPath;
				// A four-byte session.dat must still reach the LevelPack scene and must leave no
				// crash log.
				File.WriteAllText(Path.Combine(game.DataPath, "session.dat"), "AAAA");
				Assert.EndsWith("LevelPack", game.Play(null, "wait 1", "scene").Trim());
				Assert.False(File.Exists(Path.Combine(game.DataPath, "crashlog.txt")));
				File.WriteAllText(Path.Combine(game.DataPath, "User/Player/bob.txt"), "AAAA");
				// The output must carry no stack overflow message, and the crash log must now
				// exist in the working folder.
				Assert.DoesNotContain("Stack overflow", game.Play(null, "wait 1", "scene"));
				Assert.True(File.Exists(Path.Combine(game.DataPath, "crashlog.txt")));
			}
		}

		[Fact]
		public void OldSaveVersionIsMigrated()
		{
			using (var game = new GameHost())
			{
				game.Play(null, "wait 1", "type GameController/InputName Alice", "wait 0.2");
				WyrmTale.JSON save = game.ReadSave();
				// Version 6 and 5 coins are written back through the game's own
				// encrypt-and-compress routine, so the file reads as a valid older save.
				save["version"] = 6;
				save.ToJSON("inventory")["coins"] = 5;
				File.WriteAllText(game.SavePath, Garnodex.GameController.EncryptAndCompressData(save.serialized));

				// After migration the HUD shows 1000 coins, not the 5 written, while the typed
				// name survives.
				string output = game.Play(null, "wait 1", "tree Canvas/HUD");
				Assert.Contains("CoinsLabel \"1000\"", output);
				Assert.Equal("Alice", game.ReadSave().ToJSON("player").ToString("name"));
			}
		}

		[Fact]
		public void EnteredNameIsKeptAndTheDeveloperNameListsTheProfiles()
		{
			using (var game = new GameHost())
			{
				// Blank text keeps the InputName prompt in the tree and leaves the default name
				// player.
				string empty = game.Play(null, "wait 1", "type GameController/InputName  ", "wait 0.2", "tree GameController");
				Assert.Contains("InputName input", empty);
				Assert.Equal("player", game.ReadSave().ToJSON("player").ToString("name"));

				string named = game.Play(null, "wait 1", "type GameController/InputName Alice", "wait 0.2", "tree GameController");
				Assert.DoesNotContain("InputName", named);
				Assert.Equal("Alice", game.ReadSave().ToJSON("player").ToString("name"));

				// Typing the developer name turns dev mode on, and the dump then lists the saved
				// profile by name plus a New Profile entry.
				string dev = game.Play(null, "wait 1", "type GameController/InputName OGCHTR", "wait 0.2", "tree");
				Assert.Contains("Dev mode on", dev);
				Assert.Contains("GUI \"Alice\"", dev);
				Assert.Contains("GUI \"New Profile\"", dev);
			}
		}

		[Fact]
		public void TheDeveloperChoosesAProfileOnDiskOrMakesANewOne()
		{
			using (var game = new GameHost())
			{
				// the first start's profile becomes Bob's, with 7 coins; the next start lists it, then writes a new save.txt
				game.Play(null, "wait 1");
				WyrmTale.JSON bob = game.ReadSave();
				bob.ToJSON("player")["name"] = "Bob";
				bob.ToJSON("inventory")["coins"] = 7;
				File.WriteAllText(Path.Combine(game.DataPath, "User/Player/bob.txt"), Garnodex.GameController.EncryptAndCompressData(bob.serialized));
				// With the main save deleted, the only profile on disk is the rewritten one under
				// User/Player.
				File.Delete(game.SavePath);

				// GUI rects from the top left of the 1920 x 1080 screen; 100 pixels a world unit in the selector:
				// Bob at -8.4 5.1, New Profile at 0 0, Create at 1.2 0
				string shown = game.Play(null, "wait 1", "type GameController/InputName OGCHTR", "wait 0.2", "tap -8.4 5.1", "wait 1", "tree Canvas/HUD",
					"tap 0 0", "key Backspace", "key Backspace", "key Backspace", "key Backspace", "key C", "key A", "key T", "tap 1.2 0", "wait 1", "tree Canvas/HUD");
				// Seven coins show after the listed profile is tapped, then 1000 after the new
				// profile is created.
				Assert.Matches("CoinsLabel \"7\"(.|\n)*CoinsLabel \"1000\"", shown);
				Assert.Equal("OGCHTR", game.ReadSave().ToJSON("player").ToString("name"));
				var cat = new WyrmTale.JSON();
				// Four Backspaces clear the field before C, A, T are typed, so the new profile is
				// read from cat.txt and must hold the default 1000 coins.
				cat.serialized = Garnodex.GameController.DecryptAndDecompressData(File.ReadAllText(Path.Combine(game.DataPath, "User/Player/cat.txt")));
				Assert.Equal(1000, cat.ToJSON("inventory").ToInt("coins"));
			}
		}

		[Fact]
		public void SelectorShowsThePacksAndOnlyAnUnlockedOneOpens()
		{
			using (var game = new GameHost())
			{
				string output = game.Play(null, "wait 1", "tree Canvas",
					"click " + Packs + "Holder(Clone)#1/LevelPackPrefab(Clone)", "wait 1", "tree " + Packs + "Holder(Clone)#1", "scene");
				Assert.Contains("ChapterName \"First steps\"", output);
				// Pack details: 2 levels, the lock sprite, a 0/2 counter and no stars.
				Assert.Contains("LevelsCount \"2\"", output);
				Assert.Contains("Locked [pack_locked]", output);
				Assert.Contains("Counter \"0/2\"", output);
				Assert.Contains("StarsLabel \"0\"", output);
				// the locked pack shook and is back in its place
				Assert.Contains("Holder(Clone) (0 0)\n  LevelPackPrefab(Clone) [s_1] (0 -0.15)", output);
				// The scene stays LevelPack because the locked pack does not open.
				Assert.EndsWith("LevelPack", output.Trim());
			}
		}

		[Fact]
		public void CoinsBoughtWhileTheDailyBonusCoinsFlyAreCountedOnTheLabel()
		{
			using (var game = new GameHost())
			{
				try
				{
					game.Play(null, "wait 1");
					// After one scripted start the game runs in process, so Shell.Run commands can
					// be interleaved with setting the static AppStore.Paid flag.
					game.StartInProcess();
					Shell.Run("wait 3");
					Shell.Run("click DailyBonus/PopupDialog/GetRewardButton");
					Shell.Run("wait 1");
					AppStore.Paid = true;
					Shell.Run("click Canvas/HUD/CoinsButton");
					Shell.Run("click Shop(Clone)/coins_1000");
					AppStore.Paid = false;
					Shell.Run("click Shop(Clone)/CloseButton");
					Shell.Run("wait 5");
					// 2200 is the 1000 start, plus the 1000 bought, plus the remaining 200, so the
					// bought coins are not lost while the bonus coins fly.
					Assert.Contains("CoinsLabel \"2200\"", Shell.Run("tree Canvas/HUD/CoinsButton"));
				}
				finally
				{
					// Reset even when an assertion fails, so the static flag cannot carry over
					// into later tests.
					AppStore.Paid = false;
				}
			}
		}

		[Fact]
		public void OpeningAPackPassesThroughTheLoadingScreenToTheGame()
		{
			using (var game = new GameHost())
			{
				string output = game.Play(null, "wait 1", "click " + Packs + "Holder(Clone)#0/LevelPackPrefab(Clone)",
					"wait 0.2", "scene", "wait 1", "scene");
				// The 0.2-second dump catches LoadingScreen and the later one Game; the pattern
				// requires them in that order.
				Assert.Matches(@"LoadingScreen\s+Game", output);
			}
		}
	}
}
