/*
 * Ranged monster that walks to the player and shoots once in range; its range is stored in range_
 * during init.
 */
using UnityEngine;

namespace LFG_50
{
    public class Skeleton : Monster
    {
        public override void init(int multiplier, int num_of_tiles)
        {
            base.init(multiplier, num_of_tiles);
            // This is set after base.init, so it is the value attackRange below reads.
            range_ = Constants.kAttackRange_Skeleton;
        }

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
            // touch (half widths plus 0.01); elsewhere range_ decides. For example, two colliders
            // 1 wide at an edge need a distance of at most 1.01.
            if (transform.position.x - WorldManager.Instance.left_side_.position.x < border_threshold ||
                WorldManager.Instance.right_side_.position.x - transform.position.x < border_threshold)
            {
                if (distance > GetComponent<Collider2D>().bounds.size.x * 0.5f + target.GetComponent<Collider2D>().bounds.size.x * 0.5f + 0.01f)
                {
                    return false;
                }
            }
            return distance <= range_;
        }
    }
}
