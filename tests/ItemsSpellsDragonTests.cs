/*
 * Exercises inventory items, spells and the dragon end to end through a Host that takes text
 * commands ("press", "wait", "show") and returns the screen as text. Helpers set up each scenario.
 * Start makes a new game with the Tower built, four gems and full mana, and can turn it to night.
 * Spawn places a level-1 monster on the ground and registers it with the world. CallDragon spends
 * a dragon stone and waits for the Dragon. Every test begins with a new game, directly or through
 * Start, before it reads or writes the GameManager and WorldManager singletons.
 */
using LFG_50;
using UnityEngine;
using Xunit;

public class ItemsSpellsDragonTests
{
	/// <summary>
	/// Shorthands for the two singletons the tests read and change between host commands.
	/// </summary>
	static GameManager Game { get { return GameManager.Instance; } }
	static WorldManager World { get { return WorldManager.Instance; } }

	/// <summary>A new game with the Tower built, four gems and full mana, turned to night when asked.</summary>
	static Host Start(string name, bool night)
	{
		Host host = Play.NewGame(name);
		Game.inventory_.gems_ = 4;
		// Level 0 builds the Tower. The New Game Plus test expects -1 on every building of a reset
		// village.
		World.getBuilding(Building.BuildingType.Tower).current_level_ = 0;
		Game.inventory_.mana_ = 3;
		// Raises the mana event with current and maximum both 3, so anything drawn from it matches
		// the field just set.
		EventDispatcher.onUpdateMana(3, 3);
		if (night)
		{
			// changePhase starts the turn to night, and the four-second wait lets it finish before
			// the test acts.
			World.changePhase();
			host.Run("wait 4");
		}
		return host;
	}

	static Monster Spawn(Monster.MonsterType type, float x)
	{
		// Positive and negative x put the monsters on opposite sides in the bomb test.
		GameObject go = (GameObject)Object.Instantiate(MonsterFactory.Instance.getMonsterPrefab(type), new Vector3(x, Constants.kGround_Y, 0), Quaternion.identity);
		go.transform.parent = World.world_pivot_;
		Monster m = go.GetComponent<Monster>();
		m.init(1);
		// Adding the monster to entities_ registers it with the world, the same list the night
		// tests add to.
		World.entities_.Add(m);
		return m;
	}

	static Dragon CallDragon(Host host)
	{
		// One stone is enough. If the dragon never arrives within the seven seconds,
		// FindObjectOfType returns null.
		Game.inventory_.dragon_stone_ = 1;
		Game.inventory_.useItem(Inventory.InventoryItem.CallDragon);
		host.Run("wait 7");
		return (Dragon)Object.FindObjectOfType(typeof(Dragon));
	}

	// ---- Items, spells and the dragon in play

	[Fact]
	public void ItemsShowAtNightAndDoTheirWork()
	{
		Host host = Start("items", false);
		Game.inventory_.bombs_ = 2;
		Game.inventory_.health_potions_ = 2;
		Game.inventory_.armor_packs_ = 1;
		// OnLootItem lets the item buttons refresh for the counts just set, yet by day the screen
		// still lists none.
		EventDispatcher.OnLootItem();
		Assert.Contains("items: none shown", host.Run("show"));
		World.changePhase();
		host.Run("wait 4");
		// Each button shows its count over the cap of 3.
		Assert.Contains("items: bomb 2/3  [press ItemBomb 0], armor pack 1/3  [press ItemSwordShield 0], potion 2/3  [press ItemPotion 0]", host.Run("show"));

		Monster rat = Spawn(Monster.MonsterType.Rat, 3f), demon = Spawn(Monster.MonsterType.Demon, -3f);
		// One bomb hurts monsters on both sides: the rat at x 3 and the demon at x -3 both lose
		// health.
		host.Run("press ItemBomb");
		Assert.True(Object.FindObjectOfType(typeof(BombExplosion)) != null);
		Assert.Equal(-16, rat.hp);
		Assert.Equal(4, demon.hp);
		// The explosion object is gone within a second.
		host.Run("wait 1");
		Assert.True(Object.FindObjectOfType(typeof(BombExplosion)) == null);

		// The potion takes health from 5 to 20 of 30, and the armor pack fills both sword and
		// shield to 3. Each used item drops its count by one.
		Game.health_ = 5;
		host.Run("press ItemPotion");
		host.Run("press ItemSwordShield");
		string screen = host.Run("show");
		Assert.Contains("health 20/30", screen);
		Assert.Contains("sword 3/3", screen);
		Assert.Contains("shield 3/3", screen);
		Assert.Contains("bomb 1/3", screen);
		Assert.Contains("potion 1/3", screen);
	}

	[Fact]
	public void SpellContainerOpensAndAFreezeCostsThreeMana()
	{
		Host host = Start("spells", true);
		Monster rat = Spawn(Monster.MonsterType.Rat, 3f);
		// Opening the container lists the four spells as buttons.
		host.Run("press SpellContainer");
		Assert.Contains("spell list  [press SpellFreeze 0] [press SpellHaste 0] [press SpellPhaseChange 0] [press SpellResetBoard 0]", host.Run("show"));
		host.Run("press SpellFreeze");
		// Position is read after the cast, so any movement during the two-second wait fails the
		// equality.
		float x = rat.transform.position.x;
		host.Run("wait 2");
		Assert.Equal(x, rat.transform.position.x);
		Assert.Contains("freeze on", host.Run("show"));
		// Start set mana to 3, so one freeze spends it all, and the cast stat counts one.
		Assert.Equal(0, Game.inventory_.mana_);
		Assert.Equal("1", Game.getStat("cast"));
	}

	[Fact]
	public void DragonLandsWipesFightsAndEndsTheGame()
	{
		Host host = Start("dragon", true);
		Game.level_ = 10;
		Game.health_ = 120;
		Game.inventory_.dragon_stone_ = 1;
		Game.inventory_.bombs_ = 1;
		// OnLootItem plus a one-second wait lets the item bar offer the dragon button before it is
		// pressed.
		EventDispatcher.OnLootItem();
		host.Run("wait 1");
		Monster demon = Spawn(Monster.MonsterType.Demon, 4f);
		host.Run("press ItemDragon");
		Assert.Contains(", dragon", host.Run("show"));
		host.Run("wait 7");
		// The landing wipes the demon and counts it as a kill. Assert.False on the Unity object
		// passes because a destroyed object compares as null.
		Assert.True(demon.wiped_);
		Assert.Equal("1", Game.getStat("killed"));
		Assert.False(demon);
		Dragon dragon = (Dragon)Object.FindObjectOfType(typeof(Dragon));
		Assert.True(dragon.hostile_);
		// Walks all 64 tiles, column i % 8 and row i / 8, checking that exactly the grain tiles
		// wear the Grain_dragon sprite while the dragon is out.
		for (int i = 0; i < 64; i++)
		{
			Item tile = PuzzleManager.Instance.getTileItem(i % 8, i / 8);
			Assert.Equal(tile.getResource() == Resource.ResourceType.Grain, tile.sprite_.sprite.name == "Grain_dragon");
		}

		// With 20 hp left, the one bomb kills the dragon. That ends the game with time scale at 0
		// until Continue starts day 2.
		dragon.hp = 20;
		host.Run("press ItemBomb");
		host.Run("wait 3");
		string screen = host.Run("show");
		Assert.Contains("game over (title shown)", screen);
		Assert.Contains("dragon slain 1", screen);
		Assert.Equal(0f, Time.timeScale);
		host.Run("press ContinueButton");
		host.Run("wait 3");
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("game: day 2, day", host.Run("show"));
	}

	// ---- The rules

	[Fact]
	public void UsingAnItemWithNoneLeftOrTheDragonStoneByDayDoesNothing()
	{
		Host host = Start("noitems", false);
		Game.inventory_.dragon_stone_ = 1;
		// By day the stone stays unspent and no dragon appears.
		Game.inventory_.useItem(Inventory.InventoryItem.CallDragon);
		host.Run("wait 1");
		Assert.Equal(1, Game.inventory_.dragon_stone_);
		Assert.False(World.isDragonActive());

		World.changePhase();
		host.Run("wait 4");
		Monster rat = Spawn(Monster.MonsterType.Rat, 4f);
		Game.health_ = 5;
		// These counts are left as a new game has them, so each use at night must leave the rat,
		// health and sword unchanged and make no explosion.
		foreach (Inventory.InventoryItem item in new[] { Inventory.InventoryItem.Bomb, Inventory.InventoryItem.HealthPotion, Inventory.InventoryItem.Armor_Pack })
			Game.inventory_.useItem(item);
		host.Run("wait 0.1");
		Assert.Equal(4, rat.hp);
		Assert.Equal(5, Game.health_);
		Assert.Equal(0, World.dude_.current_sword_);
		Assert.True(Object.FindObjectOfType(typeof(BombExplosion)) == null);
	}

	[Fact]
	public void EachSpellNeedsThreeManaAndManaStopsAtThree()
	{
		Start("mana", false);
		// Mana 2 is one short of the three each spell needs, so all four casts are refused. Mana,
		// the cast stat and every effect stay as they were, and it is still day.
		Game.inventory_.mana_ = 2;
		World.castFreezeTime();
		World.castHaste();
		World.castPhaseChange();
		World.castResetBoard();
		Assert.Equal(2, Game.inventory_.mana_);
		Assert.Equal("0", Game.getStat("cast"));
		Assert.False(World.isFreezeStateActive() || World.isHasteEffectActive() || !World.isDay());

		// A five-tile mana combo built by hand along row 0. handleCombos would take mana from 2
		// toward 7, but it stops at 3.
		Combo mana = new Combo(Resource.ResourceType.Mana);
		for (int col = 0; col < 5; col++)
		{
			mana.coords_.Add(new Vector2_Int(col, 0));
			mana.members_.Add(PuzzleManager.Instance.getTileItem(col, 0));
		}
		World.handleCombos(new System.Collections.Generic.List<Combo> { mana }, 1);
		Assert.Equal(3, Game.inventory_.mana_);
		// Phase change then costs the full 3 and turns day to night.
		World.castPhaseChange();
		Assert.Equal(0, Game.inventory_.mana_);
		Assert.False(World.isDay());
	}

	[Fact]
	public void FreezeLastsFifteenSecondsAndHasteThirty()
	{
		Host host = Start("timers", true);
		Monster rat = Spawn(Monster.MonsterType.Rat, 4.2f);
		World.castFreezeTime();
		float ratX = rat.transform.position.x;
		// Waits of 14.9 and then 0.2 seconds bracket the freeze's fifteen seconds. While frozen,
		// the rat's Animator speed is 0 and it does not move.
		host.Run("wait 14.9");
		Assert.True(World.isFreezeStateActive());
		Assert.Equal(0f, rat.GetComponent<Animator>().speed);
		Assert.Equal(ratX, rat.transform.position.x);
		host.Run("wait 0.2");
		Assert.False(World.isFreezeStateActive());
		// Half a second after thawing, the rat has walked.
		host.Run("wait 0.5");
		Assert.NotEqual(ratX, rat.transform.position.x);

		Game.inventory_.mana_ = 3;
		World.castHaste();
		Animator hero = World.dude_.GetComponent<Animator>();
		// Haste doubles the hero's animation speed, and getSpeed gives base × 1.5 / 2. The 29.9
		// and 0.2 waits bracket its thirty seconds.
		Assert.Equal(2f, hero.speed);
		Assert.Equal(World.dude_.base_speed_ * 1.5f / 2, World.dude_.getSpeed());
		host.Run("wait 29.9");
		Assert.True(World.isHasteEffectActive());
		host.Run("wait 0.2");
		Assert.False(World.isHasteEffectActive());
		Assert.Equal(1f, hero.speed);
	}

	[Fact]
	public void DragonQueuesAttacksByResourceAndTheIcePutsOutTheFire()
	{
		Host host = Start("attacks", true);
		Game.level_ = 10;
		Game.health_ = 120;
		Dragon dragon = CallDragon(host);
		Dude hero = World.dude_;
		// Queued as Wood, Grain, Clay, Cloth. The attacks seen, in first-seen order, are wing
		// buffet, ice beam and fire blast.
		foreach (Resource.ResourceType type in new[] { Resource.ResourceType.Wood, Resource.ResourceType.Grain, Resource.ResourceType.Clay, Resource.ResourceType.Cloth })
			dragon.queueAttack(type);
		System.Collections.Generic.List<string> attacks = new System.Collections.Generic.List<string>();
		bool slid = false, frozen = false, burnt = false, doused = false;
		// Ninety frames of 0.033 s is about three seconds. Each flag can only turn true after the
		// one before it, so together they prove this order: slide, freeze, fire on the frozen
		// hero, then fire gone while still frozen.
		for (int i = 0; i < 90; i++)
		{
			host.Run("wait 0.033");
			string name = dragon.current_AI_Activity_ ? dragon.current_AI_Activity_.GetType().Name : "";
			if ((name == "AI_IceBeam" || name == "AI_FireBlast" || name == "AI_WingBuffet") && !attacks.Contains(name))
				attacks.Add(name);
			slid |= hero.current_AI_Activity_ is AI_Slide;
			frozen |= hero.isPaused() && World.findEffect<FreezeEffect>() != null;
			burnt |= frozen && World.findEffect<FireEffect>() != null;
			doused |= burnt && World.findEffect<FireEffect>() == null && hero.isPaused() && World.findEffect<FreezeEffect>() != null;
		}
		Assert.Equal(new[] { "AI_WingBuffet", "AI_IceBeam", "AI_FireBlast" }, attacks);
		Assert.True(slid, "slid");
		Assert.True(frozen, "frozen");
		Assert.True(burnt, "burnt");
		Assert.True(doused, "doused");
		Assert.Null(World.findEffect<FireEffect>());
	}

	[Fact]
	public void TheDragonWithNoFireballInThePoolGoesOnAndBitesTheHeroWhenHeComes()
	{
		Host host = Start("fireball", true);
		Game.level_ = 10;
		Game.health_ = 120;
		Dragon dragon = CallDragon(host);
		// Takes Projectiles from the pool until none is left, so the dragon has no fireball to
		// throw.
		while (Pool.Instance.getItem<Projectile>() != null)
			;
		host.Run("wait 4");
		// Without a fireball, the dragon's activity after four seconds is a bite.
		Assert.IsType<AI_Bite>(dragon.current_AI_Activity_);
	}

	[Fact]
	public void NewGamePlusResetsTheVillageAndAddsOnePrestige()
	{
		Host host = Start("ngplus", true);
		// A built Sawmill makes the reset visible: after New Game Plus, every building is back at
		// -1.
		World.getBuilding(Building.BuildingType.Sawmill).current_level_ = 2;
		Game.gameOver();
		host.Run("wait 1");
		host.Run("press NewGamePlusButton");
		host.Run("wait 3");
		Assert.Equal(1, Game.prestige_);
		Assert.Equal("1", Game.getStat("prestige"));
		// Prestige is also written to slot 0's save file under the prestige_ tag.
		Assert.Equal(1, ES2.Load<int>(Game.getLoadFile(0) + "?tag=prestige_"));
		Assert.True(World.isDay());
		Assert.All(World.building_collection_, b => Assert.Equal(-1, b.current_level_));
		// Takes the board rows between the column header and "hud:" and expects no hole ('.')
		// among them.
		Assert.DoesNotContain(".", host.Run("show").Split("hud:")[0].Split("0 1 2 3 4 5 6 7")[1]);
	}

	[Fact]
	public void CountAddsUpAndSetIfHigherKeepsTheLargest()
	{
		Play.NewGame("stats");
		// count adds 2 + 3 = 5. setIfHigher keeps 5 over 3 and then takes 7. A stat never set
		// reads "0".
		Game.count("a", 2);
		Game.count("a", 3);
		Game.setIfHigher("b", 5);
		Game.setIfHigher("b", 3);
		Assert.Equal("5", Game.getStat("a"));
		Assert.Equal("5", Game.getStat("b"));
		Game.setIfHigher("b", 7);
		Assert.Equal("7", Game.getStat("b"));
		Assert.Equal("0", Game.getStat("none"));
	}
}
