/*
 * Turns a monster toward its target and plays its attack. On the last frame it launches a pooled
 * projectile shaped by how far the target is relative to the monster's range, plays a sound for
 * the arrow kind and returns to idle. When the pool is empty the shot is skipped.
 */
using UnityEngine;
using LFG_50;


public class AI_Shoot : AI_Action
{
    public AI_Shoot() { }

    public void initAction(WorldEntity target){   
        startAction(target);
        entity_.direction = Mathf.Sign(target.transform.position.x - this.transform.position.x);
        entity_.changeState(WorldEntity.EntityState.Attacking);
    }

    public void onAttackLastFrame(){
        Projectile projectile_ = Pool.Instance.getItem<Projectile>();
        if (projectile_ == null){
            entity_.makeIdle();
            return;
        }
        projectile_.transform.parent = this.transform.parent;//It's better to reparendt myself to my parent than launch every time from the level point.

        Monster monster_ = entity_.GetComponent<Monster>();
        float range_ = monster_.range_;
        float distance_ = Mathf.Abs(this.transform.position.x - target_.transform.position.x);

        // Travel time and arc height grow linearly with distance over range, each plus a floor.
        // With range 10, distance 5 and base_arrow_speed_ 1, the time is 1 × 0.5 + 0.2 = 0.7 and
        // the height is 0.5 + 0.1 = 0.6.
        projectile_.initProjectile(target_, entity_,
                                    this.transform.position + Vector3.up * 0.2f,
                                    target_.transform.position,
                                    /*Travel Time*/ (monster_.base_arrow_speed_* (distance_ / range_)) + 0.2f,
                                    /*Travel height*/ (1.0f * (distance_ / range_)) + 0.1f,
                                    monster_.base_damage_,
                                    !monster_.is_normal_arrow_,
                                    monster_.magic_projectiles_,
                                    monster_.obey_parabola_);

        if (monster_.is_normal_arrow_)
            AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_shoot);
        else 
            AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_shoot_fire);

        entity_.makeIdle();
    }   
} 
