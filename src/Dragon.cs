/*
 * A boss monster that starts by landing and then, each time it is idle and alive with no running
 * activity, picks its next move. A queued special attack comes first; otherwise it bites when the
 * dude is in range or shoots a fireball when not. Special attacks are queued from resource choices
 * through queueAttack and consumed one per decision, in order. Every move is an AI component added
 * to the dragon's GameObject and stored in current_AI_Activity_, and changeState fires the
 * matching animator trigger.
 */
using UnityEngine;
using LFG_50;
using System.Collections;
using System.Collections.Generic;

public class Dragon : Monster
{
	#region === VARIABLES ===
    public enum AttackType
    {
        WingBuffet,
        IceBeam,
        FireBlast
    }

    [System.NonSerialized]
    public bool flip_;
    public int hardness_;

    public GameObject healthBack;

    [SerializeField]private Queue<AttackType> attack_queue_;    // Determines what attacks are next.
	#endregion

	#region === INITIALIZATION ===
    public void init(int multiplier, bool flip)
    {
        // The bar is reset to its full background width before the base init runs, because that
        // init records the bar's current width as the shared full-size reference.
        this.healthBar.transform.localScale = this.healthBack.transform.localScale;
        this.GetComponent<Animator>().speed = 1;
        this.hostile_ = false;
        this.gone_ = false;
        this.flip_ = flip;
        // Uses the base tile count of 3 for health and loot.
        this.init(multiplier);//Load health here

        // A fresh queue on every init drops any attacks queued during a previous fight.
        this.attack_queue_ = new Queue<AttackType>();

    }
	#endregion

	#region === PUBLIC METHODS ===
    public void startBehaviour()
    {
        // think only picks new moves while no activity is set, so the landing action runs first
        // until it is cleared.
        current_AI_Activity_ = this.displayLand(WorldManager.Instance.dude_);
    }

    /// <summary>
    /// Calculates next activity following a state machine.
    /// </summary>
    public override bool think()
    {
        if (current_state_ == EntityState.Idle
         && this.isAlive()
         && current_AI_Activity_ == null)
        {
            if (this.attack_queue_.Count > 0)
            {
                this.nextAttack();
            }
            else if (this.isAlive() && this.attackRange(WorldManager.Instance.dude_))
            {
                current_AI_Activity_ = this.displayBite(WorldManager.Instance.dude_);
            }
            else if(this.isAlive())
            {
                this.current_AI_Activity_ = this.displayFireball(WorldManager.Instance.dude_);
            }
            
            
            // When no activity was produced, the dragon is forced idle and false tells the caller
            // that nothing was started.
            if (current_AI_Activity_ == null)
            {
                this.makeIdle();
                return false;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    public override void changeState(EntityState new_state)
    {
        // The base state change runs before the trigger, and current_state_ is written again
        // afterwards so the dragon ends in new_state. Idle plays the landing animation.
        base.changeState(new_state);
        switch (new_state)
        {
            case EntityState.Idle:
                animator_.SetTrigger(Constants.kParam_Land);
                break;
            case EntityState.WingBuffet:
                animator_.SetTrigger(Constants.kParam_WingBuffet);
                break;
            case EntityState.FireBlast:
                animator_.SetTrigger(Constants.kParam_FireBlast);
                break;
            case EntityState.IceBeam:
                animator_.SetTrigger(Constants.kParam_IceBeam);
                break;
            case EntityState.Bite:
                animator_.SetTrigger(Constants.kParam_Bite);
                break;
            case EntityState.ShootFireBall:
                animator_.SetTrigger(Constants.kParam_ShootFireBall);
                break;
            default:
                break;
        }
        current_state_ = new_state;
    }

    /// <summary>
    /// Handles the next attack in the queue, if there's a queue.
    /// </summary>
    private void nextAttack()
    {
        // Exactly one queued attack is consumed per decision, so three queued attacks take three
        // idle cycles.
        AttackType type = this.attack_queue_.Dequeue();
        switch (type)
        {
            case AttackType.FireBlast:
                this.current_AI_Activity_ = this.displayFireblast(WorldManager.Instance.dude_);
                break;
            case AttackType.IceBeam:
                this.current_AI_Activity_ = this.displayIcebeam(WorldManager.Instance.dude_);
                break;
            case AttackType.WingBuffet:
                this.current_AI_Activity_ = this.displayWingBuffet(WorldManager.Instance.dude_);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Attached to a UI, sets a queue based on what resource type is selected.
    /// </summary>
    public void queueAttack(Resource.ResourceType resource_type)
    {
        // Grain queues a wing buffet, Clay an ice beam and Cloth a fire blast. Any other resource
        // type queues nothing.
        switch(resource_type)
        {
            case Resource.ResourceType.Grain:
                this.attack_queue_.Enqueue(AttackType.WingBuffet);
                break;
            case Resource.ResourceType.Clay:
                this.attack_queue_.Enqueue(AttackType.IceBeam);
                break;
            case Resource.ResourceType.Cloth:
                this.attack_queue_.Enqueue(AttackType.FireBlast);
                break;
            default:
                break;
        }
    }

    public override void die()
    {
        // The running activity is terminated first so it does not keep acting while the death
        // sequence plays. The death action receives the dragon itself as its target.
        if (current_AI_Activity_ != null)
        {
            this.current_AI_Activity_.terminateAction();
        }
        AI_DragonDie die_ai = this.gameObject.AddComponent<AI_DragonDie>();
        die_ai.initAction(this);
    }

    protected AI_Action displayWingBuffet(WorldEntity target)
    {
        // Each display helper attaches a new component of its action type and initializes it on
        // the target. The caller keeps the result through current_AI_Activity_.
        AI_WingBuffet wing_buffet = this.gameObject.AddComponent<AI_WingBuffet>();
        wing_buffet.initAction(target);
        return wing_buffet;
    }
    protected AI_Action displayBite(WorldEntity target)
    {
        AI_Bite bite = this.gameObject.AddComponent<AI_Bite>();
        bite.initAction(target);
        return bite;
    }
    protected AI_Action displayFireball(WorldEntity target)
    {
        AI_FireBall fireball = this.gameObject.AddComponent<AI_FireBall>();
        fireball.initAction(target);
        return fireball;
    }
    protected AI_Action displayFireblast(WorldEntity target)
    {
        AI_FireBlast fireblast = this.gameObject.AddComponent<AI_FireBlast>();
        fireblast.initAction(target);
        return fireblast;
    }
    protected AI_Action displayIcebeam(WorldEntity target)
    {
        AI_IceBeam icebeam = this.gameObject.AddComponent<AI_IceBeam>();
        icebeam.initAction(target);
        return icebeam;
    }
    protected AI_Action displayLand(WorldEntity target)
    {
        AI_Land land = this.gameObject.AddComponent<AI_Land>();
        land.initAction(target);
        return land;
    }

    public override void makeIdle()
    {
        base.makeIdle();
        // Also stops every iTween animation on the dragon, so a movement tween from the previous
        // action does not keep running while idle.
        iTween.Stop(this.gameObject);
    }
	#endregion

	#region === EVENTS ===
    public void onFlap()
    {
        // Plays the wing sound on the sound channel.
        AudioManager.Instance.play( AudioManager.Channel.Sound, AudioManager.Instance.fx_wing);
    }
    public void onFlapEnded()
    {
    }
    public void onBiteLastFrame()
    {
    }

    public void launchFireball()
    {
    }
    
    public void onDieLastframe()
    {
    }
    public void onDragonDieLastFrame()
    {
    }

    public void spawnFireEffect()
    {
    }
    public void spawnFreezeEffect()
    {
    }
	#endregion
}
