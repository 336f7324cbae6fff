/*
 * Moves an entity along x toward its target on each update. Actors are approached until
 * attackRange reports them in reach, and loot until it is within 0.01 units. Either way the entity
 * then goes idle.
 */
using UnityEngine;
using LFG_50;
using DG.Tweening;

public class AI_MoveTo : AI_Action
{
    public AI_MoveTo() { }
    public void initAction(WorldEntity target){
        startAction(target);        
    }

    public override void updateAction(){

        //My only purpose in available, but sometimes he's not the one doing idle/move. So we force him to do that
        if (amIDude()){
            // For the dude the target is re-picked on every update: the closest monster, else the
            // closest loot, else it goes idle and stops.
            WorldEntity monster = WorldManager.Instance.findClosestMonster();
            monster = (monster == null) ? WorldManager.Instance.findClosestLoot() : monster;
            if (monster == null){
                entity_.makeIdle();
                return;
            }
            // Restarts the action when the target changed or when side() no longer equals the
            // current facing direction.
            if (target_ != monster || side() != entity_.direction ){ //Important to check if the direction it's still the same.
                initAction(monster);
            }                
        }

         if (target_ != null){            
            float distance = float.PositiveInfinity;
            if (isTargetActor()){
                distance = entity_.distanceFrom(target_);
            } else if (isTargetLoot()){
                // Loot uses the signed x offset, so its sign gives the walking direction.
                distance = target_.transform.position.x - this.transform.position.x;
            }               
            if (Mathf.Abs(distance) > 0.01f){
                if (target_.isLoot() || !entity_.attackRange(target_)) {
                    entity_.direction = Mathf.Sign(distance);                    
                    entity_.changeState(WorldEntity.EntityState.Walking);
                    float step_ = - Time.deltaTime * entity_.getSpeed();
                    // When one frame's step would reach or pass the target, the entity is placed
                    // exactly on it instead; e.g. distance 0.05 with a step of -0.1 moves it by
                    // 0.05.
                    if (Mathf.Abs(distance) > Mathf.Abs(step_)){
                        transform.Translate(step_, 0, 0);
                    } else {
                         Vector3 pos_ = transform.position;
                         pos_.x = pos_.x + distance;
                         transform.position = pos_;
                    }
                    
                } else {
                    entity_.makeIdle();                    
                }                      
            } else {
                entity_.makeIdle();                    
            }
        }          
    }
} 
