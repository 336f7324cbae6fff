/*
 * Ranged monster that, when idle with no action, walks toward the player until in range and then
 * shoots; think returns true only when it starts an action.
 */
using UnityEngine;

namespace LFG_50
{
    public class Warlock : Monster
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
                    current_AI_Activity_ = displayShoot(WorldManager.Instance.dude_);
                }

                return true;
            }
            else
                return false;
        }

        public override bool attackRange(WorldEntity target)
        {
            float border_threshold = 0.5f;

            float distance = Mathf.Abs(target.transform.position.x - transform.position.x);
            // Within 0.5 units of either arena edge, it counts as in range only when the colliders
            // touch, with 0.01 of slack; elsewhere the warlock range constant applies. For
            // example, two colliders 1 wide at an edge need a distance of at most 1.01.
            if (transform.position.x - WorldManager.Instance.left_side_.position.x < border_threshold ||
                WorldManager.Instance.right_side_.position.x - transform.position.x < border_threshold)
            {
                if (distance > GetComponent<Collider2D>().bounds.size.x * 0.5f + target.GetComponent<Collider2D>().bounds.size.x * 0.5f + 0.01f)
                {
                    return false;
                }
            }
            return distance <= Constants.kAttackRange_Warlock;
        }
    }
}
