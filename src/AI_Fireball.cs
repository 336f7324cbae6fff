using UnityEngine;
using LFG_50;


public class AI_FireBall : AI_Action
{
    public AI_FireBall() { }

    public void initAction(WorldEntity target){   
        startAction(target);
		entity_.changeState(WorldEntity.EntityState.ShootFireBall);
    }

    /// <summary>
    /// This animation event always aims at the dude's vertical middle, whatever the action's target
    /// is.
    /// </summary>
    public void launchFireball(){
        Projectile projectile_ = Pool.Instance.getItem<Projectile>();
        if (projectile_ == null){
            entity_.makeIdle();
            return;
        }

        projectile_.transform.parent = this.transform.parent; //It's better to reparendt myself to my parent than launch every time from the level point.
       
        AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_shoot_fire);
        // A travel time and height of 0 are passed, and the fireball is flagged as a non-normal
        // arrow.
        projectile_.initProjectile( WorldManager.Instance.dude_, entity_,
                                   transform.Find("ShootPoint").gameObject.transform.position,
                                   /*End point*/ WorldManager.Instance.dude_.transform.position + Vector3.up*WorldManager.Instance.dude_.GetComponent<Collider2D>().bounds.size.y / 2,
                                   /*Travel Time*/ 0,
                                   /*Travel height*/ 0,
                                   (entity_ as Dragon).base_damage_,
                                   true, false /*Second argument is false because normal arrows doesnt have magic projectiles mode on*/, false);
        
        entity_.makeIdle();
    }   
} 
