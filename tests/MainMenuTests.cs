using UnityEngine;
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
		host.Run("press SettingsButton");
		host.Run("press MainMenuButton");
		host.Run("press NewGame 0");
		host.Run("wait 6");
		GameManager.Instance.prestige_ = 2;
		GameManager.Instance.health_ = 100;
		GameManager.Instance.saveGame();
		host.Run("press SettingsButton");
		host.Run("press MainMenuButton");
		host.Run("wait 1");

		menu = host.Run("show");
		Assert.Contains("slot 0: saved game  \"DAY 1\"", menu);
		Assert.Contains("slot 1: saved game  \"DAY 1\" \"2\"  NG+ 2  health bars: max 0.38, now 1.00 0.25 0.00", menu);
		Assert.Contains("slot 2: new game", menu);
	}
}
