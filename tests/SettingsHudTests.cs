/*
 * Checks the settings and pause panels, the HUD bars and the audio channels against a running game
 * through the scripted host. Locked reads the puzzle input lock that settings and pause both take,
 * and Clouds pulls the menu cloud positions out of the host's "show" text. Timing checks lean on
 * the host's wait command, counting waits of 0.03 s where the pace of an ease matters. Several
 * tests fire EventDispatcher events directly to make the HUD redraw.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SettingsHudTests
{
	static bool Locked { get { return PuzzleManager.Instance.puzzle_input_handler.isLocked(); } }

	static string Clouds(Host host)
	{
		foreach (string line in host.Run("show").Split('\n'))
			if (line.StartsWith("clouds at x: "))
				return line;
		// Null when no line matches, so two reads of a screen without clouds would compare equal.
		return null;
	}

	[Fact]
	public void SettingsPauseTheGameSetVolumesClampedAndKeptAcrossRunsAndGoBackToTheMenu()
	{
		Host host = Play.NewGame("sh-settings");
		host.Run("press SettingsButton");
		Assert.Contains("settings open: MusicSlider 1.00", host.Run("show"));
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Locked);
		host.Run("slide MusicSlider 0.25");
		host.Run("slide FxSlider 0.5");
		host.Run("press SettingsButton");
		Assert.DoesNotContain("settings open", host.Run("show"));
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Locked);

		// A new host over the same persistent data path starts the game again, so the slider
		// values read below must come from storage.
		host = new Host(Application.persistentDataPath, 1);
		host.Run("press LoadGame 0");
		host.Run("wait 10");
		host.Run("press SettingsButton");
		string open = host.Run("show");
		Assert.Contains("settings open: MusicSlider 0.25 [slide MusicSlider VALUE], FxSlider 0.50", open);
		Assert.Contains("music: day_music_ (loop)", open);
		Assert.Equal(0.25f, AudioManager.Instance.music_channel_.volume);
		Assert.All(AudioManager.Instance.sound_channels_, s => Assert.Equal(0.5f, s.volume));
		// Out-of-range volumes are clamped to 0..1: 1.5 reads back as 1, and -0.2 sets every sound
		// source to 0.
		AudioManager.Instance.setVolume(AudioManager.Channel.Music, 1.5f);
		AudioManager.Instance.setVolume(AudioManager.Channel.Sound, -0.2f);
		Assert.Equal(1f, AudioManager.Instance.getVolume(AudioManager.Channel.Music));
		Assert.All(AudioManager.Instance.sound_channels_, s => Assert.Equal(0f, s.volume));
		host.Run("press MainMenuButton");
		host.Run("wait 1");
		string menu = host.Run("show");
		Assert.Contains("slot 0: saved game", menu);
		// Leaving for the menu stops the music while the slot stays saved.
		Assert.Contains("music: none", menu);
	}

	[Fact]
	public void PauseStopsTimeAndInputUnlessSettingsAreOpen()
	{
		Host host = Play.NewGame("sh-pause");
		host.Run("press PauseButton");
		Assert.Contains("paused", host.Run("show"));
		Assert.True(Locked);
		// The dude's x is the movement probe: with the time scale at 0 it must not change over a
		// second of waiting.
		float x = WorldManager.Instance.dude_.transform.position.x;
		host.Run("wait 1");
		Assert.Equal(x, WorldManager.Instance.dude_.transform.position.x);
		// Settings do not open while input is locked.
		host.Run("press SettingsButton");
		Assert.DoesNotContain("settings open", host.Run("show"));
		host.Run("press PauseButton");
		Assert.False(Locked);
		Assert.Equal(1f, Time.timeScale);

		host.Run("press SettingsButton");
		// Pause is ignored while settings are open, so isPaused stays false and closing settings
		// brings the time scale back to 1.
		host.Run("press PauseButton");
		Assert.False(((PausePanel)Object.FindObjectOfType(typeof(PausePanel))).isPaused);
		host.Run("press SettingsButton");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void CasualModeHalvesTheHealthAndDamageOfMonstersRoundingUp()
	{
		Host host = Play.NewGame("sh-casual");
		host.Run("wait 6");
		host.Run("press SettingsButton");
		// The toggle is pressed between two SettingsButton presses, so it changes difficulty while
		// the panel is open.
		host.Run("press DifficultyToggle");
		host.Run("press SettingsButton");
		Assert.Contains("sun 0/20, casual", host.Run("show"));
		WorldManager.Instance.changePhase();
		host.Run("wait 3");
		host.Run("drag 2 2 2 3");
		host.Run("wait 1");
		Assert.Contains("Rat  x ", host.Run("show"));
		// Casual shows hp 2 for the rat whose max health reads 4 once casual is turned off below.
		Assert.Contains("hp 2/2", host.Run("show"));
		Monster rat = (Monster)WorldManager.Instance.entities_.Find(e => e is Monster);
		// A base damage of 3 halves to 1.5 and rounds up to 2.
		rat.base_damage_ = 3;
		Assert.Equal(2, rat.getDamage());
		// An odd base health: the bar is full at the health rounded up, and falls by a third a hit.
		Monster odd = ((GameObject)Object.Instantiate(MonsterFactory.Instance.getMonsterPrefab(Monster.MonsterType.Rat))).GetComponent<Monster>();
		odd.base_health_ = 5;
		// Base health 5 in casual halves to 2.5 and rounds up to 3, so one point of damage leaves
		// 2 of 3 and the bar at 2/3.
		odd.init(1);
		Assert.Equal(1f, odd.healthBar.transform.localScale.x);
		odd.takeDamage(1, null);
		host.Run("wait 3");
		Assert.Equal(2 / 3f, odd.healthBar.transform.localScale.x, 3);
		host.Run("press SettingsButton");
		host.Run("press DifficultyToggle");
		Assert.Equal(4, rat.getMaxHealth());
		Assert.Equal(3, rat.getDamage());
		rat.init(2);
		// init(2) gives 8 and 6, twice the 4 and 3 read just before.
		Assert.Equal((8, 6), (rat.getMaxHealth(), rat.getDamage()));
	}

	[Fact]
	public void ExitQuitsAndSavesThePlayingGameOnlyWhenSaveOnQuitIsSet()
	{
		Host host = Play.NewGame("sh-exit");
		GameManager.Instance.day_number_ = 7;
		host.Run("press SettingsButton");
		host.Run("press ExitButton");
		Assert.True(host.Done);
		// With saveOnQuit as Play.NewGame leaves it, exiting writes day 7 into slot 0's file, read
		// back by its day_number_ tag.
		Assert.Equal(7, ES2.Load<int>(GameManager.Instance.getLoadFile(0) + "?tag=day_number_"));

		host = Play.NewGame("sh-exit");
		GameManager.Instance.saveOnQuit = false;
		GameManager.Instance.day_number_ = 7;
		host.Run("press SettingsButton");
		host.Run("press ExitButton");
		Assert.True(host.Done);
		// With saveOnQuit off, the file still holds day 1 from when the game was created.
		Assert.Equal(1, ES2.Load<int>(GameManager.Instance.getLoadFile(0) + "?tag=day_number_"));
	}

	[Fact]
	public void HudShowsHeartsDurabilityAtNightGemOrbsAndTheDayLabelAtDawn()
	{
		Host host = Play.NewGame("sh-hud");
		// Hearts max 0.38 is 30 health over the 80 a bar holds, 0.375 rounded.
		Assert.Contains("hud: health 30/30 (hearts max 0.38, now 0.38 0.00 0.00)  level 1  exp 0 (bar 0.00)", host.Run("show"));
		WorldManager.Instance.changePhase();
		WorldManager.Instance.dude_.fillSword(2);
		GameManager.Instance.inventory_.gems_ = 2;
		EventDispatcher.onUpdateGem();
		host.Run("wait 3");
		string night = host.Run("show");
		// At night the sword bar shows 2 of 3 as 0.67, and the gem orb follows the onUpdateGem
		// event.
		Assert.Contains("sword 2/3 (bar 0.67, look 0)  shield 0/3 (bar 0.00, look 0)  gem orb 2", night);
		Assert.DoesNotContain("selection star", night);
		WorldManager.Instance.changePhase();
		host.Run("wait 1.5");
		string day = host.Run("show");
		// By dawn both durability bars are hidden, the gem orb keeps its count and the label names
		// the new day.
		Assert.Contains("sword 0/3 (bar hidden)  shield 0/3 (bar hidden)  gem orb 2  day label \"Day 2\"", day);
		Assert.Contains("selection star", day);
	}

	[Fact]
	public void MenuCloudsDriftBackAcrossAndStopWithSettingsOrFreeze()
	{
		Host host = Play.Start("sh-clouds", 3);
		string before = Clouds(host);
		host.Run("wait 20");
		Assert.NotEqual(before, Clouds(host));
		// Seed 3 drifts left: a cloud that reaches the left edge comes back from the right.
		Transform cloud = MainMenuCloudManager.Instance.clouds[0].transform;
		bool back = false;
		for (int i = 0; i < 200; i++)
		{
			float x = cloud.position.x;
			host.Run("wait 1");
			// Every position stays between -5 and 7.5, so a jump of more than 5 to the right
			// within one second can only be the wrap back from the left edge.
			Assert.InRange(cloud.position.x, -5f, 7.5f);
			back |= cloud.position.x > x + 5f;
		}
		Assert.True(back);

		host.Run("press NewGame 0");
		host.Run("wait 6");
		host.Run("press SettingsButton");
		before = Clouds(host);
		host.Run("wait 20");
		// With settings open the clouds hold still for 20 s, and they move again once the panel
		// closes.
		Assert.Equal(before, Clouds(host));
		host.Run("press SettingsButton");
		host.Run("wait 20");
		Assert.NotEqual(before, Clouds(host));

		GameManager.Instance.inventory_.mana_ = 3;
		// With mana set to 3, castFreezeTime stops the clouds for at least 5 s, and they are
		// moving again within 16 s.
		WorldManager.Instance.castFreezeTime();
		before = Clouds(host);
		host.Run("wait 5");
		Assert.Equal(before, Clouds(host));
		host.Run("wait 11");
		Assert.NotEqual(before, Clouds(host));
	}

	[Fact]
	public void HealthFillsThreeBarsOfEightyAndTheOutlineHasAHeartPerTenMaxHealth()
	{
		Host host = Play.NewGame("sh-hearts");
		PlayerStatusManager hud = (PlayerStatusManager)Object.FindObjectOfType(typeof(PlayerStatusManager));
		// Each case is level, max health, health.
		int[][] cases = { new[] { 3, 50, 25 }, new[] { 8, 100, 100 }, new[] { 20, 220, 170 } };
		foreach (int[] c in cases)
		{
			GameManager.Instance.level_ = c[0];
			GameManager.Instance.health_ = c[2];
			EventDispatcher.onUpdateLife(c[2], c[1]);
			host.Run("wait 5");
			float[] fills = { hud.HealthBar0.fillAmount, hud.HealthBar1.fillAmount, hud.HealthBar2.fillAmount, hud.HealthBar3.fillAmount };
			// HealthBar0 is the outline: max 50 gives 5/8, while 100 and 220 cap at 1. Bars 1 to 3
			// take 80 health each: 25 gives 25/80, 100 gives 80 then 20 (1 and 0.25), and 170
			// gives 80, 80 and 10 (1, 1 and 10/80).
			float[] expected = c[0] == 3 ? new[] { 5 / 8f, 25 / 80f, 0, 0 } : c[0] == 8 ? new[] { 1f, 1, 0.25f, 0 } : new[] { 1f, 1, 1, 10 / 80f };
			Assert.Equal(expected, fills);
		}
		// 170 health: the third bar has its first heart full and the second empty.
		Assert.Equal(1f, hud.HealthBar3.hearths[0].fillAmount);
		Assert.Equal(0f, hud.HealthBar3.hearths[1].fillAmount);
		GameManager.Instance.level_ = 3;
		GameManager.Instance.health_ = 25;
		EventDispatcher.onUpdateLife(25, 50);
		host.Run("wait 5");
		float[] hearts = new float[8];
		for (int i = 0; i < 8; i++)
			hearts[i] = hud.HealthBar1.hearths[i].fillAmount;
		// Eight hearts of 10 health each per bar, so 25 health fills two and half of the third.
		Assert.Equal(new[] { 1f, 1, 0.5f, 0, 0, 0, 0, 0 }, hearts);
	}

	[Fact]
	public void ASecondHitWhileTheHeartsEaseDownDoesNotHurryThem()
	{
		// Frames until the hearts show 10 health: after one hit of 20, and after two of 10 three frames apart.
		int[] frames = new int[2];
		for (int run = 0; run < 2; run++)
		{
			Host host = Play.NewGame("sh-hits" + run);
			PlayerStatusManager hud = (PlayerStatusManager)Object.FindObjectOfType(typeof(PlayerStatusManager));
			// Run 0 takes one hit of 20, and run 1 takes 10 now and 10 more at frame 3, so both
			// runs drop from 30 to 10 health.
			WorldManager.Instance.dude_.takeDamage(20 - 10 * run);
			// Counts 0.03 s waits until bar 1 falls to 10/80, the point where it shows 10 health.
			for (; hud.HealthBar1.fillAmount > 10 / 80f; frames[run]++)
			{
				if (run == 1 && frames[run] == 3)
					WorldManager.Instance.dude_.takeDamage(10);
				host.Run("wait 0.03");
			}
		}
		// The second hit must not make the hearts reach 10 sooner than the single hit did.
		Assert.True(frames[1] >= frames[0], frames[1] + " frames after two hits, " + frames[0] + " after one");
	}

	[Fact]
	public void TheExpBarStillEasesAfterTheMenuCutItsLastEaseShort()
	{
		Host host = Play.NewGame("sh-exp-menu");
		WorldManager.Instance.dude_.gainExperience(10);
		host.Run("wait 0.03");
		host.Run("press SettingsButton");
		// Leaving for the menu 0.03 s after the gain interrupts the exp bar's ease before it ends.
		host.Run("press MainMenuButton");
		host.Run("press LoadGame 0");
		host.Run("wait 6");
		WorldManager.Instance.dude_.gainExperience(10);
		host.Run("wait 2");
		// A bar of 0.25 after 2 s shows the new ease runs to its end rather than stopping where
		// the earlier one was cut.
		Assert.Contains("level 1  exp 10 (bar 0.25)", host.Run("show"));
	}

	[Fact]
	public void DurabilityShowsTheItemLevelOfTheBlacksmithAndSawmill()
	{
		Host host = Play.NewGame("sh-durability");
		WorldManager.Instance.changePhase();
		Building smith = WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Stone);
		Building sawmill = WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Wood);
		PlayerStatusManager hud = (PlayerStatusManager)Object.FindObjectOfType(typeof(PlayerStatusManager));
		// Blacksmith level, Sawmill level, sword look, shield look.
		int[][] cases = { new[] { 1, 0, 0, 0 }, new[] { 2, 4, 1, 1 }, new[] { 4, 1, 1, 0 }, new[] { 5, 2, 2, 1 } };
		foreach (int[] c in cases)
		{
			smith.current_level_ = c[0];
			sawmill.current_level_ = c[1];
			// The events make the HUD reread both levels: Blacksmith 1, 2, 4 and 5 give sword
			// looks 0, 1, 1 and 2, and Sawmill 0, 4, 1 and 2 give shield looks 0, 1, 0 and 1.
			EventDispatcher.onBuildingRaised(smith);
			EventDispatcher.onBuildingRaised(sawmill);
			host.Run("wait 1");
			Assert.Equal(c[2], hud.SwordDurability.itemLevel);
			Assert.Equal(c[3], hud.ShieldDurability.itemLevel);
			// Only the sword icon whose index matches the look is active; the other two are off.
			for (int i = 0; i < 3; i++)
				Assert.Equal(i == c[2], hud.SwordDurability.ItemEquiped[i].gameObject.activeSelf);
		}
	}

	[Fact]
	public void EffectsTakeTheFirstFreeSourceAndCutTheFirstWhenAllAreBusy()
	{
		Host host = Play.Start("sh-effects");
		AudioManager audio = AudioManager.Instance;
		List<AudioSource> sources = audio.sound_channels_;
		audio.play(AudioManager.Channel.Sound, audio.fx_hammer);
		host.Run("wait 0.3");
		audio.play(AudioManager.Channel.Sound, audio.fx_match);
		// The hammer still holds source 0, so the match takes source 1.
		Assert.Equal(audio.fx_match, sources[1].clip);
		host.Run("wait 0.3");
		// The hammer (0.5 s) has ended, so its source is free again.
		audio.play(AudioManager.Channel.Sound, audio.fx_die);
		Assert.Equal(audio.fx_die, sources[0].clip);
		// A reused source plays the new clip from its start.
		Assert.Equal(0f, sources[0].time);
		audio.play(AudioManager.Channel.Sound, audio.fx_open);
		audio.play(AudioManager.Channel.Sound, audio.fx_heal);
		// Die, match, open and heal now fill all four sources, so the bomb cuts the first one,
		// source 0, and the match on source 1 plays on.
		audio.play(AudioManager.Channel.Sound, audio.fx_bomb);
		Assert.Equal(audio.fx_bomb, sources[0].clip);
		Assert.Equal(audio.fx_match, sources[1].clip);
	}

	[Fact]
	public void UnpausingEffectsResumesOnlyThoseThatWerePaused()
	{
		Host host = Play.Start("sh-effects-pause");
		AudioManager audio = AudioManager.Instance;
		audio.play(AudioManager.Channel.Sound, audio.fx_hammer);
		host.Run("wait 0.3");
		audio.play(AudioManager.Channel.Sound, audio.fx_match);
		host.Run("wait 0.3");
		// The hammer has ended; the match is paused halfway.
		audio.pause(AudioManager.Channel.Sound);
		host.Run("wait 1");
		audio.unPause(AudioManager.Channel.Sound);
		// Sources 0, 2 and 3 were idle when the pause came and stay silent; only source 1 resumes.
		Assert.Equal(new[] { false, true, false, false }, audio.sound_channels_.ConvertAll(s => s.isPlaying));
		// The match resumes near the 0.3 s where the pause caught it, not from its start and not 1
		// s later.
		Assert.Equal(0.3f, audio.sound_channels_[1].time, 0.05f);
	}

	[Fact]
	public void NightMusicPlaysItsFirstTrackToTheEndThenLoopsTheSecond()
	{
		Host host = Play.NewGame("sh-music");
		host.Run("wait 6");
		Assert.Contains("music: day_music_ (loop)", host.Run("show"));
		WorldManager.Instance.changePhase();
		host.Run("wait 1");
		// The first track starts from its beginning and plays its whole minute.
		Assert.InRange(AudioManager.Instance.music_channel_.time, 0f, 1f);
		// At 58 s the first track is still on and not looping: the appended newline makes the line
		// end right after its name, so "(loop)" is absent.
		host.Run("wait 57");
		Assert.Contains("music: night_music_1_\n", host.Run("show") + "\n");
		host.Run("wait 4");
		// By 62 s the minute-long first track has ended and the second one loops.
		Assert.Contains("music: night_music_2_ (loop)", host.Run("show"));
		// Asking for the track already playing keeps it going with its own settings.
		AudioManager.Instance.play(AudioManager.Channel.Music, AudioManager.Instance.night_music_2_);
		Assert.True(AudioManager.Instance.music_channel_.loop);
		Assert.True(AudioManager.Instance.music_channel_.time > 0.5f);
	}
}
