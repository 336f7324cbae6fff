// The console start: dotnet run --project start -- [SAVE_DIR] [--seed N]
// Builds the scene, then reads one command a line from standard input until quit or the end of input.
using System;
using System.Globalization;

public static class Program
{
	public static int Main(string[] args)
	{
		string saveDir = null;
		int seed = 0;
		for (int i = 0; i < args.Length; i++)
		{
			string arg = args[i];
			if (arg == "--seed")
			{
				if (i + 1 >= args.Length || !int.TryParse(args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out seed))
					return Usage("--seed needs a whole number");
			}
			else if (arg.StartsWith("--", StringComparison.Ordinal) || saveDir != null)
				return Usage("unexpected argument '" + arg + "'");
			else
				saveDir = arg;
		}

		Host host = new Host(saveDir ?? "./saves", seed);
		string line;
		while (!host.Done && (line = Console.ReadLine()) != null)
		{
			string output;
			try
			{
				output = host.Run(line);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				output = "error: " + e.GetType().Name + ": " + e.Message;
			}
			if (output.Length > 0)
				Console.WriteLine(output);
		}
		return 0;
	}

	static int Usage(string problem)
	{
		Console.Error.WriteLine("start: " + problem);
		Console.Error.WriteLine("usage: dotnet run --project start -- [SAVE_DIR] [--seed N]");
		return 2;
	}
}
