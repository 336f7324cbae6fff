/*
 * Base class for everything placed in the world: it keeps hit points with a change callback, a
 * state that drives the Animator, and the current AI action. updateEntity runs think, where
 * subclasses may start a new action, then advances that action. Actions are components added to
 * the same GameObject by the display helpers and ended through makeIdle or die. changeState first
 * resets the animator through a nested Idle call, then sets flags for the new state, and stores
 * the new state again at the end.
 */
using UnityEngine;

namespace LFG_50
{
    public class WorldEntity : MonoBehaviour
    {
        public delegate void onHealthChangedDelegate(WorldEntity wE);
        /// <summary>
        /// This callback is invoked with this entity on every hp assignment. Awake clears it, so
        /// subscribers must register after Awake.
        /// </summary>
        public onHealthChangedDelegate onHealthChangedHandler = null;

        public enum EntityState
        {
            Idle,
            Walking,
            Building,
            CarryBlock,
            Attacking,
            Die,
            Looting,
            Opened,
            Teleport,
            Spell,
            Flying,
            WingBuffet,
            FireBlast,
            IceBeam,
            Bite,
            ShootFireBall,
            Land,
        }

        public bool gone_ = false;
        [System.NonSerialized]
        public bool wiped_ = false;

        public AI_Action current_AI_Activity_;

        public float base_speed_;

        [SerializeField]
        private int hp_;
        public int hp
        {
            get
            {
                return hp_;
            }
            set
            {
                // Every assignment notifies, even when the value is unchanged.
                hp_ = value;

                if (onHealthChangedHandler != null)
                    onHealthChangedHandler(this);
            }
        }

        [SerializeField]
        protected EntityState current_state_;

        protected Animator animator_;

        protected bool paused_ = false;

        public bool hidden_;

        public float direction
		{
			get
			{
                // Without an Animator, the direction reads as 0.
                return animator_ != null ? animator_.GetFloat(Constants.kParam_Direction) : 0.0f;
			}
			set
			{
                // Negative values give a yaw of 0, and zero or positive values a yaw of 180, so -1
                // and 1 face opposite ways.
                transform.localEulerAngles = Vector3.up * 180.0f * (value < 0 ? 0.0f : 1.0f);
				if (isMonster())
                {
                    (this as Monster).updateHealthBarRotation();
                }
                if (animator_ != null)
				{
					animator_.SetFloat(Constants.kParam_Direction, value);
				}
			}
		}

        public virtual void Awake()
        {
            animator_ = GetComponent<Animator>();

            onHealthChangedHandler = null;

            hidden_ = false;
        }

        public virtual void updateEntity()
        {
            // think runs first, so an action it starts is updated in the same frame.
            think();

            if (current_AI_Activity_ != null)
            {
                current_AI_Activity_.updateAction();
            }
        }

        public virtual void pause()
        {
            paused_ = true;
            // Pausing only stops the animation here; paused_ is exposed through isPaused for
            // callers to check.
            animator_.speed = 0.0f;
        }

        public void unPause()
        {
            paused_ = false;
            animator_.speed = 1.0f;
        }

        public bool isPaused()
        {
            return paused_;
        }

        public virtual void takeDamage(int damage, WorldEntity damager = null)
        {
            // Damage is ignored once dead, so die runs only on the hit that crosses zero; 3 hp
            // taking 5 ends at -2 and dies.
            if (isAlive())
            {
                hp -= damage;

                if (hp <= 0)
                {
                    die();
                }
            }
        }

        public virtual bool hasSword()
        {
            return false;
        }

        public bool isMonster()
        {
            return this is Monster;
        }

        public bool isLoot()
        {
            return this is TreasureChest;
        }

        public bool isDude()
        {
            return this is Dude;
        }

        public bool isBoss()
        {
            return this is Dragon;
        }

        public bool isEffect()
        {
            return this is Effect;
        }

        /// <summary>
        /// Alive means hp above 0, so exactly 0 counts as dead.
        /// </summary>
        public virtual bool isAlive()
        {
            return hp > 0;
        }

        public virtual void die()
        {
            // The running action is terminated and the entity made idle before AI_Die is attached
            // and started on this entity.
            if (current_AI_Activity_ != null)
            {
                current_AI_Activity_.terminateAction();
            }

            makeIdle();

            AI_Die ai_die = gameObject.AddComponent<AI_Die>();

            ai_die.initAction(this);
        }

        public virtual int getMaxHealth()
        {
            return 0;
        }

        public virtual int getDamage()
        {
            return 0;
        }

        public virtual float getSpeed()
        {
            // The base speed is scaled by a global debug multiplier.
            return base_speed_ * Constants.kDebug_ActorSpeed_Mulplier;
        }

        public virtual bool attackRange(WorldEntity target)
        {
            if (target.transform.position.x >= WorldManager.Instance.right_side_.transform.position.x)
            {
                if (target.transform.position.x <= WorldManager.Instance.left_side_.transform.position.x)
                {
                    return false;
                }
            }

            // The target is in range when the x gap between centers is at most the two half widths
            // plus 0.01, meaning the colliders touch; widths of 1 and 2 allow up to 1.51.
            float distance = Mathf.Abs(target.transform.position.x - transform.position.x);
            float additional_distance = target.GetComponent<Collider2D>().bounds.size.x * 0.5f + GetComponent<Collider2D>().bounds.size.x * 0.5f;

            if (distance <= additional_distance + 0.01f) return true;
            else return false;
        }

        public virtual float distanceFrom(WorldEntity target)
        {
            // This returns the signed x gap between collider edges, or 0 when they overlap. With
            // self at 0 and a target at 5, both 2 wide, it gives 3; a target at -5 gives -3.
            float distance = target.transform.position.x - transform.position.x;
            float additional_distance = (target.getWidth() * 0.5f + getWidth() * 0.5f);

            if (Mathf.Abs(distance) <= Mathf.Abs(additional_distance))
            {
                return 0;
            }

            return distance - Mathf.Sign(distance) * additional_distance;
        }

        public float getWidth()
        {
            // This requires a Collider2D on the same GameObject.
            return GetComponent<Collider2D>().bounds.size.x;
        }

        public virtual bool think()
        {
            return false;
        }

        public virtual void makeIdle()
        {
            // The action is terminated and cleared here so that think can start a new one.
            changeState(EntityState.Idle);

            if (current_AI_Activity_ != null)
            {
                current_AI_Activity_.terminateAction();
                current_AI_Activity_ = null;
            }
        }

        public virtual void changeState(EntityState new_state)
        {
            // Walking, Attacking and Die each call changeState(Idle) first to clear Walking and
            // Attack, which overwrites current_state_; the assignment at the end restores
            // new_state.
            current_state_ = new_state;
            switch (new_state)
            {
                case EntityState.Idle:
                    animator_.SetBool(Constants.kParam_Walking, false);
                    animator_.SetBool(Constants.kParam_Attack, false);
                    break;

                case EntityState.Walking:
                    changeState(EntityState.Idle);
                    animator_.SetBool(Constants.kParam_Walking, true);
                    break;

                case EntityState.Attacking:
                    changeState(EntityState.Idle);

                    // Sword level comes from the stone building: levels 0 to 1 give 1, 2 to 4 give
                    // 2, and 5 and above give 3.
                    int sword_level = 1;

                    Building stone_builing = WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Stone);
                    int level = stone_builing.current_level_;
                    if (level < 2)
                    {
                        sword_level = 1;
                    }
                    else if (level < 5)
                    {
                        sword_level = 2;
                    }
                    else
                    {
                        sword_level = 3;
                    }

                    animator_.SetInteger(Constants.kParam_SwordLevel, sword_level);
                    // HasSword follows the player's current sword for any entity that attacks.
                    animator_.SetBool(Constants.kParam_HasSword, WorldManager.Instance.dude_.current_sword_ > 0);
                    animator_.SetBool(Constants.kParam_Attack, true);
                    break;

                case EntityState.Die:
                    changeState(EntityState.Idle);
                    animator_.SetTrigger(Constants.kParam_Die);
                    break;

            }

            current_state_ = new_state;
        }

        protected AI_Action displayAttack(WorldEntity target)
        {
            // Each call adds a new action component and initializes it with the target; the caller
            // keeps the reference in current_AI_Activity_.
            AI_Attack ai_attack = gameObject.AddComponent<AI_Attack>();
            ai_attack.initAction(target);

            return ai_attack;
        }

        protected AI_Action displayFastAttack(WorldEntity target)
        {
            AI_FastAttack ai_attack = gameObject.AddComponent<AI_FastAttack>();
            ai_attack.initAction(target);

            return ai_attack;
        }
        protected AI_Action displayShoot(WorldEntity target)
        {
            AI_Shoot ai_shoot = gameObject.AddComponent<AI_Shoot>();
            ai_shoot.initAction(target);

            return ai_shoot;
        }
        protected AI_Action displayTeleport(WorldEntity target)
        {
            AI_Teleport ai_teleport = gameObject.AddComponent<AI_Teleport>();
            ai_teleport.initAction(target);

            return ai_teleport;
        }
        protected AI_Action displayLichSpell(WorldEntity target)
        {
            AI_LichSpell ai_spell = gameObject.AddComponent<AI_LichSpell>();
            ai_spell.initAction(target);

            return ai_spell;
        }

        protected AI_Action displayMoveToAction(WorldEntity target)
        {
            AI_MoveTo ai_move_to = gameObject.AddComponent<AI_MoveTo>();
            ai_move_to.initAction(target);

            return ai_move_to;
        }

        public void onAttackLastFrame()
        {
        }

        public void onDieLastFrame()
        {
        }

        public void onLootAnimationPhase2()
        {
        }

        public void onLootAnimationFinished()
        {
        }

        public void onSpellLastFrame()
        {
        }
    }
}
