/*
 * Short-lived effects that sit on a target. The base class places the effect at the target and
 * subscribes it to the destroy-all-effects event, and each subclass unsubscribes when it finishes.
 * A fire effect damages its target at fixed intervals while the target stands within the fire, and
 * a freeze effect pauses its target and rides along with it. Both end on their timer or when the
 * day changes, and are then handed back to the pool.
 */
using UnityEngine;
using LFG_50;

public class Effect : WorldEntity
{
	#region === VARIABLES ===
    protected WorldEntity launcher_;
    protected WorldEntity target_;
    protected float       timer_;
	#endregion

	#region === INITIALIZATION ===
    public virtual void initEffect(WorldEntity target, WorldEntity launcher)
    {
        // Paired with the removal in onFinished. Without that removal, a pooled effect reused
        // later would be subscribed twice and finish twice per event.
        EventDispatcher.OnDestroyEffectsHandler += onFinished;
        this.gone_        = false;
        this.target_      = target;
        this.launcher_    = launcher;
        this.transform.parent = WorldManager.Instance.world_pivot_;
        // Starts at the target's position. A fire effect stays there even if the target moves
        // away.
        this.transform.position = target_.transform.position;
    }

    public virtual void onFinished()
    {
        EventDispatcher.OnDestroyEffectsHandler -= onFinished;
    }
	#endregion
}

public class FireEffect : Effect
{
    #region === VARIABLES ===
    private float last_burn_;
    #endregion

    #region === INITIALIZATION ===
    public override void initEffect(WorldEntity target, WorldEntity launcher)
    {
        base.initEffect(target, launcher);

        this.timer_ = Constants.kEffect_Dragon_Fire_Duration;
        // Setting last_burn_ one delay above the duration makes the first update burn at once,
        // then once per delay after that: with duration 3 and delay 1, burns happen as the timer
        // passes 3, 2 and 1.
        this.last_burn_ = Constants.kEffect_Dragon_Fire_Duration + Constants.kEffect_Dragon_Fire_Burn_Delay;
        EventDispatcher.OnDayChangedHandler += onFinish;
    }

    public override void updateEntity()
    {
        if (this.timer_ <= this.last_burn_ - Constants.kEffect_Dragon_Fire_Burn_Delay)
        {
            this.last_burn_ = this.last_burn_ - Constants.kEffect_Dragon_Fire_Burn_Delay;
            // Damage only lands while the target's x is within half the fire's collider width of
            // the fire's centre.
            if (Mathf.Abs(target_.transform.position.x - this.transform.position.x) <= this.GetComponent<Collider2D>().bounds.size.x/2)
            {
				AudioManager.Instance.play( AudioManager.Channel.Sound, AudioManager.Instance.fx_fire);
                target_.takeDamage(Constants.kEffect_Dragon_Fire_Damage);
                FreezeEffect freeze_effect =  WorldManager.Instance.findEffect<FreezeEffect>() as FreezeEffect;
                if (freeze_effect !=  null)
                {/// Cause fire to vanish if ice wave goes over the fire.
                    // When fire and ice meet, the fire goes out and the ice stays.
                    this.onFinished();
                }
            }
        }
        this.timer_ -= Time.deltaTime;
        if (this.timer_ <= 0)
        {
            this.onFinished();
        }
    }

    private void onFinish(int day){
        this.onFinished();
    }

    public override void onFinished()
    {
        EventDispatcher.OnDayChangedHandler -= onFinish;
        base.onFinished();
        gone_ = true;
        // Both event subscriptions are removed before the effect goes back to the pool, so a
        // reused effect starts with none.
        Pool.Instance.returnItem<FireEffect>(this);
    }
    #endregion
}

public class FreezeEffect : Effect
{
	#region === INITIALIZATION ===
    public override void initEffect(WorldEntity target, WorldEntity launcher)
    {
        base.initEffect(target, launcher);
		AudioManager.Instance.play (AudioManager.Channel.Sound, AudioManager.Instance.fx_ice);

        this.timer_ = Constants.kEffect_Dragon_Freeze_Duration;
        // The target stays paused until onFinished calls unPause.
        this.target_.pause();
        // Parenting to the target keeps the ice on it as the target moves or turns.
        this.transform.parent = target.transform;
        transform.rotation = target.transform.rotation;
        EventDispatcher.OnDayChangedHandler += onFinish;
    }

    public override void updateEntity()
    {
        this.timer_ -= Time.deltaTime;
        if (this.timer_ <= 0)
        {
            this.onFinished();
        }
    }

    private void onFinish(int day){
        this.onFinished();
    }

    public override void onFinished()
    {
        EventDispatcher.OnDayChangedHandler -= onFinish;
        base.onFinished();
        this.target_.unPause();
        gone_ = true;
        Pool.Instance.returnItem<FreezeEffect>(this);
    }
	#endregion
}
