/*
 * Checks the main menu's slot list. With no saves, all three slots offer a new game. After games
 * are saved, each slot shows its day labels, prestige and health bars. Games are saved by setting
 * GameManager fields and calling saveGame, then returning to the menu through Settings.
 */
using Xunit;

public class MainMenuTests
{
	[Fact]
	public void MenuListsThreeNewGameSlotsThenTheSavedOnes()
	{
		Host host = Play.Start("menu");
		string menu = host.Run("show");
		Assert.Contains("slot 0: new game  [press NewGame 0]", menu);
		Assert.Contains("slot 2: new game  [press NewGame 2]", menu);

		host.Run("press NewGame 0");
		host.Run("wait 6");
		GameManager.Instance.level_ = 7;
		GameManager.Instance.health_ = 200;
		GameManager.Instance.saveGame();
		host.Run("press SettingsButton");
		host.Run("press MainMenuButton");
		// Slot 0 is saved by now, and the expected menu lines show this second game landing in
		// slot 1.
		host.Run("press NewGame 0");
		host.Run("wait 6");
		GameManager.Instance.prestige_ = 2;
		GameManager.Instance.level_ = 3;
		GameManager.Instance.health_ = 120;
		GameManager.Instance.saveGame();
		// Switching currentGameSlot saves the same game again into slot 2 with health 0, so slot 2
		// is a copy of slot 1 with empty bars.
		GameManager.Instance.currentGameSlot = 2;
		GameManager.Instance.health_ = 0;
		GameManager.Instance.saveGame();
		host.Run("press SettingsButton");
		host.Run("press MainMenuButton");
		host.Run("wait 1");

		// Health fills bars of 80 one after another; max is the level's most health over 80.
		menu = host.Run("show");
		// Slot 0 has 200 health: that fills two bars of 80 and half a third, giving 1.00 1.00
		// 0.50. Slot 1 has 120 health at level 3, giving 1.00 0.50 0.00, with max 50 / 80 = 0.63.
		Assert.Contains("slot 0: saved game  \"DAY 1\"  no NG+  health bars: max 1.00, now 1.00 1.00 0.50", menu);
		Assert.Contains("slot 1: saved game  \"DAY 1\" \"2\"  NG+ 2  health bars: max 0.63, now 1.00 0.50 0.00", menu);
		Assert.Contains("slot 2: saved game  \"DAY 1\" \"2\"  NG+ 2  health bars: max 0.63, now 0.00 0.00 0.00", menu);
	}
}
