/*
 * Monster that, while alive, casts a spell and teleports on two independent cooldowns, and
 * otherwise walks to the player and melee attacks. think is called per update and returns true
 * when it started a new AI action. changeState layers the spell and teleport animator parameters
 * over the base reset.
 */
using UnityEngine;

namespace LFG_50
{
    public class Lich : Monster
    {
        float spell_cooldown_ = Constants.kLich_Cooldown_Spell;
        float teleport_cooldown_ = Constants.kLich_Cooldown_Teleport;

        public override void init(int multiplier, int num_of_tiles)
        {
            base.init(multiplier, num_of_tiles);

            // The first spell comes after 1.6 s and the first teleport after 5.2 s; each later one
            // waits the full constant set when it fires.
            spell_cooldown_ = 1.6f;
            teleport_cooldown_ = 5.2f;
            dropChance = 0.25f;
        }

        public override bool think()
        {
            if (isAlive())
            {
                // The cooldown drops every frame while alive, even when not idle, so an overdue
                // spell fires on the first idle frame.
                if ((spell_cooldown_ -= Time.deltaTime) <= 0 &&
                current_state_ == EntityState.Idle)
                {
                    spell_cooldown_ = Constants.kLich_Cooldown_Spell;

                    // Any running action is ended before the spell replaces it.
                    if (current_AI_Activity_ != null)
                    {
                        makeIdle();
                    }

                    current_AI_Activity_ = displayLichSpell(WorldManager.Instance.dude_);

                    return true;
                }
            }

            // This is reached only when the spell did not fire this frame, so the teleport timer
            // does not tick on spell frames.
            if (isAlive())
            {
                if ((teleport_cooldown_ -= Time.deltaTime) <= 0 &&
                current_state_ == EntityState.Idle)
                {
                    teleport_cooldown_ = Constants.kLich_Cooldown_Teleport;

                    if (current_AI_Activity_ != null)
                    {
                        makeIdle();
                    }

                    current_AI_Activity_ = displayTeleport(WorldManager.Instance.dude_);

                    return true;
                }
            }
                
            // Only when idle with no action does it walk toward the player until in range, then
            // start a melee attack.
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
                    current_AI_Activity_ = displayAttack(WorldManager.Instance.dude_);
                }

                return true;
            }
            else
                return false;
        }

		public override bool shouldDropLoot()
		{
            return true;
		}

		public override Inventory.InventoryItem getLoot()
		{
            return Inventory.InventoryItem.CallDragon;
		}

        public override void changeState(EntityState new_state)
        {
            base.changeState(new_state);

            switch (new_state)
            {
                case EntityState.Idle:
                    animator_.SetBool(Constants.kParam_Spell, false);
                    break;

                case EntityState.Teleport:
                    // The nested Idle call clears the spell flag and resets walking and attack;
                    // current_state_ is set back to new_state at the end.
                    changeState(EntityState.Idle);
                    animator_.SetTrigger(Constants.kParam_Teleport);
                    break;

                case EntityState.Spell:
                    changeState(EntityState.Idle);
                    animator_.SetBool(Constants.kParam_Spell, true);
                    break;
            }

            current_state_ = new_state;
        }

        public void onMaterializeIn()
        {

        }

        public void onMaterializeOut()
        {

        }
    }
}
