// The host's part of the engine: it loads the scene, runs frames at 1/30 s and turns the typed commands
// (tap, drag, press, slide, wait, show, quit) into touches, clicks, slider moves and frames, refusing in
// one line what cannot be done. Run returns what a command prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
	public const int FramesPerSecond = 30;
	public const float FrameTime = 1f / FramesPerSecond;
	/// <summary>Frames of Moved that a drag spends travelling from one tile to the other.</summary>
	public const int DragFrames = 4;

	bool quit_;

	/// <summary>True after `quit`, or once the game itself has called Application.Quit.</summary>
	public bool Done { get { return quit_ || Application.quitting; } }

	public Host(string saveDir, int seed)
	{
		Application.persistentDataPath = saveDir;
		Directory.CreateDirectory(saveDir);
		UnityEngine.Random.InitState(seed);
		Engine.Reset();
		EventDispatcher.ResetEvents();
		Scene.Build();
		Frames(FramesPerSecond);
	}

	/// <summary>Runs n frames with no touch (stops early once the game has quit).</summary>
	public void Frames(int n)
	{
		for (int i = 0; i < n && !Done; i++)
			Frame();
	}

	void Frame(params Touch[] touches)
	{
		Input.SetTouches(touches);
		Engine.Step(FrameTime);
		Input.SetTouches();
	}

	static Touch MakeTouch(Vector2 position, TouchPhase phase)
	{
		return new Touch { position = position, phase = phase };
	}

	/// <summary>A touch that begins at a screen point and ends there on the next frame.</summary>
	void TouchAt(Vector2 point)
	{
		Frame(MakeTouch(point, TouchPhase.Began));
		if (!Done)
			Frame(MakeTouch(point, TouchPhase.Ended));
		Frames(1);
	}

	/// <summary>The screen, as `show` prints it.</summary>
	public string Show()
	{
		return ScreenText.Render();
	}

	/// <summary>Does one command line and returns what it prints (empty when it prints nothing).</summary>
	public string Run(string line)
	{
		if (line == null)
			return "";
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		if (Done)
			return "error: the game has quit";
		string command = words[0].ToLowerInvariant();
		switch (command)
		{
			case "tap":
				return Tap(words);
			case "drag":
				return Drag(words);
			case "press":
				return Press(words);
			case "slide":
				return Slide(words);
			case "wait":
				return Wait(words);
			case "show":
				if (words.Length != 1)
					return "error: show takes no arguments";
				return Show();
			case "quit":
				if (words.Length != 1)
					return "error: quit takes no arguments";
				quit_ = true;
				Application.Quit();
				return "";
			default:
				return "error: unknown command '" + words[0] + "' (tap, drag, press, slide, wait, show, quit)";
		}
	}

	// ---- tap and drag

	string Tap(string[] words)
	{
		if (words.Length == 2)
			return TapBuilding(words[1]);
		if (words.Length != 3)
			return "error: usage: tap COL ROW, or tap BUILDING";
		Vector2 point;
		string why = TilePoint("tap", words[1], words[2], out point);
		if (why != null)
			return why;
		TouchAt(point);
		return "";
	}

	string Drag(string[] words)
	{
		if (words.Length != 5)
			return "error: usage: drag COL ROW COL2 ROW2";
		Vector2 from, to;
		string why = TilePoint("drag", words[1], words[2], out from);
		if (why != null)
			return why;
		why = TilePoint("drag", words[3], words[4], out to);
		if (why != null)
			return why;
		if (from == to)
			return "error: cannot drag: both ends are the same tile";
		Frame(MakeTouch(from, TouchPhase.Began));
		for (int i = 1; i <= DragFrames && !Done; i++)
			Frame(MakeTouch(Vector2.Lerp(from, to, (float)i / DragFrames), TouchPhase.Moved));
		if (!Done)
			Frame(MakeTouch(to, TouchPhase.Ended));
		Frames(1);
		return "";
	}

	/// <summary>The screen point of a tile given as displayed (column 0 at the left, row 0 at the top), or why there is none.</summary>
	string TilePoint(string verb, string colText, string rowText, out Vector2 point)
	{
		point = Vector2.zero;
		int col, row;
		if (!int.TryParse(colText, NumberStyles.Integer, CultureInfo.InvariantCulture, out col) || !int.TryParse(rowText, NumberStyles.Integer, CultureInfo.InvariantCulture, out row))
			return "error: cannot " + verb + ": '" + colText + " " + rowText + "' is not a column and a row";
		if (!ScreenText.BoardShown())
			return "error: cannot " + verb + ": no board is shown";
		PuzzleManager pm = PuzzleManager.Instance;
		if (col < 0 || row < 0 || col >= pm.grid_columns_ || row >= pm.grid_rows_)
			return "error: cannot " + verb + ": tile " + col + " " + row + " is outside the board (columns 0.." + (pm.grid_columns_ - 1) + ", rows 0.." + (pm.grid_rows_ - 1) + ")";
		Item item = pm.getTileItem(col, row);
		if (!item.gameObject.activeInHierarchy)
			return "error: cannot " + verb + ": tile " + col + " " + row + " is not shown";
		point = Camera.main.WorldToScreenPoint(item.GetComponent<BoxCollider2D>().bounds.center);
		return null;
	}

	string TapBuilding(string name)
	{
		int number;
		if (int.TryParse(name, out number))
			return "error: usage: tap COL ROW, or tap BUILDING";
		Building building = FindBuilding(name);
		if (!building)
			return "error: cannot tap: no building named '" + name + "' (" + string.Join(", ", BuildingNames()) + ")";
		// Buildings are picked by the puzzle's input handler, which runs only while the board is shown.
		if (!ScreenText.BoardShown())
			return "error: cannot tap: no board is shown";
		if (!building.gameObject.activeInHierarchy)
			return "error: cannot tap: the " + building.type_ + " is not shown";
		TouchAt(Camera.main.WorldToScreenPoint(building.GetComponent<BoxCollider2D>().bounds.center));
		return "";
	}

	static Building FindBuilding(string name)
	{
		foreach (Building b in WorldManager.Instance.building_collection_)
			if (string.Equals(b.type_.ToString(), name, StringComparison.OrdinalIgnoreCase))
				return b;
		return null;
	}

	static List<string> BuildingNames()
	{
		List<string> names = new List<string>();
		foreach (Building b in WorldManager.Instance.building_collection_)
			names.Add(b.type_.ToString());
		return names;
	}

	// ---- press and slide

	string Press(string[] words)
	{
		if (words.Length != 2 && words.Length != 3)
			return "error: usage: press NAME [N]";
		int n = 0;
		if (words.Length == 3 && (!int.TryParse(words[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out n) || n < 0))
			return "error: cannot press: '" + words[2] + "' is not a button number";
		string name = words[1];
		List<Button> buttons = ScreenText.ClickableButtons(name);
		if (n >= buttons.Count)
		{
			if (buttons.Count == 0)
				return "error: cannot press: no button named '" + name + "' is shown";
			return "error: cannot press: there " + (buttons.Count == 1 ? "is only 1 button" : "are only " + buttons.Count + " buttons") + " named '" + name + "' shown (0.." + (buttons.Count - 1) + ")";
		}
		buttons[n].onClick.Invoke();
		Frames(1);
		return "";
	}

	string Slide(string[] words)
	{
		if (words.Length != 3)
			return "error: usage: slide NAME VALUE";
		float value;
		if (!float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value) || float.IsNaN(value) || float.IsInfinity(value))
			return "error: cannot slide: '" + words[2] + "' is not a number";
		Slider slider = null;
		foreach (Slider s in ScreenText.InHierarchyOrder<Slider>())
			if (s.gameObject.name == words[1] && ScreenText.Reachable(s))
			{
				slider = s;
				break;
			}
		if (!slider)
			return "error: cannot slide: no slider named '" + words[1] + "' is shown";
		if (value < slider.minValue || value > slider.maxValue)
			return "error: cannot slide: " + words[2] + " is outside " + ScreenText.Num(slider.minValue) + ".." + ScreenText.Num(slider.maxValue);
		slider.value = value;
		Frames(1);
		return "";
	}

	// ---- wait

	string Wait(string[] words)
	{
		if (words.Length != 2)
			return "error: usage: wait SECONDS";
		double seconds;
		if (!double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || double.IsNaN(seconds) || double.IsInfinity(seconds) || seconds < 0)
			return "error: cannot wait: '" + words[1] + "' is not a number of seconds";
		Frames((int)Math.Round(seconds * FramesPerSecond, MidpointRounding.AwayFromZero));
		return "";
	}
}
