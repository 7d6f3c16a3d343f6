/*
 * Checks that the sound toggles set the audio volumes and survive a restart, that the daily bonus
 * pays on the right starts with the right streak, and that the language key swaps the shown texts.
 * Most tests start the game several times through one GameHost, so each start reads the save the
 * last one left. SetStore edits that save between starts to fake earlier sessions. The sound test
 * instead runs the game in process and steps it with Shell commands, so it can read
 * SoundController state directly.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using Xunit;

namespace Game.Tests
{
	/// <summary>Sound settings, the daily bonus, languages.</summary>
	public class SettingsTests
	{
		const string Pack = "Canvas/Pager/HorizontalLayoutPanel/GridLayoutNamed(Clone)/GridLayout/Holder(Clone)/LevelPackPrefab(Clone)";
		const string Reward = "DailyBonus/PopupDialog/RewardLabel";

		/// <summary>
		/// Feeds each command to Shell.Run in order and joins the returned text; it acts on the
		/// game started by StartInProcess or Shell.Start.
		/// </summary>
		static string Run(params string[] commands)
		{
			return string.Concat(commands.Select(Shell.Run));
		}

		/// <summary>Sets a DataStore entry in the save, as a later start reads it.</summary>
		static void SetStore(GameHost game, string key, string value)
		{
			WyrmTale.JSON save = game.ReadSave();
			// ToJSON gives a new empty object when _dataStore is missing, which is why the store
			// is put back into the save below.
			WyrmTale.JSON store = save.ToJSON("_dataStore");
			store[key] = value;
			save["_dataStore"] = store;
			// The save is written back through the game's own encrypt-and-compress routine, in the
			// form the next start reads.
			File.WriteAllText(game.SavePath, Garnodex.GameController.EncryptAndCompressData(save.serialized));
		}

		/// <summary>A start on the day after the last one, with that many days in the streak.</summary>
		static string StartAfter(GameHost game, int daysAgo, int streak)
		{
			SetStore(game, "last_session", DateTime.Now.AddDays(-daysAgo).ToString());
			SetStore(game, "consecutive_days", streak.ToString());
			return game.Play(null, "wait 3", "tree " + Reward, "click DailyBonus/PopupDialog/GetRewardButton", "wait 3");
		}

		[Fact]
		public void TheMusicAndSoundTogglesSetTheVolumesAndAreKeptAfterARestart()
		{
			using (var game = new GameHost())
			{
				game.StartInProcess();
				string shown = Run("wait 1", "click " + Pack, "wait 4", "key Escape", "click pause_menu/btn_options",
					"click pause_menu/options/music", "click pause_menu/options/sound", "tree pause_menu/options");
				Assert.Contains("music [toggle_base] off", shown);
				Assert.Contains("sound [toggle_base] off", shown);
				Assert.Equal(0f, SoundController.Instance.GetMusicSource().volume);
				Assert.Equal(0f, SoundController.Instance.GetSoundSource().volume);
				Run("click pause_menu/options/btn_back", "wait 1");

				// Shell.Start runs the game again in the same process, so the zero volumes must
				// come back from the save, whose player object is checked next.
				Shell.Start();
				Run("wait 1");
				Assert.Equal(0f, SoundController.Instance.GetMusicSource().volume);
				Assert.Equal(0f, SoundController.Instance.GetSoundSource().volume);
				WyrmTale.JSON player = game.ReadSave().ToJSON("player");
				Assert.Equal(0f, player.ToFloat("musicVolume"));
				Assert.Equal(0f, player.ToFloat("soundVolume"));

				shown = Run("click " + Pack, "wait 4", "key Escape", "click pause_menu/btn_options", "click pause_menu/options/music",
					"tree pause_menu/options/music");
				Assert.Contains("music [toggle_base] on", shown);
				Assert.Equal(1f, SoundController.Instance.GetMusicSource().volume);
			}
		}

		[Fact]
		public void TheFirstStartOfTheDayPays200OnceAndTheButtonAddsThem()
		{
			using (var game = new GameHost())
			{
				game.Play(null, "wait 1");
				string first = game.Play(null, "wait 3", "tree " + Reward, "click DailyBonus/PopupDialog/GetRewardButton", "wait 5",
					"tree Canvas/HUD/CoinsButton");
				Assert.Contains("RewardLabel \"+200\"", first);
				Assert.Contains("CoinsLabel \"1200\"", first);
				Assert.Equal(1200, game.ReadSave().ToJSON("inventory").ToInt("coins"));

				// A further start on the same day shows no reward and leaves the coins at 1200.
				string again = game.Play(null, "wait 3", "tree DailyBonus");
				Assert.DoesNotContain("RewardLabel", again);
				Assert.Equal(1200, game.ReadSave().ToJSON("inventory").ToInt("coins"));
			}
		}

		[Fact]
		public void TheNextDayGrowsTheStreakAGapRestartsItAndDaySevenPays800()
		{
			using (var game = new GameHost())
			{
				game.Play(null, "wait 1");
				// Last session one day ago with a streak of 3: the streak grows to 4 and 200 is
				// paid.
				Assert.Contains("RewardLabel \"+200\"", StartAfter(game, 1, 3));
				Assert.Equal("4", game.ReadSave().ToJSON("_dataStore").ToString("consecutive_days"));

				// Three days ago breaks the streak, so it restarts at 1; after the two payments of
				// 200 the coins reach 1400.
				Assert.Contains("RewardLabel \"+200\"", StartAfter(game, 3, 6));
				Assert.Equal("1", game.ReadSave().ToJSON("_dataStore").ToString("consecutive_days"));
				Assert.Equal(1400, game.ReadSave().ToJSON("inventory").ToInt("coins"));

				// One day after a six-day streak is day seven: 800 is paid, the coins go from 1400
				// to 2200, and the streak starts over at 1.
				Assert.Contains("RewardLabel \"+800\"", StartAfter(game, 1, 6));
				Assert.Equal("1", game.ReadSave().ToJSON("_dataStore").ToString("consecutive_days"));
				Assert.Equal(2200, game.ReadSave().ToJSON("inventory").ToInt("coins"));
			}
		}

		[Fact]
		public void TextsComeFromTheEnglishTableAndTheFirstSwitchBringsThePolishOne()
		{
			var english = new WyrmTale.JSON { serialized = File.ReadAllText(Path.Combine(GameHost.Root, "Assets/Resources/Lang/English.json")) };
			var polish = new WyrmTale.JSON { serialized = File.ReadAllText(Path.Combine(GameHost.Root, "Assets/Resources/Lang/Polish.json")) };
			using (var game = new GameHost())
			{
				string shown = game.Play(null, "wait 1", "type GameController/InputName OGCHTR", "wait 1", "key Escape",
					"tree Canvas/QuitMenu/Question", "key L", "tree Canvas/QuitMenu/Question", "click Canvas/QuitMenu/NoButton",
					"click " + Pack, "wait 4", "key Escape", "tree pause_menu/title", "key L", "tree pause_menu/title", "key L",
					"tree pause_menu/title");
				int en = shown.IndexOf("Question \"" + english.ToString("gui_quit_question") + "\"");
				int pl = shown.IndexOf("Question \"" + polish.ToString("gui_quit_question") + "\"");
				Assert.True(en >= 0 && pl > en, shown);
				// Each print of the pause title begins with "title [", and its second word is the
				// bracketed name, which records the language each print showed.
				string[] titles = shown.Split('\n').Where(line => line.StartsWith("title [")).Select(line => line.Split(' ')[1]).ToArray();
				// The switch made on the quit menu left Polish on, so the pause title first shows
				// the _pl name; the next L goes back to English and the one after returns to
				// Polish.
				Assert.Equal(new[] { "[title_pause_pl]", "[title_pause]", "[title_pause_pl]" }, titles);
			}
		}
	}
}
