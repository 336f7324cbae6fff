/*
 * Plays nights from new games through the host and checks the combat, loot and experience rules of
 * the hero (Dude) and the monsters. Night advances a fresh game and turns it to night. Lay and
 * Match place three tiles of one resource and drag the tile at column 2 row 1 up so they match,
 * then return the screen. Make builds a monster from its prefab for a given level and matched-tile
 * count but does not register it with the world, so tests that want it to fight add it to
 * entities_ themselves.
 */
using LFG_50;
using UnityEngine;
using Xunit;

public class NightTests
{
	static GameManager Game { get { return GameManager.Instance; } }
	static WorldManager World { get { return WorldManager.Instance; } }

	static Host Night(string name)
	{
		Host host = Play.NewGame(name);
		// Eight seconds for the new game to settle, then three for the turn to night.
		host.Run("wait 8");
		World.changePhase();
		host.Run("wait 3");
		return host;
	}

	/// <summary>Lays a kind on tiles (0,0), (1,0) and (2,1) of the top row, so `drag 2 1 2 0` matches three.</summary>
	static void Lay(Resource.ResourceType type)
	{
		foreach (int[] at in new[] { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 2, 1 } })
			PuzzleManager.Instance.getTileItem(at[0], at[1]).setResource(type, true);
		// Tile (2,0) is set to mana so the row holds no run until the drag brings the third tile
		// up.
		PuzzleManager.Instance.getTileItem(2, 0).setResource(Resource.ResourceType.Mana, true);
	}

	static string Match(Host host, Resource.ResourceType type)
	{
		Lay(type);
		host.Run("drag 2 1 2 0");
		host.Run("wait 1.5");
		return host.Run("show");
	}

	static Monster Make(Monster.MonsterType type, int level, int tiles = 3)
	{
		GameObject go = (GameObject)Object.Instantiate(MonsterFactory.Instance.getMonsterPrefab(type));
		Monster m = go.GetComponent<Monster>();
		// tiles is the size of the match behind the monster, and the loot test shows it changes
		// the drop odds.
		m.init(level, tiles);
		return m;
	}

	// ---- A night played from a new game: matches, a fight, loot, the hero's death

	[Fact]
	public void NightMatchesFillShieldAndSwordAndSpawnTheBuildingsMonsterAtTheSwapSide()
	{
		Host host = Night("night-match");
		Match(host, Resource.ResourceType.Wood);
		Assert.Equal(Game.maxShield(), World.dude_.current_shield_);
		Match(host, Resource.ResourceType.Stone);
		Assert.Equal(Game.maxSword(), World.dude_.current_sword_);
		// A grain match summons a Rat, listed with a negative x.
		Assert.Contains("  Rat  x -", Match(host, Resource.ResourceType.Grain));
	}

	[Fact]
	public void TheHeroSlaysAMonsterGainsALevelAndMovesTheNightOn()
	{
		Host host = Night("night-fight");
		// 39 experience is one short of level 2. Killing the rat brings the hero to level 2 with 1
		// left over and full health of 40, and moves the sun to 1 of 15.
		Game.xp_ = 39;
		Match(host, Resource.ResourceType.Grain);
		host.Run("wait 5");
		string screen = host.Run("show");
		Assert.Contains("night, sun 1/15", screen);
		Assert.Contains("health 40/40", screen);
		Assert.Contains("level 2  exp 1", screen);
		Assert.DoesNotContain("Rat", screen);
	}

	[Fact]
	public void TheHeroOpensTheChestsOneAfterAnotherAndTheItemsGoToTheInventory()
	{
		Host host = Night("night-loot");
		World.spawnTreasure(new Vector3(2, 0, 0), Inventory.InventoryItem.Bomb);
		World.spawnTreasure(new Vector3(2, 0, 0), Inventory.InventoryItem.HealthPotion);
		host.Run("wait 0.1");
		Assert.Contains("Chest  x 2.00  closed", host.Run("show"));
		host.Run("wait 8");
		string screen = host.Run("show");
		Assert.Contains("inventory: bombs 1, health potions 1,", screen);
		Assert.Contains("entities: none", screen);
	}

	[Fact]
	public void TheHeroDiesTheScreenFadesAndTheLastSaveIsLoadedWithTenHealth()
	{
		Host host = Night("night-death");
		Game.health_ = 3;
		// Saved with 3 health, then dropped to 1 so the rat from the grain match kills the hero.
		// After the fade, the reload shows 10 of 30, not the saved 3.
		Game.saveGame();
		Game.health_ = 1;
		Match(host, Resource.ResourceType.Grain);
		host.Run("wait 3");
		Assert.Contains("fade to black", host.Run("show"));
		host.Run("wait 6");
		string screen = host.Run("show");
		Assert.Contains("game: day 1, day", screen);
		Assert.Contains("health 10/30", screen);
		Assert.DoesNotContain("fade to black", screen);
	}

	// ---- The rules

	[Fact]
	public void DamageGoesThroughTheShieldFirstAndIsHalvedInTheIce()
	{
		Play.NewGame("night-damage");
		Dude dude = World.dude_;
		// Three shield points soak three of the five, leaving shield 0 and health 30 - 2 = 28.
		// With a FreezeEffect among the entities, hits of 5 and 1 together take only 2.
		dude.fillShield(3);
		dude.takeDamage(5);
		Assert.Equal(0, dude.current_shield_);
		Assert.Equal(28, Game.health_);
		World.entities_.Add(Pool.Instance.getItem<FreezeEffect>());
		dude.takeDamage(5);
		dude.takeDamage(1);
		Assert.Equal(26, Game.health_);
	}

	[Fact]
	public void AFastAttackHitsOnceASwing()
	{
		Host host = Night("night-fast");
		Monster rat = Make(Monster.MonsterType.Rat, 1);
		// At 0.7 to the right the rat is within reach. After one second health is 28, so its
		// attacks land once per swing and not once per frame.
		rat.transform.position = World.dude_.transform.position + new Vector3(0.7f, 0, 0);
		World.entities_.Add(rat);
		host.Run("wait 1");
		Assert.Equal(28, Game.health_);
	}

	[Fact]
	public void TheSwordAddsDamageWhileChargesLastAndLevelsAddABonus()
	{
		Play.NewGame("night-sword");
		Dude dude = World.dude_;
		Assert.Equal(1, dude.getDamage());
		// One sword charge adds 1 damage and is used up by reading getDamage. At level 10 the bare
		// damage is 3.
		dude.fillSword(1);
		Assert.Equal(2, dude.getDamage());
		Assert.Equal(0, dude.current_sword_);
		Assert.Equal(1, dude.getDamage());
		Game.level_ = 10;
		Assert.Equal(3, dude.getDamage());
	}

	[Fact]
	public void ExperienceRaisesSeveralLevelsFillsTheBarAndStopsJustShortOfFullAtTheCap()
	{
		Host host = Play.NewGame("night-xp");
		Game.health_ = 5;
		// The numbers fit a cost of 40 × level² per level: 250 - 40 - 160 = 50 left at level 3,
		// and 50 of the next 360 is a bar of 0.14. At the cap of 26, experience stops at 40 × 26²
		// - 1 = 27039, which the bar rounds to 1.00.
		World.dude_.gainExperience(250);
		host.Run("wait 3");
		Assert.Contains("health 50/50 (hearts max 0.63, now 0.63 0.00 0.00)  level 3  exp 50 (bar 0.14)", host.Run("show"));
		Game.level_ = 26;
		World.dude_.gainExperience(100000);
		host.Run("wait 3");
		Assert.Contains("level 26  exp 27039 (bar 1.00)", host.Run("show"));
		Assert.Equal(40 * 26 * 26 - 1, Game.xp_);
	}

	[Fact]
	public void MoreTilesMatchedDropLootMoreOftenAndTheLichAlwaysDropsTheDragonStone()
	{
		Play.NewGame("night-drop");
		// A seven-tile rat drops loot every time. A three-tile rat drops in 400 to 500 of 1000
		// rolls.
		Monster three = Make(Monster.MonsterType.Rat, 1), seven = Make(Monster.MonsterType.Rat, 1, 7);
		int drops = 0;
		for (int i = 0; i < 1000; i++)
		{
			Assert.True(seven.shouldDropLoot());
			drops += three.shouldDropLoot() ? 1 : 0;
		}
		Assert.InRange(drops, 400, 500);
		Monster lich = Make(Monster.MonsterType.Lich, 1);
		Assert.True(lich.shouldDropLoot());
		Assert.Equal(Inventory.InventoryItem.CallDragon, lich.getLoot());
	}

	[Fact]
	public void ChestLootFollowsItsOddsAndTheInventoryCapsAndDawnTakesTheChestsLeft()
	{
		Host host = Night("night-caps");
		// The roll decides the item: 0.1 gives a bomb, 0.2 an armor pack and 0.5 a potion.
		Assert.Equal(Inventory.InventoryItem.Bomb, TreasureChest.GetLoot(0.1f));
		Assert.Equal(Inventory.InventoryItem.Armor_Pack, TreasureChest.GetLoot(0.2f));
		Assert.Equal(Inventory.InventoryItem.HealthPotion, TreasureChest.GetLoot(0.5f));
		Inventory inventory = Game.inventory_;
		// Five loots of each: bombs stop at 3, the dragon stone at 1, and Sharp loots raise gems
		// only to 4.
		for (int i = 0; i < 5; i++)
		{
			inventory.loot(Inventory.InventoryItem.Bomb);
			inventory.loot(Inventory.InventoryItem.CallDragon);
			inventory.loot(Inventory.InventoryItem.Sharp);
		}
		Assert.Equal(3, inventory.bombs_);
		Assert.Equal(1, inventory.dragon_stone_);
		Assert.Equal(4, inventory.gems_);
		World.spawnTreasure(new Vector3(4, 0, 0), Inventory.InventoryItem.Armor_Pack);
		host.Run("wait 0.1");
		// Dawn arriving while the chest is unopened puts its armor pack in the inventory at once.
		World.changePhase();
		Assert.Equal(1, inventory.armor_packs_);
		host.Run("wait 0.1");
		Assert.Contains("entities: none", host.Run("show"));
		// What dawn takes is discovered, so the next night shows its button.
		World.changePhase();
		host.Run("wait 3");
		Assert.Matches("items: .*armor pack", host.Run("show"));
	}

	[Fact]
	public void TheGapToATargetIsTheSameOnEitherSide()
	{
		Play.NewGame("night-gap");
		Dude dude = World.dude_;
		Monster rat = Make(Monster.MonsterType.Rat, 1);
		rat.transform.position = dude.transform.position + new Vector3(2, 0, 0);
		// Centers 2 apart give a gap of 1.3, checked to three decimals, with the sign following
		// the side.
		Assert.Equal(1.3f, dude.distanceFrom(rat), 3);
		rat.transform.position = dude.transform.position - new Vector3(2, 0, 0);
		Assert.Equal(-1.3f, dude.distanceFrom(rat), 3);
	}

	[Fact]
	public void ShootersNearABorderShootOnlyWhenTouching()
	{
		Play.NewGame("night-range");
		Dude dude = World.dude_;
		float left = World.left_side_.position.x;
		foreach (Monster.MonsterType type in new[] { Monster.MonsterType.Skeleton, Monster.MonsterType.LizardMan, Monster.MonsterType.Warlock, Monster.MonsterType.FireElemental })
		{
			Monster m = Make(type, 1);
			// Next to the left border, 1.5 apart is out of range and 0.705 apart is in range. The
			// same 1.5 farther from the border is in range.
			m.transform.position = new Vector3(left + 0.2f, Constants.kGround_Y, 0);
			dude.transform.position = new Vector3(left + 1.7f, Constants.kGround_Y, 0);
			Assert.False(m.attackRange(dude));
			dude.transform.position = new Vector3(left + 0.905f, Constants.kGround_Y, 0);
			Assert.True(m.attackRange(dude));
			m.transform.position = new Vector3(left + 1.2f, Constants.kGround_Y, 0);
			dude.transform.position = new Vector3(left + 2.7f, Constants.kGround_Y, 0);
			Assert.True(m.attackRange(dude));
		}
	}
}
