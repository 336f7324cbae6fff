/*
 * Melee monster that walks to the player and uses the fast attack in range; it also reports having
 * a sword.
 */
using UnityEngine;

namespace LFG_50
{
    public class WaterElemental : Monster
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

        /// <summary>
        /// This overrides the base false, so any check of hasSword treats this monster as armed.
        /// </summary>
        public override bool hasSword()
        {
            return true;
        }
    }
}
