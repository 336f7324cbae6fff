/*
 * Melee monster that, when idle with no action, walks toward the player or uses the fast attack
 * once in range; think returns true only when it starts an action.
 */
using UnityEngine;

namespace LFG_50
{
    public class Rat : Monster
    {
        public override bool think()
        {
            if (current_state_ == EntityState.Idle &&
                isAlive() &&
                current_AI_Activity_ == null)
            {
                if (!attackRange(WorldManager.Instance.dude_))
                {
                    current_AI_Activity_ = displayMoveToAction(WorldManager.Instance.dude_);
                }
                else
                {
                    current_AI_Activity_ = displayFastAttack(WorldManager.Instance.dude_);
                }

                return true;
            }
            else
                return false;
        }
    }
}
