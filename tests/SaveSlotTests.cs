/*
 * Drives the game through a scripted host to check save slots: a new game saves only once its
 * board has dropped in, loading restores a slot's values, and deleting asks for confirmation and
 * is ignored while the menu is still hiding. Tests read state both from the host's "show" text and
 * straight from the singleton managers, while Saved checks the slot's file on disk. Each test
 * starts its own host, and the host's wait command is what lets timed animations finish between
 * steps.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveSlotTests
{
	static string Board(string screen)
	{
		// Keeps only lines whose second character is a digit followed by two spaces, so "x4  ..."
		// stays while "slot 0: ..." goes, letting two screens be compared on those lines alone.
		return string.Join("\n", screen.Split('\n').Where(l => l.Length > 3 && char.IsDigit(l[1]) && l.Substring(2, 2) == "  "));
	}

	static bool Saved(int slot)
	{
		return File.Exists(Path.Combine(Application.persistentDataPath, GameManager.Instance.getLoadFile(slot)));
	}

	/// <summary>
	/// Each wait lets the settings panel and then the menu finish appearing before the next press.
	/// </summary>
	static void BackToMenu(Host host)
	{
		host.Run("press SettingsButton");
		host.Run("wait 1");
		host.Run("press MainMenuButton");
		host.Run("wait 1");
	}

	[Fact]
	public void NewGameDropsTheBoardRaisesTheHomeAndSavesOnceTheFillEnds()
	{
		Host host = Play.Start("slots-new");
		host.Run("press NewGame 1");
		host.Run("wait 1");
		Assert.StartsWith("game: day 1, day", host.Run("show"));
		Assert.True(PuzzleManager.Instance.getTileItem(0, 0).transform.localPosition.y > 1);
		Assert.True(PuzzleManager.Instance.puzzle_input_handler.isLocked());
		// Nothing is written yet while the tiles are still falling and input is locked; the save
		// lands once the fill has ended.
		Assert.False(Saved(1));

		host.Run("wait 5");
		Assert.False(PuzzleManager.Instance.puzzle_input_handler.isLocked());
		Assert.True(Saved(1));
		Assert.Contains("[press SettingsButton 0]", host.Run("show"));

		host.Run("wait 10");
		string screen = host.Run("show");
		Assert.Contains("Home       level 0", screen);
		Assert.Contains("storage 2x3: empty", screen);
		Assert.Contains("music: day_music_ (loop)", screen);
	}

	[Fact]
	public void LoadFromTheMenuBringsBackEveryValueOfTheSlotButBombsAndTheNight()
	{
		Host host = Play.NewGame("slots-load");
		host.Run("wait 10");
		GameManager gm = GameManager.Instance;
		WorldManager wm = WorldManager.Instance;
		gm.level_ = 3; gm.xp_ = 7; gm.day_number_ = 4; gm.prestige_ = 1; gm.health_ = 45;
		gm.setDifficulty(true);
		gm.count("killed", 9);
		Inventory inv = gm.inventory_;
		inv.bombs_ = 2; inv.health_potions_ = 1; inv.mana_potions_ = 1; inv.armor_packs_ = 2; inv.dragon_stone_ = 1; inv.mana_ = 2; inv.gems_ = 3;
		gm.spellItem.potionDiscovered = true;
		wm.getBuilding(Building.BuildingType.Blacksmith).addBlock(Resource.ResourceType.Stone, 10);
		Building sawmill = wm.getBuilding(Building.BuildingType.Sawmill);
		sawmill.upgrade();
		sawmill.addBlock(Resource.ResourceType.Wood, 12);
		wm.storage_.collectResource(Resource.ResourceType.Wood, 12);
		wm.storage_.collectResource(Resource.ResourceType.Stone, 10);
		gm.saveGame();
		// Snapshot of the board lines taken right after the save, compared again after the reload.
		string board = Board(host.Run("show"));

		BackToMenu(host);
		// The number counts visible NewGame buttons, not slots, as the menu text checked in the
		// delete test shows, so this starts a second game while the saved one stays on disk.
		host.Run("press NewGame 0");
		host.Run("wait 6");
		Assert.NotEqual(board, Board(host.Run("show")));
		// Moving that other game to night before leaving checks the night does not carry into the
		// loaded slot, which opens in day.
		wm.changePhase();
		host.Run("wait 3");
		BackToMenu(host);
		Assert.Contains("slot 0: saved game  \"DAY 4\"", host.Run("show"));

		host.Run("press LoadGame 0");
		host.Run("wait 1");
		string screen = host.Run("show");
		Assert.StartsWith("game: day 4, day, sun 0/20, casual", screen);
		Assert.Contains("health 45/50 (hearts max 0.63, now 0.56 0.00 0.00)  level 3  exp 7 (bar 0.02)", screen);
		// Bombs were set to 2 but come back as 0, while the other inventory counts set above
		// survive the reload.
		Assert.Contains("inventory: bombs 0, health potions 1, armor packs 2, dragon stones 1, mana 2/3, gems 3", screen);
		Assert.Contains("Sawmill    level 0 (top level 4)  next needs Wood 48/60  cost bars 12/60  art Sawmill_day_0", screen);
		Assert.Contains("Blacksmith not built (top level 4)  next needs Stone 20/30, Wood 30/30  cost bars 10/30 0/30", screen);
		Assert.Contains("Bricklayer not built (top level 4)  next needs Wood 30/30, Stone 30/30  art none", screen);
		Assert.Contains("storage 2x3: Stone 10/30, Wood 12/30", screen);
		Assert.Equal(board, Board(screen));
		Assert.Equal(0, gm.currentGameSlot);
		Assert.Equal("9", gm.getStat("killed"));
		Assert.Equal(1, inv.mana_potions_);
		Assert.True(gm.spellItem.potionDiscovered);
		Assert.False(gm.spellItem.bombDiscovered);
	}

	[Fact]
	public void DeleteAsksFirstAndCancelKeepsTheSave()
	{
		Host host = Play.NewGame("slots-delete");
		BackToMenu(host);
		host.Run("press NewGame 0");
		host.Run("wait 6");
		BackToMenu(host);

		// The 1 is a button index too; the confirmation text it opens names slot 1.
		host.Run("press DeleteGame 1");
		Assert.Contains("slot 1: saved game  \"DAY 1\"  no NG+  health bars: max 0.38, now 0.38 0.00 0.00  delete confirmation open", host.Run("show"));
		host.Run("press CancelDelete 0");
		Assert.DoesNotContain("delete confirmation open", host.Run("show"));
		Assert.True(Saved(1));

		host.Run("press DeleteGame 1");
		host.Run("press ConfirmDelete 0");
		// The short wait lets the menu redraw slot 1 as a new game before the screen is read.
		host.Run("wait 0.1");
		string menu = host.Run("show");
		Assert.False(Saved(1));
		Assert.True(Saved(0));
		Assert.Contains("slot 0: saved game", menu);
		Assert.Contains("slot 1: new game  [press NewGame 0]", menu);
		// The deleted game was the one played last: quitting does not save it again.
		host.Run("quit");
		Assert.False(Saved(1));
	}

	[Fact]
	public void DeleteRequestsAreIgnoredUntilTheMenuHideClipEnds()
	{
		Host host = Play.NewGame("slots-loading");
		BackToMenu(host);
		MainMenuPanel menu = MainMenuPanel.instance;

		host.Run("press NewGame 0");
		// Called right after NewGame, while the menu's hide clip still plays, so none of these
		// requests removes the file.
		menu.setSlotToBeDeleted(2);
		menu.deleteGameSlot(0);
		menu.deleteGameConfirmation();
		Assert.True(Saved(0));

		host.Run("wait 1");
		// A second later the clip has ended and the same two calls delete slot 0.
		menu.deleteGameSlot(0);
		menu.deleteGameConfirmation();
		Assert.False(Saved(0));
	}
}
