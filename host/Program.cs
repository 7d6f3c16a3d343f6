using System;

namespace Host
{
	// dotnet run --project host [-- SCENE]: starts at scene Boot (or SCENE), then runs one typed command a line from
	// standard input and prints its answer, until the end of input or `quit`.
	public static class Program
	{
		public static int Main(string[] args)
		{
			Shell.Start(args.Length > 0 ? args[0] : "Boot");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string answer = Shell.Run(line);
				if (answer.Length > 0) Console.Write(answer.EndsWith("\n") ? answer : answer + "\n");
				if (Shell.Stopped) break;
			}
			return 0;
		}
	}
}
