/*
 * Runs the side-view world that the puzzle feeds. Combos become daytime resources, healing and
 * mana, or night effects such as sword and shield fills, monster spawns and dragon attacks. Swaps,
 * kills and stalled boards move a celestial clock whose overflow flips between day and night. Each
 * frame Update drives the hero and every listed entity, collecting additions on queued_entities_
 * and removals on gone_entities_ and applying both only after its loop, since the list cannot
 * change while it is being walked. Awake must publish Instance and init must build the collections
 * before Update or handleCombos run, and mana-priced spells and save/load act on the same shared
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LFG_50;

public class WorldManager : MonoBehaviour
{
    /// <summary>
    /// The numeric values matter: changePhase, reset and load send the state to
    /// EventDispatcher.onDayChanged as an int.
    /// </summary>
    public enum DayCycleType
    {
        Day = 0,
        Night = 1
    }

    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one every static caller reaches.
    /// </summary>
    public static WorldManager Instance;

    // Building collection reference
    public List<Building> building_collection_ = null;

    // Celestial reference
    public Celestial celestial_ = null;

    // Dude reference
    public Dude dude_ = null;

    // Resource Store data reference
    public ResourceStorage storage_ = null;

    // The visual pivot for all visual gameplay elements
    public Transform world_pivot_ = null;

    // Left side position of map
    public Transform left_side_ = null;

    // Right side position of map
    public Transform right_side_ = null;

    // Star that point a prioritized building
    public GameObject star_pivot_ = null;

    // True if a manager transition is on the way
    public bool on_transition_ = false;

    // Spawn point for attacks items
    public Transform sword_and_shield = null;

    // Spawn point for the healthbar
    public Transform health_bar = null;

    // Spawn point for spells
    public Transform spellContainer = null;

    /// <summary>
    /// Set to speed 0 while the freeze spell is active and back to 1 when it ends.
    /// </summary>
    public Animator floatingGemAnimator = null;

    // Current day state
    private DayCycleType current_day_state_ = DayCycleType.Day;

    // Prioritized building at this moment in time
    public Building prioritized_building_ = null;

    // List of all entities in the world
    public List<WorldEntity> entities_ = null;

    // Gone entities stack
    private Stack<WorldEntity> gone_entities_;

    // Queued entities stack
    private Stack<WorldEntity> queued_entities_;

    // Current state of celestial steps
    public int celestial_position_ = 0;

    /// <summary>
    /// Counts consecutive dawns, because changePhase raises it each time the phase turns to Day and
    /// reports it as the best run. Nothing in this class lowers it, and reset leaves it unchanged.
    /// </summary>
    private int streak_ = 0;

    /// <summary>
    /// Captured when night begins, so the dawn that follows counts a casual night according to the
    /// mode that was on at nightfall, not the mode at dawn.
    /// </summary>
    private bool casual_night_ = false;

    /// <summary>
    /// Non-null exactly while a pooled dragon is in play. isDragonActive reads it, and it is
    /// cleared by init, reset, load and the boss branch of removePendingGoneEntities.
    /// </summary>
    private Dragon dragon_ = null;

	private bool effect_haste_active_;

	private bool effect_freeze_active_;

	/// <summary>
	/// Grows by Time.deltaTime while the freeze spell is active and is zeroed on each cast.
	/// haste_timer_ below works the same way for haste.
	/// </summary>
	private float freeze_timer_;

	private float haste_timer_;

	public GameObject bombExplosion_;

	/// <summary>
	/// Guards the hero's death handling in Update so that it runs only once. init sets it back to
	/// true.
	/// </summary>
	public bool corroutineFlag = true;


    public void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The three collections are created first, because Update, handleCombos and the spell methods
    /// iterate them. Each call replaces the lists without despawning what they held and, through
    /// initEvents, subscribes the handlers again.
    /// </summary>
    public void init()
    {
        entities_ = new List<WorldEntity>();
        gone_entities_ = new Stack<WorldEntity>();
        queued_entities_ = new Stack<WorldEntity>();
        corroutineFlag = true;
        effect_haste_active_ = false;
        effect_freeze_active_ = false;
        initDude();
        initSpawnPoints();
        initEvents();
    }

    /// <summary>
    /// normalInit and fastInit differ only in which start routine the hero receives. Both forget
    /// any dragon first.
    /// </summary>
    public void normalInit()
    {
        dragon_ = null;
        dude_.startBehaviour();
    }

    public void fastInit()
    {
        dragon_ = null;
        dude_.fastStartBehaviour();
    }

    /// <summary>
    /// Ends both spells so that animator speeds return to 1 while the entities still exist, then
    /// clears entities, storage and the clock. If it is night, the state is forced back to Day and
    /// broadcast so that listeners see a morning.
    /// </summary>
    public void reset()
    {
        clearPriorityIfNeeded(prioritized_building_);
        resetBuildings();
        onFreezeTimeSpellFinished();
        onHasteSpelFinished();
        dude_.resetBehaviour();
        clearEntities();
        storage_.clear();
        celestial_position_ = 0;
        celestial_.hide();
        if (!isDay())
        {
            current_day_state_ = DayCycleType.Day;
            EventDispatcher.onDayChanged((int)current_day_state_);
        }
        dragon_ = null;
    }

    public void resetBuildings()
    {
        foreach(Building b in building_collection_)
        {
            b.reset();
            b.refreshSpritesOnLoad();
        }
    }

    /// <summary>
    /// Entities are pulled from the front one at a time and despawned. Bosses go back to the Dragon
    /// pool, and everything else is destroyed. Entities still waiting in queued_entities_ are not
    /// touched here.
    /// </summary>
    private void clearEntities()
    {
        if (entities_ != null)
        {
            WorldEntity entity = null;
            while (entities_.Count > 0)
            {
                entity = entities_[0];
                entities_.RemoveAt(0);
                despawnEntity(entity);
            }
            entities_.Clear();
        }
    }

    private void initDude()
    {
        Vector3 pos = dude_.transform.position;
        pos.y = Constants.kGround_Y;
        dude_.transform.position = pos;
    }

    /// <summary>
    /// Moves the two spawn anchors to the screen's left and right edges in world space, using the
    /// main camera. Both anchors keep right_side_'s current y and a z of 0.
    /// </summary>
    private void initSpawnPoints()
    {
        Vector3 position = Vector3.zero;

        position.Set(Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width).x, right_side_.transform.position.y, 0);
        right_side_.position = position;

        position.Set(Camera.main.ScreenToWorldPoint(Vector3.zero).x, right_side_.transform.position.y, 0);
        left_side_.position = position;
    }

    /// <summary>
    /// Hooks the manager to global events. The equipment fill fills both sword and shield, and a
    /// landed dragon wipes the ordinary monsters.
    /// </summary>
    private void initEvents()
    {
        EventDispatcher.OnBuildingUpdatedHandler += new EventDispatcher.OnBuildingUpdatedDelegate(onBuildingUpdated);
        EventDispatcher.OnMonsterKilledHandler += new EventDispatcher.OnMonsterUpdatedDelegate(onMonsterKilled);
        EventDispatcher.OnHealDudeHandler += new EventDispatcher.OnAttributeUpdatedDelegate(healDude);
        EventDispatcher.OnFillEquipmentHandler += () => { fillAttack(); fillDefense(); };
        EventDispatcher.OnDamageAllHandler += new EventDispatcher.OnAttributeUpdatedDelegate(damageAllMonsters);
        EventDispatcher.OnCallDragonHandler += new EventDispatcher.OnEmptyDelegate(callDragon);
        EventDispatcher.OnDragonLandedHandler += new EventDispatcher.OnEmptyDelegate(wipeMonsters);
    }

    /// <summary>
    /// All of this runs only while the game reports playing. The order is fixed: spell timers, then
    /// the hero, then the entity pass, and finally the deferred additions and removals.
    /// </summary>
    private void Update()
    {
        if (GameManager.Instance.playing_)
        {
            updateSpellTimers();

            if (!dude_.gone_)
            {
                if (!dude_.isPaused())
                {
                    dude_.updateEntity();
                }
            }
            else
            {
                // The first frame that finds the hero gone locks puzzle input, counts a death,
                // saves and notifies the game manager. The flag then stays false until init, so
                // these steps are not repeated every frame.
                if(corroutineFlag)
                {
                    corroutineFlag = false;

	                PuzzleManager.Instance.puzzle_input_handler.lockInput();

	                GameManager.Instance.count (Constants.kCount_Deaths, 1);
	                GameManager.Instance.savePersistents();
	                GameManager.Instance.onDudeDeath();
                }
            }

            int count = 0;

            // Monsters added straight to entities_ by spawnMonster join this walk at once, while
            // those sent through addEntity wait on queued_entities_ until the end of the frame.
            foreach (WorldEntity entity in entities_)
            {
                // In daytime, every monster and loot chest is idled and flagged gone in this same
                // pass. It therefore skips its update and is pushed for removal below, so nothing
                // hostile survives into the day.
                if (entity.isMonster() || entity.isLoot())
                {
		            if(isDay())
		            {
		                entity.makeIdle();
		                entity.gone_ = true;
		            }
		        }

                if (!entity.gone_)
                {
					// Frozen entities are not updated, but they are still counted as living
					// monsters.
					if (!effect_freeze_active_) {
						entity.updateEntity ();
					}
                    if (entity.isMonster())
                    {
                        count++;
                    }
                }
                else
                {
                    // A gone entity that is the hero triggers a death count, a save and a reload
                    // of the current slot, in addition to being queued for removal.
                    if (entity.isDude())
                    {
                        gone_entities_.Push(entity);
						GameManager.Instance.count (Constants.kCount_Deaths, 1);
						GameManager.Instance.savePersistents();

						GameManager.Instance.loadGame(GameManager.Instance.currentGameSlot);
						GameManager.Instance.checkAfterGameReset();


                    }
                    else
                    {
                        gone_entities_.Push(entity);
                    }
                }
            }

            // count holds the monsters still active this frame. For example, three live monsters
            // submit 3 as a candidate for the most monsters at once.
            GameManager.Instance.setIfHigher(Constants.kCount_Atonce, count);

            // Both stacks are drained only after the foreach finishes, because adding to or
            // removing from entities_ inside the loop would break the enumeration.
            addQueuedEntities();
            removePendingGoneEntities();
        }       
    }

    /// <summary>
    /// The entity joins entities_ only at the end of the next Update, so a find method called
    /// before then cannot return it.
    /// </summary>
    public void addEntity(WorldEntity wE)
    {
        queued_entities_.Push(wE);
    }

    /// <summary>
    /// Removes every entry equal to wE. Removing an entity that is not in the list does nothing.
    /// </summary>
    public void removeEntity(WorldEntity wE)
    {
        entities_.RemoveAll(obj => {
            if (obj == wE)
            {
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// Turns a puzzle resolution into rewards and returns one randomly picked coordinate for each
    /// combo longer than 3. Combo tiles are first written into combo_mask_ at index y * grid_rows_
    /// + x. A tile shared by two combos is therefore counted once, and the last combo written
    /// decides its type. Entries other than -1 are then tallied per resource type.
    /// </summary>
    public List<Vector2_Int> handleCombos(List<Combo> combos, int swap_direction)
    {
        Dictionary<Resource.ResourceType, int> resource_count_dictionary = new Dictionary<Resource.ResourceType, int>();

        List<Vector2_Int> extra_coordinates = new List<Vector2_Int>();

        PuzzleManager.Instance.clearMask();

        foreach (Combo c in combos)
        {
			GameManager.Instance.setIfHigher (Constants.kCount_Chain, c.length);
            // A combo of exactly 3 adds no coordinate, while a combo of length 5 adds one of its
            // five tiles at random.
            if (c.length > 3)
            {
                int randomIndex = Random.Range(0, c.coords_.Count);
                extra_coordinates.Add(c.coords_[randomIndex]);
            }

            foreach (Vector2_Int coord in c.coords_)
            {
                int index = coord.y_ * PuzzleManager.Instance.grid_rows_ + coord.x_;
                PuzzleManager.Instance.combo_mask_[index] = (int)c.resource_type_;
            }
        }

        for (int i = 0; i < PuzzleManager.Instance.grid_rows_ * PuzzleManager.Instance.grid_columns_; i++)
        {
            if (PuzzleManager.Instance.combo_mask_[i] != -1)
            {
                Resource.ResourceType type = (Resource.ResourceType)PuzzleManager.Instance.combo_mask_[i];

                if(!resource_count_dictionary.ContainsKey(type))
                {
                    resource_count_dictionary.Add(type, 1);
                }
                else
                {
                    resource_count_dictionary[type]++;
                }
            }
        }

        foreach (Resource.ResourceType rt in resource_count_dictionary.Keys)
        {
            Resource resource = ResourceFactory.Instance.getResource(rt);

            // While a day/night transition is running, neither branch applies, so that combo earns
            // nothing.
            if (!isDay() && !on_transition_)
            {
                handleNightReward(rt, resource_count_dictionary[rt], swap_direction);
            }
            else if(!on_transition_ && resource != null)
            {
                Building building = resource.getLinkedBuilding();
                if (building != null)
                {
                    // Reward is the tile count, multiplied by the building's level multiplier only
                    // when the building exists. For example, 5 tiles with a multiplier of 2 and a
                    // debug multiplier of 1 give 10.
                    int reward = resource_count_dictionary[rt];

                    if (building.exists())
                    {
                        int resource_mult = resource.getMultiplier(building.current_level_);
                        reward *= resource_mult;
                    }

                    reward *= Constants.kDebug_ComboRewardMultiplier;

                    handleDayReward(rt, reward, swap_direction);
                }
                else
                {
                    Debug.LogError("No building found for resource type " + resource.type_);
                }
            }
        }

        return extra_coordinates;
    }

    /// <summary>
    /// Daytime advances by one step per swap once storage is loaded. At night the clock moves
    /// through combat kills in onMonsterKilled instead.
    /// </summary>
    public void onTilesSwapped()
    {
        if(current_day_state_ == DayCycleType.Day && storage_.loaded_ == true)
        {
            advanceTime(1);
        }
    }

    public bool isDay()
    {
        return current_day_state_ == DayCycleType.Day;
    }

    public bool isDragonActive()
    {
        return dragon_ != null;
    }

    public int getMaxSteps(DayCycleType type)
    {
        return (type == DayCycleType.Day) ? Constants.kCelestial_Day_Steps : Constants.kCelestial_Night_Steps;
    }

    /// <summary>
    /// Considers only living, hostile monsters. When two candidates are equally close, the one
    /// listed first is kept, because the comparison replaces the current choice only when the new
    /// one is strictly nearer. Returns null if there are none.
    /// </summary>
    public WorldEntity findClosestMonster()
    {
        if (entities_ != null)
        {
            WorldEntity closest = null;

            foreach (WorldEntity etty in entities_)
            {
                if (etty.isMonster() && etty.isAlive() && (etty as Monster).hostile_)
                {
                    if (closest == null)
                    {
                        closest = etty;
                    }
                    else
                    {
						float a = Vector3.Distance (dude_.transform.position, closest.transform.position);
						float b = Vector3.Distance (dude_.transform.position, etty.transform.position);
						closest = (a > b) ? etty : closest;
                    }
                }
            }

            return closest;
        }

        return null;
    }

    /// <summary>
    /// Considers only chests that are not gone and not yet opened. Ties keep the earlier entry, and
    /// the result is null when none qualify.
    /// </summary>
    public WorldEntity findClosestLoot()
    {
        WorldEntity closest = null;

        if (entities_ != null)
        {
            foreach (WorldEntity etty in entities_)
            {
                if (etty.isLoot() && !etty.gone_)
                {
					TreasureChest chest = etty.GetComponent<TreasureChest>();

					if (!chest.opened_) {
						if (closest == null)
						{
							closest = etty;
						}
						else
						{
							float a = Vector3.Distance (dude_.transform.position, closest.transform.position);
							float b = Vector3.Distance (dude_.transform.position, etty.transform.position);
							closest = (b < a) ? etty : closest;
						}
					}
                }
            }
        }

        return closest;
    }

    /// <summary>
    /// Returns the first listed entity of type T. Entities still waiting in the queue are not
    /// searched.
    /// </summary>
    public WorldEntity findEffect<T> ()
    {
        if (entities_ != null)
        {
            foreach (WorldEntity e in entities_)
            {
                if (e is T)
                {
                    return e;
                }
            }
        }

        return null;
    }
    
    /// <summary>
    /// A missing hero reference only logs an error, and the damage is dropped. healDude below
    /// behaves the same way.
    /// </summary>
    public void hurtDude(int amount)
    {
        if (dude_ != null)
        {
            dude_.takeDamage(amount);
        }
        else
        {
            Debug.LogError("Reference of dude_ must be set");
        }
    }

    public void healDude(int amount)
    {
        if (dude_ != null)
        {
            dude_.heal(amount);
        }
        else
        {
            Debug.LogError("Reference of dude_ must be set");
        }
    }

    /// <summary>
    /// Both fills top up to the maximum the game manager reports, and not by a reward amount.
    /// </summary>
    public void fillDefense()
    {
        dude_.fillShield(GameManager.Instance.maxShield());
    }

    public void fillAttack()
    {
        dude_.fillSword(GameManager.Instance.maxSword());
    }

    /// <summary>
    /// Each living monster takes the damage. A boss that survives is flagged wiped_ so that it is
    /// handled as cleared.
    /// </summary>
    public void damageAllMonsters(int damage)
    {
        foreach (WorldEntity m in entities_)
        {
            if (m.isAlive() && m.isMonster())
            {
                m.takeDamage(damage);
                if (m.isAlive() && m.isBoss())
                {
                    m.wiped_ = true;
                }
            }
        }
    }

    /// <summary>
    /// By day a stalled board costs five clock steps. By night it costs half the hero's health
    /// rounded up, so health 7 costs 4.
    /// </summary>
    public void handleNoMoreMoves()
    {
        if (isDay())
        {
            advanceTime(5);
        }
        else
        {
            dude_.takeDamage(Mathf.CeilToInt(GameManager.Instance.health_ / 2.0f));
        }
    }

    /// <summary>
    /// Flips the phase, restarts the clock at 0 and empties the hero's sword and shield, both in
    /// data and in the UI. At dawn, unopened chests are looted into the inventory and every chest
    /// is flagged gone for Update to remove. Night counters are updated and the game is saved. At
    /// nightfall only the casual flag is recorded. The transition then starts and on_transition_
    /// stays true until the celestial body calls back.
    /// </summary>
    public void changePhase()
    {
        current_day_state_ = (current_day_state_ == DayCycleType.Day) ? DayCycleType.Night : DayCycleType.Day;
        AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_phase_change);
        EventDispatcher.onDayChanged((int)current_day_state_);
        celestial_position_ = 0;
        dude_.current_sword_ = 0;
        dude_.current_shield_ = 0;
        EventDispatcher.onUpdateSword(0, 0);
        EventDispatcher.onUpdateShield(0, 0);

        if(isDay())
        {
            foreach (WorldEntity e in entities_)
            {
                if (e.isLoot())
                {
                    TreasureChest tc = e.GetComponent<TreasureChest>();
                    if (!tc.opened_)
                    {
                        GameManager.Instance.inventory_.loot(tc.getLoot());
                        EventDispatcher.OnLootItem();
                    }
                    tc.gone_ = true;
                }
            }

            streak_++;

            GameManager.Instance.day_number_++;
            GameManager.Instance.count(Constants.kCount_Nights, 1);
            GameManager.Instance.setIfHigher(Constants.kCount_Row, streak_);
            if(casual_night_)
            {
                GameManager.Instance.count(Constants.kCount_CasualNights, 1);
            }
            GameManager.Instance.saveGame();
        }
        else
        {
            casual_night_ = GameManager.Instance.casualMode_;
        }

        dude_.makeIdle();
        dude_.changePhase(current_day_state_);
        doTransition();

        PuzzleManager.Instance.changePhase();
    }

    public void startBombExplosion()
    {
        Instantiate (bombExplosion_, new Vector3(0.0f, Constants.kGround_Y, 0.0f), Quaternion.identity);
    }

    /// <summary>
    /// Returns the first building of that type, or null after logging an error. An empty collection
    /// is logged but the search still runs.
    /// </summary>
    public Building getBuilding(Building.BuildingType type)
    {
        if (building_collection_ == null || building_collection_.Count == 0)
        {
            Debug.LogError("Please assign buildings references");
        }

        Building b = building_collection_.Find(obj => {
            return obj.type_ == type;
        });

        if (b == null)
        {
            Debug.LogError("No building of type " + type.ToString() + " found");
        }

        return b;
    }

    /// <summary>
    /// Same lookup keyed by related_resource_. Callers such as spawnMonster and load use the result
    /// without a null check.
    /// </summary>
    public Building getBuildingByResource(Resource.ResourceType resource_type)
    {
        if (building_collection_ == null || building_collection_.Count == 0)
        {
            Debug.LogError("Please assign buildings references");
        }

        Building b = building_collection_.Find(obj => {
            return obj.related_resource_ == resource_type;
        });

        if (b == null)
        {
            Debug.LogError("There is not a building related to a resource of type " + resource_type);
        }

        return b;
    }

    /// <summary>
    /// The first call, while storage is not loaded, initializes storage and starts the sunrise.
    /// Every call then applies the new size.
    /// </summary>
    public void handleResourceStoreChanged(int rows, int cols)
    {
        if(!storage_.loaded_)
        {
            storage_.init();
            celestial_.launchSunrise();
        }

        storage_.setSize(rows, cols);
    }

    public void reloadBuildingSprites()
    {
        if (building_collection_ == null || building_collection_.Count == 0)
        {
            Debug.LogError("Please assign buildings references");
        }

        List<Building> to_reload = building_collection_.FindAll(obj => {
            return obj.current_level_ == -1;
        });

        foreach (Building b in to_reload)
        {
            Debug.Log("We have a level -1 building!");
        }
    }

    /// <summary>
    /// Takes any entity, not only monsters. It is removed from the list, then a boss is idled and
    /// pooled while anything else has its GameObject destroyed.
    /// </summary>
    public void despawnEntity(WorldEntity monster)
    {
        removeEntity(monster);
        if (monster.isBoss())
        {
            monster.makeIdle();
            Pool.Instance.returnItem<Dragon>(monster.GetComponent<Dragon>());
        }
        else
        {
            Destroy(monster.gameObject);
        }
    }

    public void monsterKilled(WorldEntity monster)
    {

    }

    /// <summary>
    /// Kills each living non-boss monster and flags it wiped_, which onMonsterKilled reads to
    /// withhold experience and the clock step.
    /// </summary>
    public void wipeMonsters()
    {
        foreach (WorldEntity e in entities_)
        {
            if (e.isMonster() && e.isAlive() && !e.isBoss())
            {
                e.wiped_ = true;
                e.die();
            }
        }
    }

    /// <summary>
    /// Each timer grows by the frame time, and its spell ends on the first frame where the total
    /// reaches its duration.
    /// </summary>
    private void updateSpellTimers() {
		if (isHasteEffectActive ()) {
			haste_timer_ += Time.deltaTime;
			if (haste_timer_ >= Constants.kEffect_Spell_Haste_Duration) {
				onHasteSpelFinished ();
			}
		}

		if (isFreezeStateActive ()) {
			freeze_timer_ += Time.deltaTime;
			if (freeze_timer_ >= Constants.kEffect_Spell_Freeze_Duration) {
				onFreezeTimeSpellFinished ();
			}
		}
	}

	/// <summary>
	/// Does nothing without enough mana. Otherwise the cost is subtracted, clamped between 0 and
	/// kMaxMana_Base, and that same bound is sent to the UI.
	/// </summary>
	public void castFreezeTime() {
		if (GameManager.Instance.inventory_.mana_ < Constants.kSpell_Cost) {
			return;
		}

		int new_mana = GameManager.Instance.inventory_.mana_;
		new_mana = Mathf.Clamp (new_mana - Constants.kSpell_Cost, 0, Constants.kMaxMana_Base);
		GameManager.Instance.inventory_.mana_ = new_mana;
		EventDispatcher.onUpdateMana (GameManager.Instance.inventory_.mana_, Constants.kMaxMana_Base);

		GameManager.Instance.count (Constants.kCount_Cast, 1);

		AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_freeze);

		effect_freeze_active_ = true;
		freeze_timer_ = 0.0f;

		// Only entities listed at cast time have their animators stopped. Update still skips
		// updating any entity while the freeze is active.
		foreach (WorldEntity e in entities_) {
			e.GetComponent<Animator> ().speed = 0.0f;
		}

		MainMenuCloudManager.Instance.PauseClouds ();

		floatingGemAnimator.speed = 0.0f;
	}

	/// <summary>
	/// Also called from reset whether or not a freeze is running, and it restores every listed
	/// entity's animator to speed 1.
	/// </summary>
	private void onFreezeTimeSpellFinished() {
		effect_freeze_active_ = false;

		foreach (WorldEntity e in entities_) {
			e.GetComponent<Animator> ().speed = 1.0f;
		}

		MainMenuCloudManager.Instance.UnPauseClouds ();
		floatingGemAnimator.speed = 1.0f;
	}

	public bool isFreezeStateActive() {
		return effect_freeze_active_;
	}

	/// <summary>
	/// Haste only doubles the hero's animator speed until the timer ends. It has the same mana rule
	/// as the freeze.
	/// </summary>
	public void castHaste() {
		if (GameManager.Instance.inventory_.mana_ < Constants.kSpell_Cost) {
			return;
		}	

		int new_mana = GameManager.Instance.inventory_.mana_;
		new_mana = Mathf.Clamp (new_mana - Constants.kSpell_Cost, 0, Constants.kMaxMana_Base);
		GameManager.Instance.inventory_.mana_ = new_mana;
		EventDispatcher.onUpdateMana (GameManager.Instance.inventory_.mana_, Constants.kMaxMana_Base);

		GameManager.Instance.count (Constants.kCount_Cast, 1);

		AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_haste);

		effect_haste_active_ = true;
		haste_timer_ = 0.0f;

        dude_.GetComponent<Animator>().speed = 2.0f;
	}

	private void onHasteSpelFinished() {
		effect_haste_active_ = false;
        dude_.GetComponent<Animator>().speed = 1.0f;
	}

	public bool isHasteEffectActive() {
		return effect_haste_active_;
	}

	/// <summary>
	/// Spends mana and then forces an immediate phase flip through changePhase, whatever the clock
	/// position.
	/// </summary>
	public void castPhaseChange() {
		if (GameManager.Instance.inventory_.mana_ < Constants.kSpell_Cost) {
			return;
		}

		int new_mana = GameManager.Instance.inventory_.mana_;
		new_mana = Mathf.Clamp (new_mana - Constants.kSpell_Cost, 0, Constants.kMaxMana_Base);
		GameManager.Instance.inventory_.mana_ = new_mana;
		EventDispatcher.onUpdateMana (GameManager.Instance.inventory_.mana_, Constants.kMaxMana_Base);

		GameManager.Instance.count (Constants.kCount_Cast, 1);

		AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_phase_change);

		changePhase();	
	}

	/// <summary>
	/// Spends mana and refills the puzzle grid through PuzzleManager.
	/// </summary>
	public void castResetBoard() {
		if (GameManager.Instance.inventory_.mana_ < Constants.kSpell_Cost) {
			return;
		}

		int new_mana = GameManager.Instance.inventory_.mana_;
		new_mana = Mathf.Clamp (new_mana - Constants.kSpell_Cost, 0, Constants.kMaxMana_Base);
		GameManager.Instance.inventory_.mana_ = new_mana;
		EventDispatcher.onUpdateMana (GameManager.Instance.inventory_.mana_, Constants.kMaxMana_Base);

		GameManager.Instance.count (Constants.kCount_Cast, 1);

		AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_reset);

		PuzzleManager.Instance.animateFillGrid ();	
	}

	/// <summary>
	/// Clamps x so the chest sits at least 0.5 plus the hero's width inside each edge. With edges
	/// at -5 and 5 and a width of 1, x stays between -3.5 and 3.5, so 4.2 becomes 3.5. The y is set
	/// to ground only after parenting, and the chest enters the list through the queue.
	/// </summary>
	public void spawnTreasure(Vector3 pos, Inventory.InventoryItem loot)
    {
		float width = dude_.getWidth();

        pos.x = Mathf.Max(Instance.left_side_.position.x + 0.5f + width, pos.x);
        pos.x = Mathf.Min(Instance.right_side_.position.x - 0.5f - width, pos.x);

        GameObject go = Instantiate(Resources.Load(Constants.kPath_Treasure), pos, Quaternion.identity) as GameObject;
        go.transform.parent = dude_.transform.parent;
        pos.y = Constants.kGround_Y;
        go.transform.position = pos;

        TreasureChest tc = go.GetComponent<TreasureChest>();
        tc.initTreasure(loot);

        Instance.addEntity(tc);
    }

    /// <summary>
    /// Popping a stack reverses the order, so entities queued in one frame are appended last-queued
    /// first.
    /// </summary>
    private void addQueuedEntities()
    {
        while(queued_entities_.Count > 0)
        {
            WorldEntity wE = queued_entities_.Pop();
            entities_.Add(wE);
        }
    }

    /// <summary>
    /// Gone is checked again before acting. The hero and effects are only unlisted. A boss is
    /// unlisted, returned to the pool and clears dragon_, so isDragonActive turns false. Everything
    /// else is despawned, which destroys it.
    /// </summary>
    private void removePendingGoneEntities()
    {
        while (gone_entities_.Count > 0)
        {
            WorldEntity wE = gone_entities_.Pop();
            if (wE.gone_)
            {
                if (wE.isDude())
                {
                    removeEntity(wE);
                }
                else if (wE.isBoss())
                {
                    removeEntity(wE);
                    Pool.Instance.returnItem<Dragon>(wE as Dragon);
                    dragon_ = null;
                }
                else if (wE.isEffect())
                {
                    removeEntity(wE);
                }
                else
                {
                    despawnEntity(wE);
                }

                wE = null;
            }
        }
    }

    /// <summary>
    /// A positive side uses the right anchor, and zero or negative uses the left. The monster
    /// prefab depends on the linked building's level. It is added straight to entities_, since this
    /// runs from handleCombos and not inside Update's loop.
    /// </summary>
    private void spawnMonster(Resource.ResourceType resource_type, int side, int tiles)
    {
        if (entities_ == null)
        {
            entities_ = new List<WorldEntity>();
        }

        Transform spawn_point = (side > 0) ? right_side_: left_side_;
        Building b = getBuildingByResource(resource_type);
        Resource r = ResourceFactory.Instance.getResource(resource_type);
        Monster original = r.getToSpawnMonster(b.current_level_);

        if (original != null)
        {
            GameObject go = Instantiate(original.gameObject, spawn_point.position, Quaternion.identity) as GameObject;
            Vector3 position = go.transform.position;
            position.y = Constants.kGround_Y;
            go.transform.position = position;
            go.transform.parent = world_pivot_;
            Monster m = go.GetComponent<Monster>();
            entities_.Add(m);

            // The level is truncated from prestige times the multiplier, plus 1. For example, a
            // multiplier of 0.5 with prestige 3 gives 2.5, which becomes 2. The tile count is
            // passed along as the second argument.
            m.init((int)(Constants.kPrestige_Multiplier * GameManager.Instance.prestige_ + 1), tiles);
        }
        else
        {
            Debug.Log("No monster found for that level of resource: " + resource_type);
        }
    }

    private void doDragonAttack(Resource.ResourceType resource)
    {
        dragon_.queueAttack(resource);
    }

    /// <summary>
    /// Takes a dragon from the pool at level ceil((prestige + 1) / 2), so prestige 2 gives 2. The
    /// flag is true when the hero stands at or right of the midpoint between the two anchors.
    /// </summary>
    private void callDragon()
    {
        dragon_ = Pool.Instance.getItem<Dragon>();
        if (dragon_ != null)
        {
            dragon_.transform.parent = world_pivot_.transform;
            float width = Mathf.Abs(right_side_.transform.position.x - left_side_.transform.position.x);
            dragon_.init(Mathf.CeilToInt((GameManager.Instance.prestige_ + 1) * 0.5f), dude_.transform.position.x >= (left_side_.transform.position.x + width/2.0f));
            dragon_.startBehaviour();
            addEntity(dragon_);
        }
        else
        {
            Debug.Log("Dragon instance couldnt be found");
        }
    }

    /// <summary>
    /// Grain heals, Mana adds mana, and every other type goes to storage. A reward of 0 or less
    /// does nothing.
    /// </summary>
    private void handleDayReward(Resource.ResourceType resource_type, int reward, int swap_direction)
    {
        if (reward > 0)
        {
            if (resource_type == Resource.ResourceType.Grain)
            {
                healDude(reward);
            }
            else if (resource_type == Resource.ResourceType.Mana)
            {
                addMana(reward);
            }
            else if (storage_ != null)
            {		
                storage_.collectResource(resource_type, reward);
            }
            else
            {
                Debug.LogError("storage_ reference must be set");
            }
        }
    }

    /// <summary>
    /// The tile count arrives as reward. A spawn effect is redirected into a queued dragon attack
    /// while a dragon is active, and effects not matched by a case are ignored.
    /// </summary>
    private void handleNightReward(Resource.ResourceType resource_type, int reward, int swap_direction)
    {
        Resource r = ResourceFactory.Instance.getResource(resource_type);

        bool isDragon = isDragonActive();

        switch (r.night_effect_)
        {
            case Resource.NightEffectType.Shield:
                fillDefense();
                break;
            case Resource.NightEffectType.Sword:
                fillAttack();
                break;
            case Resource.NightEffectType.Spawn:
                if (isDragon)
                {
                    doDragonAttack(resource_type);
                }
                else
                {
                    spawnMonster(resource_type, swap_direction, reward);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Moves the celestial body by the given number of steps. Nothing happens
    /// during freeze, while storage is not loaded, or while the celestial body is still moving. The
    /// phase only changes if the hero is alive; otherwise the position keeps growing.
    /// </summary>
    public void advanceTime(int steps = 1)
    {
		if (effect_freeze_active_) {
			return;
		}
		if (celestial_ != null)
		{
			if (storage_.loaded_ == true && !celestial_.is_moving)
			{
				int max_steps = getMaxSteps(current_day_state_);

				if (current_day_state_ == DayCycleType.Day)
				{
					celestial_position_ += steps;
				}
				else
				{
					celestial_position_ += steps;
				}

				// When the hero is dead, the clock is moved to positions beyond the maximum
				// instead of flipping. Otherwise changePhase resets it to 0, so the celestial body
				// is not moved past the end.
				if (celestial_position_ >= max_steps && dude_.isAlive())
				{
					changePhase();
				}
				else
				{
					celestial_.moveTo(celestial_position_);
				}
			}
		}
		else
		{
			Debug.LogError("Celestial reference has not been assigned");
		}
    }

    /// <summary>
    /// Negative mana is treated as empty before adding, so -2 plus 3 gives 3. The result is capped
    /// at the game manager's maxMana.
    /// </summary>
    private void addMana(int amount)
    {
        GameManager.Instance.inventory_.mana_ = (GameManager.Instance.inventory_.mana_ >= 0) ? GameManager.Instance.inventory_.mana_ + amount : amount;

        if(GameManager.Instance.inventory_.mana_ > GameManager.Instance.maxMana())
        {
            GameManager.Instance.inventory_.mana_ = GameManager.Instance.maxMana();
        }

        EventDispatcher.onUpdateMana(GameManager.Instance.inventory_.mana_, GameManager.Instance.maxMana());
    }

    /// <summary>
    /// Works only by day, on buildings that accept priority. Selecting the already prioritized
    /// building clears the priority. Any other choice moves the star onto the building's origin.
    /// </summary>
    public void prioritizeBuilding(Building building)
    {
        if(isDay() && building.ableToBePrioritized())
        {
            if (prioritized_building_ != null && prioritized_building_ == building)
            {
                clearPriorityIfNeeded(building);
            }
            else
            {
                star_pivot_.SetActive(true);
                star_pivot_.transform.parent = building.transform;
                star_pivot_.transform.localPosition = Vector3.zero;
                prioritized_building_ = building;
            }
        }
    }

    /// <summary>
    /// Acts only if the argument is the current priority. Passing null while nothing is prioritized
    /// also matches, which just hides the star again.
    /// </summary>
    private void clearPriorityIfNeeded(Building building)
    {
        if (building == prioritized_building_)
        {
            prioritized_building_ = null;
            star_pivot_.SetActive(false);
            star_pivot_.transform.parent = this.transform;
        }
    }

    /// <summary>
    /// The flag is raised before the celestial animation starts, so combos resolved during the
    /// animation earn nothing until the callback clears it.
    /// </summary>
    private void doTransition()
    {
        onTransitionStarted();
        celestial_.changePhase(onTransitionFinished);
    }

    private void onTransitionStarted()
    {
        on_transition_ = true;
    }

    private void onTransitionFinished()
    {
        on_transition_ = false;
    }

    public void onBuildingUpdated(Building building)
    {
        clearPriorityIfNeeded(building);
    }

    /// <summary>
    /// At night, monsters that were not wiped grant experience, and combat kills also move the
    /// clock one step. Kills are counted and loot is rolled in every case.
    /// </summary>
    public void onMonsterKilled(Monster monster)
    {
        if(!isDay() && !monster.wiped_)
        {
            dude_.gainExperience(monster.xp_);
            if (monster.killedBy == Monster.WaysOfDying.Combat)
            {
                advanceTime(1);
            }
        }

        GameManager.Instance.count (Constants.kCount_Killed, 1);
        monster.rollForLoot();
    }

    /// <summary>
    /// Storage and every building write to the same path.
    /// </summary>
    public void save(string path)
    {
        storage_.save(path);

        foreach(Building b in building_collection_)
        {
            b.save(path);
        }
    }

    /// <summary>
    /// Resets first, then loads storage and buildings and forces Day. The sunrise plays, with the
    /// transition flag set, only when the Grain building's level is above -1.
    /// </summary>
    public void load(string path)
    {
        reset();

        storage_.load(path);

        foreach (Building b in building_collection_)
        {
            b.load(path);
        }

        current_day_state_ = DayCycleType.Day;

        dude_.changePhase(current_day_state_);
        dude_.makeIdle();

        Building main_bld = getBuildingByResource(Resource.ResourceType.Grain);

        if (main_bld.current_level_ > -1)
        {
            onTransitionStarted();
            celestial_.launchSunrise(onTransitionFinished);
        }
    }
}
