/*
 * When idle, alive and without an activity, an EarthElemental walks toward the dude until it is in
 * attack range and then attacks; think returns true whenever it set an activity.
 */
using UnityEngine;

public class EarthElemental : Monster
{

    public override bool think()
    {
        if (this.current_state_ == EntityState.Idle
         && this.isAlive()
         && this.current_AI_Activity_ == null)
        {
            if (!this.attackRange(WorldManager.Instance.dude_))
            {
                this.current_AI_Activity_ = this.displayMoveToAction(WorldManager.Instance.dude_);
            }
            else
            {
                this.current_AI_Activity_ = this.displayAttack(WorldManager.Instance.dude_);
            }
            return true;
        }
        return false;
    }

}
