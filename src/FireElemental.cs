/*
 * A monster that walks toward the dude and shoots once in range. It uses its own range rule, which
 * stops it attacking from near the world's edges unless it is touching the dude.
 */
using UnityEngine;
using LFG_50;

public class FireElemental : Monster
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
                this.current_AI_Activity_ = this.displayShoot(WorldManager.Instance.dude_);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Defines if monster should attack dude.
    /// </summary>
    public override bool attackRange(WorldEntity target)
    {
        float border_threshold = .5f;
        float dist_from_target = Mathf.Abs(target.transform.position.x - this.transform.position.x);
        // Within 0.5 of either world edge, the elemental may only attack when the gap between
        // centres is at most the sum of both half collider widths plus 0.01. With two widths of 1,
        // that limit is 1.01.
        if (this.transform.position.x - WorldManager.Instance.left_side_.position.x < border_threshold
         || WorldManager.Instance.right_side_.position.x - this.transform.position.x < border_threshold)
        {
            if (dist_from_target > this.GetComponent<Collider2D>().bounds.size.x * 0.5f
                                  + target.GetComponent<Collider2D>().bounds.size.x * 0.5f + 0.01f)
            {
                return false;
            }
        }
        // Away from the edges, or when touching the dude, the attack range constant decides.
        return dist_from_target <= Constants.kAttackRange_FireElemental;
    }
}
