/*
 * Walks the dude to a building's build pivot, then hammers until the building's upgrade animation
 * calls back. initAction must run before updateAction, because it sets the building and the Dude
 * reference. Within 0.1 units, the hammering_ flag makes sure the upgrade animation is started
 * only once. onBuildingComplete then upgrades the building, idles the dude and raises the
 * building-raised event.
 */
using UnityEngine;
using LFG_50;


public class AI_RaiseBuilding : AI_Action
{
    public Building target_building_;
    private bool hammering_;
    private Dude dude_;

    public AI_RaiseBuilding() { }


    public void initAction(Building target_building){
        target_building_ = target_building;
        dude_ = GetComponent<Dude>();
        dude_.direction = Mathf.Sign(target_building_.build_pivot_.position.x - this.transform.position.x);
        dude_.changeState( WorldEntity.EntityState.Walking);    
    }

    public override void updateAction(){
        float distance = target_building_.build_pivot_.position.x - this.transform.position.x;
        if (Mathf.Abs(distance) < 0.1f){
            if (!hammering_){
                hammering_ = true;
                dude_.direction = -1f;
                dude_.changeState( WorldEntity.EntityState.Building);
                target_building_.launchUpgradeAnimation(this.onBuildingComplete);
            }
        } else {
            float step_ = - Time.deltaTime * dude_.getSpeed();
            transform.Translate( (Mathf.Abs(distance) >= Mathf.Abs(step_))? step_: -Mathf.Abs(distance), 0, 0);
        }
    }

    public void onBuildingComplete(){
        target_building_.upgrade();
        dude_.makeIdle();
        EventDispatcher.onBuildingRaised(target_building_);
    }
} 
