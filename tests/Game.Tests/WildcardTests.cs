using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>The wildcard box, its prices, buying, picking and playing a wildcard.</summary>
	public class WildcardTests
	{
		const string Pack = "click Canvas/Pager/HorizontalLayoutPanel/GridLayoutNamed(Clone)#0/GridLayout/Holder(Clone)#0/LevelPackPrefab(Clone)";
		const string Box = "HUD/canvas/wildcard_box/";
		const string OpenBox = "click HUD/wildcards/wildcards_area";
		const string BuyK = "click " + Box + "ui_slots/slot_WildcardK_ui/slot_ui/buy_button";
		// the stock's sixth card, the King of Clubs, is dealt onto the second holder
		static readonly string[] DealToKing = Enumerable.Repeat(new[] { "tap -0.98 -4.49", "wait 0.5" }, 6).SelectMany(c => c).ToArray();
		const string TapKing = "tap 3.748 -4.49";

		[Fact]
		public void ABoughtWildcardTakesAnOpenCardOfItsRankAndUndoGivesItBack()
		{
			using (var game = new GameHost())
			{
				NewProfile(game, 1000, 1);
				string bought = PlayFirstTable(game, OpenBox, "wait 2", "click " + Box + "matrix_WildcardK/add_button", "wait 2",
					"tree " + Box + "ui_slots", BuyK, "wait 2", "tree HUD/wildcards/WildcardK");
				Assert.Contains("cost_label \"500\"", bought);
				Assert.DoesNotContain("hidden", bought);
				Assert.Equal(500, game.ReadSave().ToJSON("inventory").ToInt("coins"));
				Assert.Equal(1, game.ReadSave().ToJSON("inventory").ToInt("WildcardK"));

				string[] s = PlayFirstTable(game, DealToKing.Concat(new[] { OpenBox, "wait 2", "click " + Box + "cards_row_1/card_WildcardK", "wait 2",
					"tap 3.3 -0.6", "wait 2", "tree", TapKing, "wait 2", "tree", "click HUD/undo", "wait 1", "tree" }).ToArray()).Split("floating_wildcard [");
				// a Seven stays, the wildcard stays picked; the King goes; undo brings the King and the wildcard back
				Assert.Contains("[Seven_of_Spades] (3.3 -0.6)", s[1]);
				Assert.StartsWith("wildcard_K] (8.69 -4.26)", s[1]);
				Assert.Contains("[King_of_Clubs] (10 10)", s[2]);
				Assert.Contains("[King_of_Clubs] (3.75 -4.49)", s[3]);
				Assert.Equal(1, game.ReadSave().ToJSON("inventory").ToInt("WildcardK"));
			}
		}

		[Fact]
		public void RepeatBuysCostFourTimesBuyAllIsTieredAndTooFewCoinsOpenTheShop()
		{
			using (var game = new GameHost())
			{
				NewProfile(game, 2400, 0);
				string output = PlayFirstTable(game, DealToKing.Concat(new[] { OpenBox, "wait 2", "tree " + Box + "interface/buy_missing_label",
					"click " + Box + "matrix_Joker/add_button", "wait 2", "tree " + Box + "ui_slots/slot_Joker_ui/slot_ui/price_tag",
					"click " + Box + "matrix_WildcardK/add_button", "wait 2", BuyK, "wait 2",
					"click " + Box + "cards_row_1/card_WildcardK", "wait 2", TapKing, "wait 2",
					OpenBox, "wait 2", "click " + Box + "matrix_WildcardK/add_button", "wait 2",
					"tree " + Box + "ui_slots/slot_WildcardK_ui/slot_ui/price_tag", BuyK, "wait 1", "tree Shop(Clone)/Title" }).ToArray());
				// two missing (K, A; the joker doesn't count) cost 450 each, the joker 1500, K again 4 x 500 > 1900 coins
				Assert.Matches("price \"900\"(.|\n)*cost_label \"1500\"(.|\n)*cost_label \"2000\"(.|\n)*Title \"Shop\"", output);
				WyrmTale.JSON inventory = game.ReadSave().ToJSON("inventory");
				Assert.Equal(1900, inventory.ToInt("coins"));
				Assert.Equal(0, inventory.ToInt("WildcardK"));

				PlayFirstTable(game, OpenBox, "wait 2", "click " + Box + "interface/buy_missing_button", "wait 2");
				inventory = game.ReadSave().ToJSON("inventory");
				Assert.Equal(1000, inventory.ToInt("coins"));
				Assert.Equal(1, inventory.ToInt("WildcardK"));
				Assert.Equal(1, inventory.ToInt("WildcardA"));
				Assert.Equal(0, inventory.ToInt("Joker"));
			}
		}

		/// <summary>A new profile with these coins and aces.</summary>
		static void NewProfile(GameHost game, int coins, int aces)
		{
			game.Play(null, "wait 1");
			EditSave(game, save =>
			{
				save.ToJSON("inventory")["coins"] = coins;
				save.ToJSON("inventory")["WildcardA"] = aces;
			});
		}

		/// <summary>Plays the commands on the first table of the first pack, marked as played once so that no tutorial runs.</summary>
		static string PlayFirstTable(GameHost game, params string[] commands)
		{
			EditSave(game, save =>
			{
				var pack = new WyrmTale.JSON();
				pack["best_score"] = 1;
				save.ToJSON("lvlPacks")["first-steps"] = pack;
			});
			var all = new List<string> { "wait 1", Pack, "wait 4" };
			all.AddRange(commands);
			return game.Play(null, all.ToArray());
		}

		static void EditSave(GameHost game, Action<WyrmTale.JSON> edit)
		{
			WyrmTale.JSON save = game.ReadSave();
			edit(save);
			File.WriteAllText(game.SavePath, Garnodex.GameController.EncryptAndCompressData(save.serialized));
		}
	}
}
