/*
 * Checks that level statistics and store transactions reach the stats server as form posts, and
 * that the shop adds nothing without payment. The host's http_proxy variable points the game at a
 * local port. Either nothing listens there, so sends fail, or Serve records each request as its
 * request line plus the decoded form body. Play takes Func<bool> items alongside string commands,
 * used here as conditions on session.dat or on the post count. Posts that cannot be sent are
 * expected encrypted in session.dat and sent at the next start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Game.Tests
{
	/// <summary>Stats posts to the stats server, kept in session.dat while it can't be reached; the shop.</summary>
	public class StatsAndShopTests
	{
		/// <summary>
		/// Opens the first pack; replacing Holder(Clone)#0 with #1 targets the second.
		/// </summary>
		const string Pack = "click Canvas/Pager/HorizontalLayoutPanel/GridLayoutNamed(Clone)#0/GridLayout/Holder(Clone)#0/LevelPackPrefab(Clone)";
		/// <summary>
		/// Path prefix of the wildcard box inside the table HUD.
		/// </summary>
		const string Box = "HUD/canvas/wildcard_box/";

		[Fact]
		public void StatsAreKeptInSessionDatWhileTheServerIsDownAndSentAtTheNextStart()
		{
			using (var game = new GameHost())
			{
				string session = Path.Combine(game.DataPath, "session.dat");
				// the first table, its tutorial passed: a King wildcard bought, the Tens taken, the table restarted; its post kept once the send fails
				game.Profile(("lvlPacks/first-steps", "best_score", 1));
				// Binding port 0 takes a free port, and stopping at once leaves a port where
				// nothing listens, so every request sent through the proxy fails to connect.
				var closed = new TcpListener(IPAddress.Loopback, 0);
				closed.Start();
				closed.Stop();
				game.Environment["http_proxy"] = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port;
				// The last item decodes session.dat and looks for the table's uuid, returning
				// false while the file is missing or cannot yet be read.
				string played = game.Play(null, "wait 1", Pack, "wait 4",
					"click HUD/wildcards/wildcards_area", "wait 2", "click " + Box + "matrix_WildcardK/add_button", "wait 2",
					"click " + Box + "ui_slots/slot_WildcardK_ui/slot_ui/buy_button", "wait 2", "click " + Box + "close_button", "wait 1",
					"tap -0.75 -1.3", "tap 0.75 -1.3", "wait 1", "tree HUD/canvas", "click HUD/pause", "wait 1",
					"click HUD/canvas/pause_menu/btn_restart", "wait 1", "click HUD/canvas/restart_window/btn_yes", "wait 3",
					new Func<bool>(() => { try { return Garnodex.GameController.DecryptAndDecompressData(File.ReadAllText(session)).Contains("first-steps-1"); }
						catch (Exception) { return false; } }));
				// 500 coins remain after paying 500 for the King wildcard, and taking the pair
				// scored 50.
				Assert.Contains("coins_label \"500\"", played);
				Assert.Contains("score_label \"50\"", played);
				string kept = Garnodex.GameController.DecryptAndDecompressData(File.ReadAllText(session));
				Assert.Contains("\"level_uuid\":\"first-steps-1\"", kept);

				// the next start with the server up sends what was kept; then the daily bonus posts a store transaction;
				// then a table restarted right after its post is sent, and the selector's post for the restarted table: each once
				var posts = new List<string>();
				// Serve records each request into posts from background tasks.
				TcpListener server = Serve(posts);
				try
				{
					game.Environment["http_proxy"] = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port;
					// Conditions in order: session.dat is gone once the kept post is sent, two
					// posts follow the daily bonus, a third follows the restart, and quitting adds
					// one without score_earned.
					game.Play(null, "wait 1", new Func<bool>(() => !File.Exists(session)),
						"wait 3", "click DailyBonus/PopupDialog/GetRewardButton", new Func<bool>(() => posts.Count == 2),
						Pack, "wait 4", "tap -0.75 -1.3", "tap 0.75 -1.3", "wait 1", "click HUD/pause", "wait 1",
						"click HUD/canvas/pause_menu/btn_restart", "wait 1", "click HUD/canvas/restart_window/btn_yes", "wait 3",
						new Func<bool>(() => posts.Count == 3), "click HUD/pause", "wait 1", "click HUD/canvas/pause_menu/btn_quit", "wait 1",
						"click HUD/canvas/quit_window/btn_yes", "wait 3",
						new Func<bool>(() => posts.Count > 3 && !posts[posts.Count - 1].Contains("[score_earned]")));
				}
				finally
				{
					// Stopping the listener makes the pending accept throw, which ends Serve's
					// loop.
					server.Stop();
				}
				// The first post is the one kept in session.dat: 1000 coins at start, 500 of them
				// spent on the wildcard.
				Assert.StartsWith("POST http://stats-server.example/api/v1/level_stats ", posts[0]);
				foreach (string field in new[] { "pack_uuid=first-steps&", "level_uuid=first-steps-1&", "position_in_pack=1&",
					"[coins_at_start]=1000&", "[score_earned]=50&", "[cards_on_table]=11&", "[coins_spent]=500&", "[coins_spent_on_wildcard]=500" })
					Assert.Contains(field, posts[0]);
				Assert.StartsWith("POST http://stats-server.example/api/v1/store_transactions ", posts[1]);
				Assert.Contains("product_code=daily_bonus_1&", posts[1]);
				// Four posts in all, so neither the restarted table's post nor the selector's post
				// was sent twice.
				Assert.Equal(4, posts.Count);
				Assert.Contains("[score_earned]=50&", posts[2]);
			}
		}

		[Fact]
		public void APowerupFoundOnATableIsReportedForThatTableOnly()
		{
			using (var game = new GameHost())
			{
				// the second pack open; its first table's bonus card taken after the key, then the table restarted twice
				game.Profile(("lvlPacks/keys-and-locks", "isLocked", false));
				string[] restart = { "click HUD/pause", "wait 1", "click HUD/canvas/pause_menu/btn_restart", "wait 1", "click HUD/canvas/restart_window/btn_yes", "wait 3" };
				var posts = new List<string>();
				TcpListener server = Serve(posts);
				try
				{
					game.Environment["http_proxy"] = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port;
					var commands = new List<object> { "wait 1", Pack.Replace("Holder(Clone)#0", "Holder(Clone)#1"), "wait 4", "tap -3 -0.35", "wait 1", "tap -1.5 -0.35", "wait 1" };
					commands.AddRange(restart);
					// Waiting for each post before the next restart keeps one post per play of the
					// table, in order.
					commands.Add(new Func<bool>(() => posts.Count == 1));
					commands.AddRange(restart);
					commands.Add(new Func<bool>(() => posts.Count == 2));
					game.Play(null, commands.ToArray());
				}
				finally
				{
					server.Stop();
				}
				Assert.Contains("[found_powerups]=Shuffle&", posts[0]);
				// The powerup is reported for the play where it was found, not for the play after
				// the restart.
				Assert.DoesNotContain("found_powerups", posts[1]);
			}
		}

		[Fact]
		public void BankAndCoinButtonsOpenTheShopAndAnUnpaidPurchaseAddsNothing()
		{
			using (var game = new GameHost())
			{
				string output = game.Play(null, "wait 1", "click Canvas/HUD/BankButton", "wait 0.5", "tree Shop(Clone)",
					"click Shop(Clone)/shuffle_5", "click Shop(Clone)/CloseButton", "click Canvas/HUD/CoinsButton", "wait 0.5",
					"tree Shop(Clone)", "click Shop(Clone)/coins_1000", "wait 1", "tree Shop(Clone)/Message", "tree Canvas/HUD/CoinsButton");
				// Splitting on the shop root's dump line leaves a leading part, then one part per
				// tree Shop(Clone); the bank button's shop lists shuffle_5, the coins button's
				// lists coins_1000.
				string[] shop = output.Split("Shop(Clone) (0 0)");
				Assert.Equal(3, shop.Length);
				Assert.Contains("shuffle_5", shop[1]);
				Assert.DoesNotContain("coins_1000", shop[1]);
				Assert.Contains("coins_1000", shop[2]);
				Assert.DoesNotContain("shuffle_5", shop[2]);
				Assert.Contains("Message \"The store did not take the payment. Nothing was bought.\"", shop[2]);
				Assert.Contains("CoinsLabel \"1000\"", shop[2]);
				// Nothing was paid, so the save keeps the start's 1000 coins and 3 Shuffle.
				WyrmTale.JSON inventory = game.ReadSave().ToJSON("inventory");
				Assert.Equal(1000, inventory.ToInt("coins"));
				Assert.Equal(3, inventory.ToInt("Shuffle"));
			}
		}

		/// <summary>A stats server for the test: each request as "request-line decoded-form", recorded, then answered 200.</summary>
		static TcpListener Serve(List<string> requests)
		{
			// Port 0 lets the system choose a free port, which callers read back from
			// LocalEndpoint.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// Accepting runs on a pool task, one task per connection; Stop ends the loop through
			// the SocketException or ObjectDisposedException caught below.
			Task.Run(() =>
			{
				try
				{
					while (true)
					{
						TcpClient client = listener.AcceptTcpClient();
						Task.Run(() => Answer(client, requests));
					}
				}
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
			});
			return listener;
		}

		static void Answer(TcpClient client, List<string> requests)
		{
			using (client)
			using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
			{
				try
				{
					string request, line;
					// Requests are read until the client closes the connection, so one connection
					// may carry several posts.
					while ((request = reader.ReadLine()) != null)
					{
						int length = 0;
						// Headers run up to the first empty line; only Content-Length is used,
						// parsed after its 15-character name, and the length stays 0 when the
						// header is absent.
						while (!string.IsNullOrEmpty(line = reader.ReadLine()))
							if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
								length = int.Parse(line.Substring(15).Trim());
						var body = new char[length];
						// Read may return fewer characters than asked, so the loop keeps filling
						// the body and drops the request if the stream ends first.
						for (int read = 0, n; read < length; read += n)
							if ((n = reader.Read(body, read, length - read)) == 0)
								return;
						lock (requests)
							requests.Add(request.Substring(0, request.LastIndexOf(' ') + 1) + WebUtility.UrlDecode(new string(body)) + "&");
						// An empty 200 response lets the client treat the send as done.
						byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n");
						client.GetStream().Write(answer, 0, answer.Length);
					}
				}
				catch (IOException) { }
			}
		}
	}
}
