/*
 * Base for all enemies. Health and damage scale with a multiplier and are halved, rounding up, in
 * casual mode, and a health bar is scaled horizontally to show remaining health. Each hit records
 * how the monster was hurt and starts a coroutine that eases the bar toward the new value. Loot
 * drops on a roll whose chance grows with the number of tiles the monster was initialized with.
 */
using UnityEngine;
using LFG_50;
using System.Collections;

public class Monster : WorldEntity
{
	#region === VARIABLES ===
    public enum WaysOfDying
    {
        Unknown,
        Combat,
        Bomb
    }

    public enum MonsterType 
    {
        Demon,
        Dragon,
        EarthElemental,
        FireElemental,
        HauntedArmour,
        Imp,
        Lich,
        LizardMan,
        Rat,
        Skeleton,
        Spider,
        Warlock,
        WaterElemental,
        Zombie
    }

    [System.NonSerialized]
    public bool hostile_ = true;

    public MonsterType type_        ;
    public int         base_health_ ;
    public int         base_damage_ ;

    public float base_arrow_speed_;
    public bool magic_projectiles_;

    public int	xp_;
	public float range_;
    public GameObject healthBar;
    public GameObject barParent;
    public WaysOfDying killedBy;
    /// <summary>
    /// Chance per tile; shouldDropLoot multiplies it by the tile count.
    /// </summary>
    public float dropChance = 0.15f;

    public bool is_normal_arrow_ = true;
    public bool obey_parabola_   = true;

    [HideInInspector]
    public float currentHP;
    [HideInInspector]
    public float targetHP;

	/// <summary>
	/// Prevents a second bar coroutine from starting. While one runs, new hits only move targetHP.
	/// </summary>
	private bool coroutineHPRunning;
    private float hpUpdateSpeed = 3f;
    /// <summary>
    /// Accumulated offset from currentHP that the bar shows while easing.
    /// </summary>
    private float hpUpdatePerFrame;

    private int multiplier_ = 1;
    private int number_of_tiles_ = 3;
	#endregion

	#region === INITIALIZATION ===
    /// <summary>
    /// Static, so every monster shares one full bar width, and each init overwrites it from the
    /// bar's current scale.
    /// </summary>
    private static float healthBar_size = 0;

    public virtual void init(int multiplier, int num_of_tiles = 3)
    {
        this.multiplier_ = multiplier;
        this.number_of_tiles_ = num_of_tiles;

        hp = this.getMaxHealth();
        currentHP = hp;
        healthBar_size = healthBar.transform.localScale.x;
		int baseHealthLocal = base_health_;
		if (GameManager.Instance.casualMode_ == true) {
			// Casual mode halves health rounding up, as getMaxHealth does. With base 5, the bar
			// divides by 3 while health is 3.
			baseHealthLocal = Mathf.CeilToInt(base_health_/2.0f);
		}
		// Bar width is hp divided by base health and by the multiplier, so a fresh non-casual
		// monster gets a full bar: 20 hp with base 10 and multiplier 2 gives 2 / 2, which is the
		// full size. The Max with 1 guards against a base health of 0.
		healthBar.transform.localScale = new Vector3(
        Mathf.Max(((float)hp / (float)Mathf.Max(baseHealthLocal, 1)), 0f)*healthBar_size / this.multiplier_
        , healthBar.transform.localScale.y, healthBar.transform.localScale.z);
    }
    public override int getMaxHealth()
    {
        int maxHealth = (this.base_health_ * this.multiplier_);
        if (GameManager.Instance.casualMode_ == true) {
            // Rounds up: 7 becomes 4.
            maxHealth = Mathf.CeilToInt(maxHealth / 2.0f);
        }
        return maxHealth;
    }
    public override int getDamage(){
        int damage = (this.multiplier_ * this.base_damage_);
        if (GameManager.Instance.casualMode_ == true) {
            damage = Mathf.CeilToInt(damage / 2.0f);
        }
        return damage;
    }
	#endregion

	#region === PROPERTIES ===
    public override void takeDamage(int damage, WorldEntity damager)
    {
		// Hidden monsters ignore damage entirely.
		if (!hidden_)
		{
          
            // A null damager is recorded as a bomb kill; any other damager counts as combat.
            killedBy = damager == null ? WaysOfDying.Bomb: WaysOfDying.Combat;
            base.takeDamage(damage, damager);

            if (barParent != null)
            {
                barParent.transform.localEulerAngles = new Vector3(barParent.transform.localEulerAngles.x, barParent.transform.parent.transform.localEulerAngles.y, barParent.transform.localEulerAngles.z);
            }
			int baseHealthLocal = base_health_;
			if (GameManager.Instance.casualMode_ == true) {
				baseHealthLocal = Mathf.CeilToInt(base_health_/2.0f);
			}

			if (healthBar != null)
				OnHPBarModified( hp, baseHealthLocal);
		}
    }

	#endregion

	#region === COMBAT ===

	private void OnHPBarModified(float newHp, float currentMaxHealth)
	{
		// save target HP and run the coroutine only once
		targetHP = newHp;
		// If a coroutine is already running, it picks up the new targetHP. The bar is not animated
		// while the monster is inactive or the dude is dead.
		if(!coroutineHPRunning 
			&& this.isActiveAndEnabled 
			&& WorldManager.Instance.dude_.isAlive())
			StartCoroutine(UpdateHPBarCorroutine(currentMaxHealth));
	}

	IEnumerator UpdateHPBarCorroutine(float currentMaxHealth)
	{
		coroutineHPRunning = true;
        
        while (targetHP != currentHP)
        {
            float hpDiff = targetHP - currentHP;

            // The step grows each frame by the remaining gap times 3, so the bar starts slowly and
            // speeds up. currentHP only changes when the shown value would pass the target; it
            // then snaps to the target, which ends the loop.
            hpUpdatePerFrame += hpDiff * hpUpdateSpeed * Time.deltaTime;

            if (hpDiff > 0)
            {
                if ((currentHP + hpUpdatePerFrame) > targetHP)
                {
                    hpUpdatePerFrame = 0;
                    currentHP = targetHP;
                }
            }
            else if ((currentHP + hpUpdatePerFrame) < targetHP)
            {
                hpUpdatePerFrame = 0;
                currentHP = targetHP;
            }

            updateHPBar(currentHP + hpUpdatePerFrame, currentMaxHealth);
            // Waits for the physics step, so the easing advances once per fixed update.
            yield return new WaitForFixedUpdate();
        }

        hpUpdatePerFrame = 0;
        coroutineHPRunning = false;
	}

	private void updateHPBar(float newHp, float currentMaxHealth)
	{
		// Uses the same formula as init, so easing ends at the width a fresh init would give for
		// that health.
		healthBar.transform.localScale = 
            new Vector3(Mathf.Max((newHp / currentMaxHealth), 0f)*healthBar_size / this.multiplier_, 
                         healthBar.transform.localScale.y, 
                         healthBar.transform.localScale.z);
	}
    public void updateHealthBarRotation()
    {
        barParent.transform.localEulerAngles = new Vector3(barParent.transform.localEulerAngles.x, barParent.transform.parent.transform.localEulerAngles.y, barParent.transform.localEulerAngles.z);
    }
    /// <summary>
    /// Rolls for loot and spawns treasure if success.
    /// </summary>
    public void rollForLoot()
    {
        if (this.shouldDropLoot())
        {
            WorldManager.Instance.spawnTreasure(this.transform.position, this.getLoot());
        }
    }
	#endregion

	#region === UTILITIES ===
    public virtual bool shouldDropLoot()
    {
        // Reduces to dropChance times the tile count: 0.15 with 3 tiles gives 0.45, and 5 tiles
        // give 0.75. From 7 tiles the chance exceeds 1, so loot always drops.
        float chance = 
            this.dropChance* 3 * /* 3 Tile base game  */
            1.0f/* This is in case i want pre-drop next level.*/
            + ( this.dropChance * (this.number_of_tiles_-3));/* Each extra tile increases the drop chance.*/
        float roll = UnityEngine.Random.value;
        return roll < chance;
    }
    public virtual Inventory.InventoryItem getLoot()
    {
        // The base monster yields no item; an override in a subclass decides the treasure.
        return Inventory.InventoryItem.None;
    }
	#endregion
}
