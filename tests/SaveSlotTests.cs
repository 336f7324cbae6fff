using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveSlotTests
{
	static string Board(string screen)
	{
		return string.Join("\n", screen.Split('\n').Where(l => l.Length > 3 && char.IsDigit(l[1]) && l.Substring(2, 2) == "  "));
	}

	static bool Saved(int slot)
	{
		return File.Exists(Path.Combine(Application.persistentDataPath, GameManager.Instance.getLoadFile(slot)));
	}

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
	public void LoadFromTheMenuBringsBackTheSlotAfterAnotherGame()
	{
		Host host = Play.NewGame("slots-load");
		host.Run("wait 10");
		GameManager gm = GameManager.Instance;
		gm.day_number_ = 3;
		gm.level_ = 2;
		WorldManager.Instance.getBuilding(Building.BuildingType.Sawmill).upgrade();
		WorldManager.Instance.storage_.collectResource(Resource.ResourceType.Wood, 12);
		gm.saveGame();
		string board = Board(host.Run("show"));

		BackToMenu(host);
		host.Run("press NewGame 0");
		host.Run("wait 6");
		Assert.NotEqual(board, Board(host.Run("show")));
		BackToMenu(host);
		Assert.Contains("slot 0: saved game  \"DAY 3\"", host.Run("show"));

		host.Run("press LoadGame 0");
		host.Run("wait 1");
		string screen = host.Run("show");
		Assert.StartsWith("game: day 3, day", screen);
		Assert.Contains("level 2", screen);
		Assert.Contains("Sawmill    level 0", screen);
		Assert.Contains("storage 2x3: Wood 12/30", screen);
		Assert.Equal(board, Board(screen));
		Assert.Equal(0, gm.currentGameSlot);
	}

	[Fact]
	public void DeleteAsksFirstAndCancelKeepsTheSave()
	{
		Host host = Play.NewGame("slots-delete");
		BackToMenu(host);
		host.Run("press NewGame 0");
		host.Run("wait 6");
		BackToMenu(host);

		host.Run("press DeleteGame 1");
		Assert.Contains("slot 1: saved game  \"DAY 1\"  no NG+  health bars: max 0.38, now 0.38 0.00 0.00  delete confirmation open", host.Run("show"));
		host.Run("press CancelDelete 0");
		Assert.DoesNotContain("delete confirmation open", host.Run("show"));
		Assert.True(Saved(1));

		host.Run("press DeleteGame 1");
		host.Run("press ConfirmDelete 0");
		host.Run("wait 0.1");
		string menu = host.Run("show");
		Assert.False(Saved(1));
		Assert.True(Saved(0));
		Assert.Contains("slot 0: saved game", menu);
		Assert.Contains("slot 1: new game  [press NewGame 0]", menu);
	}

	[Fact]
	public void SaveWritesEveryValueLoadReadsBackButBombsAndTheNight()
	{
		Play.NewGame("slots-values").Run("wait 10");
		GameManager gm = GameManager.Instance;
		WorldManager wm = WorldManager.Instance;
		gm.level_ = 3; gm.xp_ = 7; gm.day_number_ = 4; gm.prestige_ = 1; gm.health_ = 45;
		gm.setDifficulty(true);
		gm.count("killed", 9);
		Inventory inv = gm.inventory_;
		inv.bombs_ = 2; inv.health_potions_ = 1; inv.mana_potions_ = 1; inv.armor_packs_ = 2; inv.dragon_stone_ = 1; inv.mana_ = 2; inv.gems_ = 3;
		gm.spellItem.potionDiscovered = true;
		Building sawmill = wm.getBuilding(Building.BuildingType.Sawmill);
		sawmill.upgrade();
		sawmill.addBlock(Resource.ResourceType.Wood, 12);
		wm.storage_.collectResource(Resource.ResourceType.Stone, 40);
		wm.changePhase();
		gm.saveGame();
		int[] board = ES2.LoadArray<int>(gm.getLoadFile(0) + "?tag=_board_");
		Assert.DoesNotContain("bomb", File.ReadAllText(Path.Combine(Application.persistentDataPath, gm.getLoadFile(0))).Replace("bombs_discovered_", ""));

		gm.initiateNewGameVariables();
		gm.setDifficulty(false);
		sawmill.reset();
		wm.storage_.clear();
		PuzzleManager.Instance.fillGrid();
		gm.loadGame(0);

		Assert.Equal(new[] { 3, 7, 4, 1, 45 }, new[] { gm.level_, gm.xp_, gm.day_number_, gm.prestige_, gm.health_ });
		Assert.True(gm.casualMode_);
		Assert.Equal("9", gm.getStat("killed"));
		Assert.Equal(new[] { 0, 1, 1, 2, 1, 2, 3 }, new[] { inv.bombs_, inv.health_potions_, inv.mana_potions_, inv.armor_packs_, inv.dragon_stone_, inv.mana_, inv.gems_ });
		Assert.True(gm.spellItem.potionDiscovered);
		Assert.False(gm.spellItem.bombDiscovered);
		Assert.Equal(0, sawmill.current_level_);
		Assert.Equal(48, sawmill.getNextLevel().getCost(Resource.ResourceType.Wood));
		Assert.Equal(new[] { 10, 30 }, wm.storage_.block_storage_.Select(b => b.current_quantity_).OrderBy(q => q));
		Assert.True(wm.isDay());
		for (int i = 0; i < board.Length; i++)
			Assert.Equal((Resource.ResourceType)board[i], PuzzleManager.Instance.getTileItem(i % 8, i / 8).getResource());
	}

	[Fact]
	public void DeleteRequestsAreIgnoredUntilTheMenuHideClipEnds()
	{
		Host host = Play.NewGame("slots-loading");
		BackToMenu(host);
		MainMenuPanel menu = MainMenuPanel.instance;

		host.Run("press NewGame 0");
		menu.setSlotToBeDeleted(2);
		menu.deleteGameSlot(0);
		menu.deleteGameConfirmation();
		Assert.True(Saved(0));

		host.Run("wait 1");
		menu.deleteGameSlot(0);
		menu.deleteGameConfirmation();
		Assert.False(Saved(0));
	}
}
