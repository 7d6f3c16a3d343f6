using System.IO;
using Xunit;

namespace Game.Tests
{
	/// <summary>J1, J2, J3, J5, J17: the start, the profile, the selector and the scene switches.</summary>
	public class StartTests
	{
		const string Packs = "Canvas/Pager/HorizontalLayoutPanel/GridLayoutNamed(Clone)#0/GridLayout/";

		[Fact]
		public void FirstStartWritesANewProfileThatTheNextStartRestores()
		{
			using (var game = new GameHost())
			{
				string first = game.Play(null, "wait 1", "scene", "tree Canvas/HUD");
				Assert.Contains("LevelPack", first);
				Assert.Contains("CoinsLabel \"1000\"", first);
				WyrmTale.JSON inventory = game.ReadSave().ToJSON("inventory");
				Assert.Equal(1000, inventory.ToInt("coins"));
				Assert.Equal(3, inventory.ToInt("Shuffle"));
				Assert.Equal(1, inventory.ToInt("Wildcard2"));
				Assert.Equal(0, inventory.ToInt("WildcardK"));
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
				game.Play(null, "wait 1");
				string uuid = game.ReadSave().ToJSON("player").ToString("uuid");
				game.Play(null, "wait 1", "type GameController/InputName Alice", "wait 0.2");
				Assert.True(File.Exists(game.SavePath + ".bak"));

				File.WriteAllText(game.SavePath, "not a save");
				game.Play(null, "wait 1");
				WyrmTale.JSON player = game.ReadSave().ToJSON("player");
				Assert.Equal(uuid, player.ToString("uuid"));
				Assert.Equal("player", player.ToString("name"));

				File.WriteAllText(game.SavePath, "not a save");
				File.Delete(game.SavePath + ".bak");
				game.Play(null, "wait 1");
				Assert.NotEqual(uuid, game.ReadSave().ToJSON("player").ToString("uuid"));
			}
		}

		[Fact]
		public void OldSaveVersionIsMigrated()
		{
			using (var game = new GameHost())
			{
				game.Play(null, "wait 1", "type GameController/InputName Alice", "wait 0.2");
				WyrmTale.JSON save = game.ReadSave();
				save["version"] = 6;
				save.ToJSON("inventory")["coins"] = 5;
				File.WriteAllText(game.SavePath, Garnodex.GameController.EncryptAndCompressData(save.serialized));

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
				string empty = game.Play(null, "wait 1", "type GameController/InputName  ", "wait 0.2", "tree GameController");
				Assert.Contains("InputName input", empty);
				Assert.Equal("player", game.ReadSave().ToJSON("player").ToString("name"));

				string named = game.Play(null, "wait 1", "type GameController/InputName Alice", "wait 0.2", "tree GameController");
				Assert.DoesNotContain("InputName", named);
				Assert.Equal("Alice", game.ReadSave().ToJSON("player").ToString("name"));

				string dev = game.Play(null, "wait 1", "type GameController/InputName OGCHTR", "wait 0.2", "tree");
				Assert.Contains("Dev mode on", dev);
				Assert.Contains("GUI \"Alice\"", dev);
				Assert.Contains("GUI \"New Profile\"", dev);
			}
		}

		[Fact]
		public void SelectorShowsThePacksAndOnlyAnUnlockedOneOpens()
		{
			using (var game = new GameHost())
			{
				string output = game.Play(null, "wait 1", "tree Canvas",
					"click " + Packs + "Holder(Clone)#1/LevelPackPrefab(Clone)", "wait 1", "scene");
				Assert.Contains("ChapterName \"First steps\"", output);
				Assert.Contains("LevelsCount \"2\"", output);
				Assert.Contains("Locked [pack_locked]", output);
				Assert.Contains("Counter \"0/2\"", output);
				Assert.Contains("StarsLabel \"0\"", output);
				Assert.EndsWith("LevelPack", output.Trim());
			}
		}

		[Fact]
		public void OpeningAPackPassesThroughTheLoadingScreenToTheGame()
		{
			using (var game = new GameHost())
			{
				string output = game.Play(null, "wait 1", "click " + Packs + "Holder(Clone)#0/LevelPackPrefab(Clone)",
					"wait 0.2", "scene", "wait 1", "scene");
				Assert.Matches(@"LoadingScreen\s+Game", output);
			}
		}
	}
}
