/*
 * Drives the player character. While thinking is enabled, each idle decision picks one AI action:
 * at night it fights the closest monster or collects loot, and by day it carries full storage
 * blocks to buildings or raises a building that is ready. Health, experience and level live on
 * GameManager, while the shield and sword use counters live here, and every change is announced
 * through EventDispatcher so displays can update. Actions are components added to this GameObject,
 * so any candidate that is built and then dropped is destroyed before returning.
 */
using UnityEngine;
using LFG_50;

public class Dude : WorldEntity
{
	#region === VARIABLES ===
	[System.NonSerialized]
	public int current_shield_;
	[System.NonSerialized]
	public int current_sword_;
	/// <summary>
	/// Gates updateEntity. It stays false until startBehaviour, fastStartBehaviour or
	/// onEnableThinking turns it on, and resetBehaviour turns it off.
	/// </summary>
	bool  enable_thinking_ = false;
	
	public GameObject levelUp;
	public GameObject blockPivot;
    /// <summary>
    /// Highest level gainExperience allows. At this level, surplus experience is held just below
    /// the next threshold.
    /// </summary>
    private const int MAX_LEVEL = 26;
	#endregion

	#region === INITIALIZATION ===
    public override void Awake()
    {
        base.Awake();
		
        this.current_shield_ = 0;
        this.current_sword_ = 0;
    }
	public void  LateUpdate(){
		// Runs after the frame's updates so the level-up display always faces the same way as the
		// dude.
		this.levelUp.transform.localRotation=this.transform.localRotation;
	}
	
    /// <summary>
    /// Handle AI decisions while running.
    /// </summary>
    public override void updateEntity()
    {
        // Without this flag the base update, and with it the AI, does not run at all.
        if (this.enable_thinking_)
		{
			base.updateEntity();
		}
    }
    #endregion

    #region === BEHAVIOUR ===
    public void resetBehaviour()
    {
        this.enable_thinking_ = false;
        this.gone_            = false;
        this.paused_          = false;
		this.makeIdle();
        animator_.SetTrigger(Constants.kParam_Reset);
    }
    public void startBehaviour()
    {
        // Places the dude beyond the right side while keeping its height: with the right side at x
        // 5, the dude starts at x 6.
        this.transform.localPosition = new Vector3(WorldManager.Instance.right_side_.transform.position.x * 1.2f, this.transform.localPosition.y, 0);
        this.enable_thinking_        = true;
		this.animator_.SetTrigger(Constants.kParam_FastStart);
    }
	public void fastStartBehaviour(){
		this.enable_thinking_        = true;
		this.animator_.SetTrigger(Constants.kParam_FastStart);
	}
    public override void pause()
    {
        base.pause();
		this.makeIdle();
    }

    #endregion

    #region === PROPERTIES ===
    /// <summary>
    /// Takes damage without dealing damage back.
    /// </summary>
    public override void takeDamage(int damage, WorldEntity damager=null)
    {
        // A dead dude takes no further damage. The damager argument is not used.
        if (GameManager.Instance.health_ > 0)
        {
            FreezeEffect freeze_effect = WorldManager.Instance.findEffect<FreezeEffect>() as FreezeEffect;
            if (freeze_effect != null)
            {//damage reduced by half when in ice world
                // Integer halving rounds down: 5 damage becomes 2.
                damage = damage / 2;
            }
            if (current_shield_ > 0)
            {/// Damage protected by shield first.
                // The shield absorbs up to its remaining points: shield 3 against 5 damage leaves
                // the shield at 0 and lets 2 through to health.
                int pr_damage = damage > current_shield_ ? current_shield_ : damage;
                fillShield(current_shield_ - pr_damage);
                damage -= pr_damage;
            }
            GameManager.Instance.health_ -= damage;
            // Health is clamped at 0 so the life display never shows a negative value.
            GameManager.Instance.health_ = GameManager.Instance.health_ < 0 ? 0 : GameManager.Instance.health_;
            EventDispatcher.onUpdateLife(GameManager.Instance.health_, GameManager.Instance.maxHealth());

			// On the hit that empties health the dude is only idled. The death action itself is
			// chosen by the next getActivity.
			if (GameManager.Instance.health_ <= 0) {
				makeIdle();
				GameManager.Instance.playDayAudio ();
			}
        }
    }
    /// <summary>
    /// Determine amount of damage dealt in combat.
    /// </summary>
    public override int getDamage()
    {
        // Levels 1 to 6 give a bonus of 1. From level 7 the bonus is (level - 1) / 3 with integer
        // division, so level 7 gives 2 and level 10 gives 3.
        int bonus = (GameManager.Instance.level_ < 7) 
                  ? 1 : Mathf.FloorToInt((GameManager.Instance.level_ - 1) / 3);
        bonus = bonus * Constants.kDebug_DudeAttackMultiplier;

        if (this.hasSword())
        {// Swords have limited uses based on upgrade level of stone castle.
            // Each hit with a sword uses one charge, and the last charge still adds sword damage
            // to this hit.
            fillSword(current_sword_ - 1);
            return GameManager.Instance.swordDamage() + bonus;
        }
        else return bonus;
    }
    /// <summary>
    /// Banked loot are converted into life.
    /// </summary>
    public void heal(int amount)
    {
        int new_health = GameManager.Instance.health_ + amount;
        // Clamped to max health, so healing beyond the cap is lost.
        new_health = new_health > GameManager.Instance.maxHealth() ? GameManager.Instance.maxHealth() : new_health;
        GameManager.Instance.health_  = new_health;
        EventDispatcher.onUpdateLife(GameManager.Instance.health_, GameManager.Instance.maxHealth());
    }
    /// <summary>
    /// Updates xp and handles level up.
    /// </summary>
    public void gainExperience(int amount=0)
    {
        try
        {
            // checked makes an int overflow throw so it can be caught below instead of wrapping to
            // a negative value.
            GameManager.Instance.xp_ = checked(GameManager.Instance.xp_ + amount);
        }
        catch (System.OverflowException)
        {
            Debug.Log("OverflowException: The player had so much xp that the he forgot it.");
            GameManager.Instance.xp_ = 0;
        }

        // Loops so that a large gain can raise several levels in one call, with each level
        // subtracting its own threshold.
        while (GameManager.Instance.xp_ >= this.expToLevel())
        {
            if (GameManager.Instance.level_ >= MAX_LEVEL)
            {
                // At the cap, pinning xp one below the threshold ends the loop.
                GameManager.Instance.xp_ = this.expToLevel() - 1;
            }
            else
            {
                GameManager.Instance.xp_ -= this.expToLevel();
                GameManager.Instance.level_++;
                GameManager.Instance.count(Constants.kCount_Level, GameManager.Instance.level_);
                // Each level up fully restores health to the new maximum.
                GameManager.Instance.health_ = GameManager.Instance.maxHealth();
                EventDispatcher.onUpdateLife(GameManager.Instance.health_, GameManager.Instance.health_);
                AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_levelup);
                /// Show levelup animation.
                this.levelUp.SetActive(true);
                // Invoke calls the method by name, so renaming deactivateLevelUp would stop the
                // display from hiding without any error.
                this.Invoke("deactivateLevelUp", 3.0f);
            }
        }
        EventDispatcher.onUpdateExp(GameManager.Instance.xp_);
    }
    public void deactivateLevelUp()
    {
        this.levelUp.SetActive(false);
    }

    public override bool isAlive()
    {
        // Alive is read from the shared GameManager health, not from this entity's own hit points.
        return GameManager.Instance.health_ > 0;
    }

    public void doSlide(bool flip)
    {
        this.makeIdle();
        this.current_AI_Activity_ = this.displaySlideAction(flip);
    }

    public override bool hasSword()
    {
        return this.current_sword_ > 0;
    }

    public override float getSpeed()
    {
        float speed = base_speed_ * Constants.kDebug_ActorSpeed_Mulplier;
        // Haste halves the divisor, so a hasted dude moves at twice the normal speed.
        return WorldManager.Instance.isHasteEffectActive() ? speed / 2 : speed / 4;
    }
    #endregion

    #region === Thinking ===
    public override bool think()
    {
        if (this.isIdle()
         && this.current_AI_Activity_ == null)
        {
            AI_Action current_activity = this.getActivity();
            if (current_activity != null)
            {
                this.current_AI_Activity_ = current_activity;
                return true;
            }
        }
        return false;
    }
    public override void changeState(WorldEntity.EntityState new_state)
    {
        base.changeState(new_state);
        switch (new_state)
        {
            case WorldEntity.EntityState.Idle:
                animator_.SetBool(Constants.kParam_Building,    false);
                animator_.SetBool(Constants.kParam_CarryBlock, false);
                animator_.SetBool(Constants.kParam_Looting,     false);
                break;
            case WorldEntity.EntityState.Building:
                // Building, carrying and looting first pass through Idle to clear all three
                // animator flags, so only one of them is set at a time. The final assignment then
                // overwrites the Idle state left by that recursion.
                this.changeState(WorldEntity.EntityState.Idle);
                animator_.SetBool(Constants.kParam_Building, true);
                break;
            case WorldEntity.EntityState.CarryBlock:
                this.changeState(WorldEntity.EntityState.Idle);
                animator_.SetBool(Constants.kParam_CarryBlock, true);
                break;
            case WorldEntity.EntityState.Looting:
                this.changeState(WorldEntity.EntityState.Idle);
                animator_.SetBool(Constants.kParam_Looting, true);
                break;
            default:
                break;
        }
        this.current_state_ = new_state;
    }

    /// <summary>
    /// Called by external signal to own state machine.
    /// </summary>
    public void changePhase(WorldManager.DayCycleType new_time)
    {
        // The animator tracks day and night through a single IsDay flag.
        animator_.SetBool(Constants.kParam_IsDay, new_time == WorldManager.DayCycleType.Day);
    }

    /// <summary>
    /// Handles visuals on sword activation.
    /// Sword looks depend on the stone castle level.
    /// </summary>
    public void fillSword(int amount)
    {
        int act_lvl = 1;
        // Sword looks follow the stone building's level: below 2 gives tier 1, 2 to 4 gives tier
        // 2, and 5 or more gives tier 3. For example, level 3 shows tier 2.
        Building castle = WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Stone);
        int level = castle.current_level_;
        if (level < 2)
        {
            act_lvl = 1;
        }
        else if (level < 5)
        {
            act_lvl = 2;
        }
        else
        {
            act_lvl = 3;
        }
        this.current_sword_ = amount;
        animator_.SetInteger(Constants.kParam_SwordLevel, act_lvl);
        // A count of 0 hides the sword.
        animator_.SetBool(Constants.kParam_HasSword, amount > 0);
        EventDispatcher.onUpdateSword(current_sword_, GameManager.Instance.maxSword());
    }
    /// <summary>
    /// Handles visuals on shield activation.
    /// </summary>
    public void fillShield(int amount)
    {
        current_shield_ = amount;
        EventDispatcher.onUpdateShield(current_shield_, GameManager.Instance.maxShield());
    }
    /// <summary>
    /// Calculates xp required by dude to level up
    /// xp = 40*N^2;
    /// </summary>
    /// <returns>exp amount required to level up. </returns>
    private int expToLevel()
    {
        // Pow is truncated to an int before it is multiplied by the base.
        return Constants.kLevelProgression_Base*(int)Mathf.Pow(GameManager.Instance.level_, Constants.kLevelprogression_Exponent);
    }
    /// <summary>
    /// Returns idle state from current state machine.
    /// </summary>
    private bool isIdle()
    {
        return this.current_state_ == EntityState.Idle;
    }
    /// <summary>
    /// Returns the AI activity that the dude will perform.
    /// It also selects the target entity the activity will use.
    /// </summary>
    protected AI_Action getActivity()
    {
        // Death takes precedence over every other choice.
        if (GameManager.Instance.health_ <= 0)
        {
            return this.displayDieAction();
        }

        if (!WorldManager.Instance.isDay())
        {
            WorldEntity monster_target = WorldManager.Instance.findClosestMonster();
            if (monster_target != null
               && this.attackRange(monster_target))
            {
                return this.displayAttack(monster_target);
            }
            // The dude only walks to a monster that is at least 0.5 inside both world edges, so it
            // does not chase one standing at the border.
            if (monster_target != null
               && monster_target.transform.position.x - WorldManager.Instance.left_side_.position.x >= .5f
               && WorldManager.Instance.right_side_.position.x - monster_target.transform.position.x >= .5f)
            {
                return this.displayMoveToAction(monster_target);
            }

            WorldEntity loot_target = WorldManager.Instance.findClosestLoot();
            // Loot counts as reached within 0.01 on x. Otherwise the dude first walks to it.
            if (loot_target != null
               && Mathf.Abs(loot_target.transform.position.x - transform.position.x ) < .01f
               )
            {
                return this.displayGetLootAction(loot_target);
            }
            if ( loot_target != null)
            {
                return this.displayMoveToAction(loot_target);
            }
        }
        else
        {
            {
                // raise_building holds the best candidate so far. max_prio and max_amount start at
                // -1, meaning no candidate yet.
                AI_Action raise_building = null;
                int max_prio = -1;
                int max_amount = -1;
				
				AI_Action carry_block = null;
				
				// The prioritized building is served first. Every full, still present block of a
				// type its next level still needs creates a carry action, and each later match
				// destroys the previous one, so the last matching block in storage wins.
				if (WorldManager.Instance.prioritized_building_ != null) {
					foreach (var block in WorldManager.Instance.storage_.block_storage_) {
						BuildingLevel next_level = WorldManager.Instance.prioritized_building_.getNextLevel();
						if (!block.gone_ && block.spaceLeft() == 0 && next_level.getCost (block.resource_type_) > 0) {
							if (carry_block != null)
								carry_block.destroyAction();
							carry_block = this.gameObject.AddComponent<AI_MoveBlock>();
							(carry_block as AI_MoveBlock).initAction(block, WorldManager.Instance.prioritized_building_);
						}
					}
				}
	            //check for raising the level of buildings
	            foreach(Building.BuildingType type in System.Enum.GetValues(typeof(Building.BuildingType))){
	                Building building = WorldManager.Instance.getBuilding(type);
	                // A building ready to upgrade wins immediately, and whichever candidate
	                // component exists is destroyed first.
	                if (building.readyToUpgrade())
	                {
						if (carry_block != null){
							// Raising a ready building wins over carrying. The unused carry
							// or move component is destroyed so it doesn't stay attached.
							carry_block.destroyAction();
						} else if (raise_building != null){
							raise_building.destroyAction();
						}
	                    return this.displayRaiseAction(building);
	                }
					
	                //Not ready to be raised, bring what the building needs.
					
					/// Check if there's a stone in storage.					
					if (carry_block != null) {
						// While a carry for the prioritized building is pending, no other building
						// is searched for blocks, though later buildings are still checked for
						// readiness.
						raise_building = carry_block;
					} else{
						if (!building.isBuilt())
						{
							foreach (var block in WorldManager.Instance.storage_.block_storage_)
							{
								if (!block.gone_ && block.spaceLeft() == 0)
								{
									BuildingLevel level = building.getNextLevel();
									int cost_of_block = level.getCost(block.resource_type_);
									// A candidate is accepted when nothing is chosen yet, when its
									// level has a lower priority value, or, at equal priority,
									// when the block covers more of the cost. Example: priority 2
									// costing 3 is taken, then priority 2 costing 5 replaces it,
									// then priority 1 replaces that, while priority 3 is rejected.
									bool valid   = ( (max_prio == -1 || level.priority_ < max_prio)
												   ||(level.priority_ == max_prio && ( max_amount == -1 || cost_of_block > max_amount)));
									if (cost_of_block > 0 && valid)
									{
										if (raise_building != null)
										{
											// The replaced candidate's component is destroyed so
											// only the chosen action stays attached.
											raise_building.destroyAction();
										}
										/// Move towards the block in the storage.
										AI_MoveBlock move_block = this.gameObject.AddComponent<AI_MoveBlock>();
										move_block.initAction(block, building);
										//Building Carry Support for different levels
										max_prio    = level.priority_;
										max_amount  = cost_of_block;
										raise_building = move_block;
									}
								}
							}
						}
					}
				}
                // May be null when no building needs any stored block.
                return raise_building;
            }
        }
        // Reached at night when no monster or loot qualifies, so the dude stays idle.
        return null;
    }

    /// <summary>
    /// Returns AI that moves then loots target.
    /// </summary>
    private AI_Action displayGetLootAction(WorldEntity target)
    {
        AI_GetLoot get_loot_ai = this.gameObject.AddComponent<AI_GetLoot>();
        get_loot_ai.initAction(target);
        return get_loot_ai;
    }
    /// <summary>
    /// Handles die state.
    /// Will terminate the current activity before calling the AI activity.
    /// </summary>
    private AI_Action displayDieAction()
    {
        // Terminates whatever is running so it cannot act after death.
        if (this.current_AI_Activity_ != null)
        {
            this.current_AI_Activity_.terminateAction();
        }
        AI_Die die_ai = this.gameObject.AddComponent<AI_Die>();
        die_ai.initAction(this);
        return die_ai;
    }
    /// <summary>
    /// Handles the raise building ai.
    /// </summary>
    private AI_Action displayRaiseAction(Building building)
    {
        AI_RaiseBuilding raise_ai = this.gameObject.AddComponent<AI_RaiseBuilding>();
        raise_ai.initAction(building);
        return raise_ai;
    }

	private AI_Action displaySlideAction(bool flip){
		AI_Slide slideAI = this.gameObject.AddComponent<AI_Slide>();
		slideAI.initAction(flip);
		return slideAI;
	}

    public void onEnableThinking()
    {
        this.enable_thinking_ = true;
    }
    public void onEventCallback(string callback_name)
    {
		AudioManager.Instance.play( AudioManager.Channel.Sound, AudioManager.Instance.fx_player_blunt_hit );
        // Plays the hit sound, then calls the named method on every script of this GameObject
        // through SendMessage.
        this.SendMessage(callback_name);
    }
	public void onHammer() {
		AudioManager.Instance.play( AudioManager.Channel.Sound, AudioManager.Instance.fx_hammer );
	}
	#endregion
}
