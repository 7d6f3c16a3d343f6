using System.IO;
using Xunit;

namespace Game.Tests
{
	/// <summary>J1, J2, J3, J5, J17: the start, the profile, the selector and the scene switches.</summary>
	public class StartTests
	{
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
	}
}
