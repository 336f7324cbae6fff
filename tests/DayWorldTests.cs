/*
 * Drives a fresh game through a Host that takes text commands ("wait", "drag", "tap", "press",
 * "show") and checks lines of the "show" dump, while also reading and writing the WorldManager,
 * GameManager and Building state directly to jump ahead. Each test first calls Village under its
 * own save name, so the singletons it touches belong to that new game. Setting fields such as
 * celestial_position_, health_ or level_ puts the world next to a boundary, and the following
 * command or call is expected to cross it. Tests share static state and run one at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The world by day: the sun, building, priority and day and night art.</summary>
public class DayWorldTests
{
	/// <summary>
	/// Read anew on each access, so after Village starts a game this is that game's manager.
	/// </summary>
	static WorldManager World { get { return WorldManager.Instance; } }

	/// <summary>A new game once the hero has raised the Home and the storage is open.</summary>
	static Host Village(string name)
	{
		Host host = Play.NewGame(name);
		host.Run("wait 8");
		return host;
	}

	/// <summary>
	/// Runs a fresh "show" on each call, so the result reflects the latest command. It returns the
	/// first matching line untrimmed, or "" when no line matches; tests use "" to assert that a
	/// line is absent.
	/// </summary>
	static string Line(Host host, string start)
	{
		foreach (string line in host.Run("show").Split('\n'))
			if (line.TrimStart().StartsWith(start))
				return line;
		return "";
	}

	static Building Get(Building.BuildingType type)
	{
		return World.getBuilding(type);
	}

	/// <summary>Three grain tiles of the top row as a combo, as the puzzle hands them to the world.</summary>
	static void GrainCombo()
	{
		Combo combo = new Combo(Resource.ResourceType.Grain);
		for (int x = 0; x < 3; x++)
		{
			combo.coords_.Add(new Vector2_Int(x, 0));
			combo.members_.Add(PuzzleManager.Instance.getTileItem(x, 0));
		}
		World.handleCombos(new List<Combo> { combo }, 1);
	}

	/// <summary>
	/// One swap moves the sun one step: after the first drag the day reads 1 of 20.
	/// </summary>
	[Fact]
	public void SwapsMoveTheSunToNightAndKillsBringTheNextDay()
	{
		Host host = Village("day-sun");
		host.Run("drag 0 7 1 7");
		host.Run("wait 4");
		Assert.StartsWith("game: day 1, day, sun 1/20", Line(host, "game:"));

		// At 19 of 20 the next swap reaches the end of the day, so night begins and the count
		// restarts at 0 of the night's 15.
		World.celestial_position_ = 19;
		host.Run("drag 0 7 1 7");
		host.Run("wait 4");
		string screen = host.Run("show");
		Assert.Contains("game: day 1, night, sun 0/15  (moon at -4.00 6.50)", screen);
		Assert.Contains("tiles: night look", screen);
		Assert.Contains("storage: not shown", screen);
		Assert.Contains("music: night_music_1_", screen);

		GameManager.Instance.health_ = 30;
		GrainCombo();
		host.Run("wait 8");
		Assert.StartsWith("game: day 1, night, sun 1/15", Line(host, "game:"));

		// At 14 of 15 one more night step ends the night. The day number becomes 2, the nights and
		// row stats become 1, and the day number is saved.
		World.celestial_position_ = 14;
		GrainCombo();
		host.Run("wait 10");
		Assert.StartsWith("game: day 2, day, sun 0/20  (sun at -4.00 6.50)", Line(host, "game:"));
		Assert.Equal("1", GameManager.Instance.getStat("nights"));
		Assert.Equal("1", GameManager.Instance.getStat("row"));
		// The saved value is read back from the file that getLoadFile(0) names, under the
		// day_number_ tag.
		Assert.Equal(2, ES2.Load<int>(GameManager.Instance.getLoadFile(0) + "?tag=day_number_"));
	}

	[Fact]
	public void HeroCarriesFullBlocksAndRaisesBuildingsAndHome()
	{
		Host host = Village("day-build");
		Assert.Contains("Home       level 0", Line(host, "Home"));
		Assert.Equal("storage 2x3: empty", Line(host, "storage"));
		World.storage_.collectResource(Resource.ResourceType.Wood, 30);
		host.Run("wait 1");
		Assert.Contains("action AI_MoveBlock", Line(host, "hero:"));
		host.Run("wait 8");
		// The "next needs" figures count down what is still owed, and the cost bars count up what
		// has arrived. After 30 wood, that reads Wood 0/30 and a first bar of 30/30, while Stone
		// is still 30/30 owed.
		Assert.Contains("next needs Wood 0/30, Stone 30/30  cost bars 30/30 0/30", Line(host, "Bricklayer"));
		Assert.False(PuzzleManager.Instance.equitativeTileMap().ContainsKey(Resource.ResourceType.Clay));

		World.storage_.collectResource(Resource.ResourceType.Stone, 30);
		host.Run("wait 8");
		Assert.Contains("shade", Line(host, "Bricklayer"));
		host.Run("wait 8");
		Assert.Contains("Bricklayer level 0 (top level 4)  next needs Wood 60/60, Stone 60/60  art Bricklayer_day_0", Line(host, "Bricklayer"));
		// Once the Bricklayer is raised, Clay joins the tiles the puzzle deals.
		Assert.True(PuzzleManager.Instance.equitativeTileMap().ContainsKey(Resource.ResourceType.Clay));

		// With level_ at 4 the Home can rise to level 1, and the storage grows from 2x3 to 3x3.
		GameManager.Instance.level_ = 4;
		host.Run("wait 12");
		Assert.Contains("Home       level 1", Line(host, "Home"));
		Assert.Equal("storage 3x3: empty", Line(host, "storage"));
	}

	[Fact]
	public void AStepLongerThanTheWayLeftEndsOnTheBuildPivotToTheRight()
	{
		Host host = Village("day-step");
		Dude dude = World.dude_;
		dude.base_speed_ = 12; // 0.15 a frame, more than the 0.1 within which the hero hammers
		float pivot = Get(Building.BuildingType.Tower).build_pivot_.position.x;
		dude.transform.position = new Vector3(pivot - 0.12f, dude.transform.position.y, 0);
		// Four gems make the Tower ready to raise, as the readiness test shows. This sends the
		// hero to its build pivot.
		GameManager.Instance.inventory_.gems_ = 4;
		host.Run("wait 0.2");
		Assert.Contains("state Building", Line(host, "hero:"));
		// The hero starts 0.12 left of the pivot and steps 0.15 a frame, so a plain step would
		// land 0.03 past it. The hero is expected to stop exactly on the pivot, checked to three
		// decimals.
		Assert.Equal(pivot, dude.transform.position.x, 3);
	}

	[Fact]
	public void TheHeroKeepsOnlyTheCarryHeTakes()
	{
		Host host = Village("day-spare");
		GameObject hero = World.dude_.gameObject;
		Get(Building.BuildingType.Sawmill).addBlock(Resource.ResourceType.Wood, 10);
		host.Run("tap Sawmill");
		World.storage_.collectResource(Resource.ResourceType.Wood, 60);
		host.Run("wait 0.1");
		// Two blocks of wood are in storage, yet only one carry component is attached to the hero.
		Assert.Single(hero.GetComponents<AI_MoveBlock>());
		// Delivered, the Sawmill is ready: raising it wins over taking the other block to the Bricklayer.
		host.Run("wait 3");
		Assert.Contains("action AI_RaiseBuilding", Line(host, "hero:"));
		Assert.Empty(hero.GetComponents<AI_MoveBlock>());
	}

	[Fact]
	public void TapGivesAndClearsTheStarOnlyByDayOnBuildingsWithCostBars()
	{
		Host host = Village("day-star");
		// With nothing delivered the Sawmill has no cost bars, so the tap prints nothing and gives
		// no star.
		Assert.Equal("", host.Run("tap Sawmill"));
		Assert.DoesNotContain("star", Line(host, "Sawmill"));

		Get(Building.BuildingType.Sawmill).addBlock(Resource.ResourceType.Wood, 10);
		host.Run("tap Sawmill");
		// Ten wood delivered makes the bars show 10/30, and the tap stars the Sawmill; a second
		// tap clears the star.
		Assert.EndsWith("cost bars 10/30  art none  star", Line(host, "Sawmill"));
		host.Run("tap Sawmill");
		Assert.DoesNotContain("star", Line(host, "Sawmill"));

		host.Run("tap Sawmill");
		World.storage_.collectResource(Resource.ResourceType.Wood, 30);
		host.Run("wait 15");
		Assert.EndsWith("Sawmill    level 0 (top level 4)  next needs Wood 60/60  art Sawmill_day_0", Line(host, "Sawmill"));
		// Raising the starred building also clears the priority.
		Assert.Null(World.prioritized_building_);

		Get(Building.BuildingType.Blacksmith).addBlock(Resource.ResourceType.Wood, 10);
		// At night a tap on a building with cost bars still gives no priority.
		World.changePhase();
		host.Run("wait 3");
		host.Run("tap Blacksmith");
		Assert.Null(World.prioritized_building_);
	}

	[Fact]
	public void BuildingsCrossFadeAtEachPhaseChangeWithItemsLocked()
	{
		Host host = Village("day-art");
		World.changePhase();
		host.Run("wait 0.2");
		// 0.2 s after the change, the day art is partway through its fade, with the night art over
		// it. The item and spell buttons stay locked until the fade ends.
		Assert.Contains("art Home_day_0 alpha 0.", Line(host, "Home"));
		Assert.EndsWith("over Home_night_0", Line(host, "Home"));
		Assert.Equal("locked: item and spell buttons", Line(host, "locked:"));
		host.Run("wait 0.5");
		Assert.EndsWith("art Home_night_0", Line(host, "Home"));
		Assert.Equal("", Line(host, "locked:"));

		// Waiting lets the night settle before the change back to day.
		host.Run("wait 3");
		World.changePhase();
		host.Run("wait 0.2");
		Assert.EndsWith("over Home_day_0", Line(host, "Home"));
		Assert.NotEqual("", Line(host, "locked:"));
		host.Run("wait 0.5");
		Assert.EndsWith("art Home_day_0", Line(host, "Home"));
	}

	[Fact]
	public void ReadyToUpgrade_BuildingCostsAndLevel_HomeLevelOrPrestigeDependency_TowerGems()
	{
		Village("day-ready");
		Building sawmill = Get(Building.BuildingType.Sawmill);
		Assert.False(sawmill.readyToUpgrade());
		sawmill.addBlock(Resource.ResourceType.Wood, 30);
		Assert.True(sawmill.readyToUpgrade());
		// Two upgrades lift the Sawmill to level 2. There, 90 wood is not enough until
		// GameManager.level_ is raised to 2.
		sawmill.upgrade();
		sawmill.upgrade();
		sawmill.addBlock(Resource.ResourceType.Wood, 90);
		Assert.False(sawmill.readyToUpgrade());
		GameManager.Instance.level_ = 2;
		Assert.True(sawmill.readyToUpgrade());
		// Level 4 is the Sawmill's top level, so nothing is ready beyond it.
		sawmill.current_level_ = 4;
		Assert.False(sawmill.readyToUpgrade());

		Building home = Get(Building.BuildingType.Home);
		GameManager.Instance.level_ = 3;
		Assert.False(home.readyToUpgrade());
		GameManager.Instance.level_ = 4;
		Assert.True(home.readyToUpgrade());
		// With prestige 1, the Home also waits for the Sawmill to exist: level -1 blocks it, and
		// level 0 allows it.
		GameManager.Instance.prestige_ = 1;
		sawmill.current_level_ = -1;
		Assert.False(home.readyToUpgrade());
		sawmill.current_level_ = 0;
		Assert.True(home.readyToUpgrade());
		home.current_level_ = 3;
		Assert.False(home.readyToUpgrade());

		Building tower = Get(Building.BuildingType.Tower);
		GameManager.Instance.inventory_.gems_ = 3;
		Assert.False(tower.readyToUpgrade());
		GameManager.Instance.inventory_.gems_ = 4;
		Assert.True(tower.readyToUpgrade());
		tower.upgrade();
		// After one upgrade the same four gems no longer make the Tower ready.
		Assert.False(tower.readyToUpgrade());
	}

	[Fact]
	public void BuildingLevel_CostsFallByDeliveriesToZeroAndReadyWhenNoneIsLeft()
	{
		BuildingLevel level = new BuildingLevel();
		level.cost_ = new[] {
			new BuildingLevel_Cost { resource_type_ = Resource.ResourceType.Wood, amount_ = 30 },
			new BuildingLevel_Cost { resource_type_ = Resource.ResourceType.Stone, amount_ = 20 } };
		Assert.False(level.isReady());
		Assert.Equal(30, level.getCost(Resource.ResourceType.Wood));
		Assert.Equal(0, level.getCost(Resource.ResourceType.Clay));
		// Delivering 50 wood against a cost of 30 leaves 0 owed, not -20. The level stays unready
		// while 20 stone is still owed.
		level.addBlock(Resource.ResourceType.Wood, 50);
		Assert.Equal(0, level.getCost(Resource.ResourceType.Wood));
		Assert.False(level.isReady());
		level.addBlock(Resource.ResourceType.Stone, 20);
		Assert.True(level.isReady());

		BuildingLevel free = new BuildingLevel();
		// Both arrays are the same empty instance. With no costs, the level is ready at once.
		free.cost_ = free.current_resources_ = new BuildingLevel_Cost[0];
		Assert.True(free.isReady());
	}

	[Fact]
	public void Storage_BlocksFillThenSpillAndTheOldestGoesWhenFull()
	{
		Host host = Village("day-storage");
		ResourceStorage storage = World.storage_;
		storage.collectResource(Resource.ResourceType.Wood, 20);
		storage.collectResource(Resource.ResourceType.Wood, 25);
		// 20 and then 25 wood make 45: the first block fills to 30 and the remaining 15 spill into
		// a second block.
		Assert.Equal("storage 2x3: Wood 30/30, Wood 15/30", Line(host, "storage"));

		// A carry cut short before the hero takes the block leaves it where it was, once.
		host.Run("wait 0.3");
		Assert.Contains("action AI_MoveBlock", Line(host, "hero:"));
		// Stopping the hero before pickup leaves both blocks exactly as they were.
		World.dude_.makeIdle();
		Assert.Equal("storage 2x3: Wood 30/30, Wood 15/30", Line(host, "storage"));

		// 125 stone is four full blocks and one of 5, which is five blocks added to the two wood
		// blocks. That makes seven for six slots, so the oldest block, the full wood one, is
		// dropped.
		storage.collectResource(Resource.ResourceType.Stone, 125);
		Assert.Equal("storage 2x3: Wood 15/30, Stone 30/30, Stone 30/30, Stone 30/30, Stone 30/30, Stone 5/30", Line(host, "storage"));
	}

	[Fact]
	public void AdvanceTime_ItsStepsUntilThePhaseFlips_NoneWhileMovingFrozenOrClosed()
	{
		Host host = Village("day-time");
		for (int i = 0; i < 3; i++)
			World.advanceTime(5);
		World.advanceTime(4);
		// 3×5 + 4 = 19 steps keeps it day. The next step reaches 20, which flips to night and
		// resets the count to 0.
		Assert.Equal(19, World.celestial_position_);
		Assert.True(World.isDay());
		World.advanceTime(1);
		Assert.False(World.isDay());
		Assert.Equal(0, World.celestial_position_);
		World.advanceTime(1);
		// While the phase change is still running, advancing has no effect.
		Assert.Equal(0, World.celestial_position_);

		host.Run("wait 3");
		World.advanceTime(1);
		Assert.Equal(1, World.celestial_position_);
		GameManager.Instance.inventory_.mana_ = 3;
		World.castFreezeTime();
		World.advanceTime(1);
		// With the freeze cast (mana 3), time stays at 1.
		Assert.Equal(1, World.celestial_position_);
		host.Run("wait 16");
		// With the storage not loaded, time also stands still.
		World.storage_.loaded_ = false;
		World.advanceTime(1);
		Assert.Equal(1, World.celestial_position_);

		World.storage_.loaded_ = true;
		World.celestial_position_ = 14;
		GameManager.Instance.health_ = 0;
		// With health at 0, reaching 15 of 15 leaves the world at night rather than starting a new
		// day.
		World.advanceTime(1);
		Assert.Equal(15, World.celestial_position_);
		Assert.False(World.isDay());
	}

	[Fact]
	public void TheTilesFlipWithAHoleOnTheBoardAndWhenTheNextChangeComesMidFlip()
	{
		Host host = Village("day-flip");
		// A hole (a combo still falling) is not flipped, and the flip still ends: the settings open.
		PuzzleManager.Instance.getTileItem(0, 0).setResource(Resource.ResourceType.Hole, true);
		World.changePhase();
		host.Run("wait 3");
		host.Run("press SettingsButton");
		Assert.Contains("settings open", host.Run("show"));
		host.Run("press SettingsButton");

		// A second change while the tiles are still turning leaves every tile flat, in the new look.
		World.changePhase();
		// After 0.65 s the tiles are still turning, so the second change comes mid-flip.
		host.Run("wait 0.65");
		World.changePhase();
		host.Run("wait 3");
		Assert.Equal("tiles: night look", Line(host, "tiles:"));
		// Every tile on the 8x8 board must end flat.
		for (int x = 0; x < 8; x++)
			for (int y = 0; y < 8; y++)
				Assert.Equal(Vector3.zero, PuzzleManager.Instance.getTileItem(x, y).transform.localEulerAngles);
	}
}
