using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Runs the host as a player would: a fresh process over one data folder, commands on standard input.
	/// </summary>
	public sealed class GameHost : IDisposable
	{
		public static readonly string Root = FindRoot();
		public readonly string DataPath = Path.Combine(Path.GetTempPath(), "pairs-test-" + Guid.NewGuid().ToString("N"));
		/// <summary>Where the host runs (the editor writes its levels under it).</summary>
		public string WorkingDirectory = Root;
		/// <summary>More settings for the host's environment.</summary>
		public readonly Dictionary<string, string> Environment = new Dictionary<string, string>();

		public string SavePath => Path.Combine(DataPath, "User/Player/save.txt");

		readonly string oldData = System.Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		readonly string oldAssets = System.Environment.GetEnvironmentVariable("GAME_ASSETS_PATH");

		public GameHost() { Directory.CreateDirectory(DataPath); }

		/// <summary>Starts the game in this process through the host's Shell, over this data folder; Dispose sets the settings back.</summary>
		public void StartInProcess()
		{
			System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
			System.Environment.SetEnvironmentVariable("GAME_ASSETS_PATH", Path.Combine(Root, "Assets"));
			Host.Shell.Start();
		}

		/// <summary>The save as the game reads it back.</summary>
		public WyrmTale.JSON ReadSave()
		{
			var save = new WyrmTale.JSON();
			save.serialized = Garnodex.GameController.DecryptAndDecompressData(File.ReadAllText(SavePath));
			return save;
		}

		/// <summary>Makes a new profile, then sets saved values ("node/node", key, value) as earlier play would have left them.</summary>
		public void Profile(params (string path, string key, object value)[] values)
		{
			Play(null, "wait 1");
			WyrmTale.JSON save = ReadSave();
			foreach (var (path, key, value) in values)
			{
				WyrmTale.JSON node = save;
				foreach (string name in path.Split('/'))
				{
					if (!(node[name] is WyrmTale.JSON)) node[name] = new WyrmTale.JSON();
					node = (WyrmTale.JSON)node[name];
				}
				node[key] = value;
			}
			File.WriteAllText(SavePath, Garnodex.GameController.EncryptAndCompressData(save.serialized));
		}

		/// <summary>
		/// Starts the host at the scene (Boot when null), types the commands, returns all it printed. A Func&lt;bool&gt;
		/// among the commands is a condition met in real time (posts travel while no game time runs): "wait 0.1" is
		/// typed every 0.1 s until it holds, which it must within 20 s.
		/// </summary>
		public string Play(string scene, params object[] commands)
		{
			var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + (scene == null ? "" : " " + scene))
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = WorkingDirectory,
			};
			psi.Environment["GAME_DATA_PATH"] = DataPath;
			psi.Environment["GAME_ASSETS_PATH"] = Path.Combine(Root, "Assets");
			foreach (var setting in Environment)
				psi.Environment[setting.Key] = setting.Value;
			using (Process p = Process.Start(psi))
			{
				var err = p.StandardError.ReadToEndAsync();
				var output = p.StandardOutput.ReadToEndAsync();
				bool missed = false;
				foreach (object c in commands)
				{
					if (c is Func<bool> condition)
					{
						for (DateTime end = DateTime.Now.AddSeconds(20); !condition() && DateTime.Now < end; Thread.Sleep(100))
							p.StandardInput.WriteLine("wait 0.1");
						missed |= !condition();
					}
					else
						p.StandardInput.WriteLine(c);
				}
				p.StandardInput.Close();
				if (!p.WaitForExit(120000))
					p.Kill(true);
				if (missed)
					throw new Xunit.Sdk.XunitException("a condition was not reached: " + output.Result + err.Result);
				return output.Result + err.Result;
			}
		}

		static string FindRoot([CallerFilePath] string source = "")
		{
			string dir = Path.GetDirectoryName(source);
			while (!File.Exists(Path.Combine(dir, "Game.slnx")))
				dir = Path.GetDirectoryName(dir);
			return dir;
		}

		public void Dispose()
		{
			System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", oldData);
			System.Environment.SetEnvironmentVariable("GAME_ASSETS_PATH", oldAssets);
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
