using System.IO;

/// <summary>Starts the host as the console start does, in a fresh temporary save folder with a fixed seed.</summary>
static class Play
{
	public static string Folder(string name)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId, name);
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
		return dir;
	}

	public static Host Start(string name, int seed = 1)
	{
		return new Host(Folder(name), seed);
	}

	/// <summary>A new game in slot 0, once the board has fallen in and input is free.</summary>
	public static Host NewGame(string name, int seed = 1)
	{
		Host host = Start(name, seed);
		host.Run("press NewGame 0");
		host.Run("wait 6");
		return host;
	}
}
