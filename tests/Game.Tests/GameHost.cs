using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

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

		public string SavePath => Path.Combine(DataPath, "User/Player/save.txt");

		public GameHost() { Directory.CreateDirectory(DataPath); }

		/// <summary>The save as the game reads it back.</summary>
		public WyrmTale.JSON ReadSave()
		{
			var save = new WyrmTale.JSON();
			save.serialized = Garnodex.GameController.DecryptAndDecompressData(File.ReadAllText(SavePath));
			return save;
		}

		/// <summary>Starts the host at the scene (Boot when null), types the commands, returns all it printed.</summary>
		public string Play(string scene, params string[] commands)
		{
			var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + (scene == null ? "" : " " + scene))
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Root,
			};
			psi.Environment["GAME_DATA_PATH"] = DataPath;
			psi.Environment["GAME_ASSETS_PATH"] = Path.Combine(Root, "Assets");
			using (Process p = Process.Start(psi))
			{
				var err = p.StandardError.ReadToEndAsync();
				var output = p.StandardOutput.ReadToEndAsync();
				foreach (string c in commands)
					p.StandardInput.WriteLine(c);
				p.StandardInput.Close();
				if (!p.WaitForExit(120000))
					p.Kill(true);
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
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
