/*
 * Pooled projectile that flies from a launcher to a target point, deals damage on arrival and
 * returns itself to the pool. initProjectile must be called on each reuse; it resets timing,
 * places the object, shows the Fire, Magic or Arrow child and picks a motion. Parabolic shots
 * advance in Update along SampleParabola, while straight fireballs are driven by an iTween move
 * whose completion callback deals damage.
 */
using UnityEngine;

namespace LFG_50
{
    public class Projectile : WorldEntity
    {
        WorldEntity target_;
        WorldEntity launcher_;
        Vector3 from_;
        Vector3 to_;
        int damage_;
        bool is_fire_;
        bool is_magic_;
        bool obey_parabola_;

        float height = 0.5f;

        float duration_;
        float time_;

        public void initProjectile(WorldEntity target, WorldEntity launcher, Vector3 from, Vector3 to, float time, float max_height, int damage, bool is_fire, bool is_magic, bool obey_parabola)
        {
            target_ = target;
            launcher_ = launcher;
            from_ = from;
            to_ = to;
            duration_ = time;
            height = max_height;
            damage_ = damage;
            is_fire_ = is_fire;
            is_magic_ = is_magic;
            obey_parabola_ = obey_parabola;

            // Resetting the normalized time lets a pooled projectile fly again from the start.
            time_ = 0;

            transform.position = from_;

            // Fire wins over magic when both flags are set, and every other child is hidden.
            if (is_fire_)
            {
                foreach (Transform child in transform)
                {
                    child.gameObject.SetActive(child.name == "Fire");
                }
            }
            else if (is_magic_)
            {
                foreach (Transform child in transform)
                {
                    child.gameObject.SetActive(child.name == "Magic");
                }
            }
            else
            {
                foreach (Transform child in transform)
                {
                    child.gameObject.SetActive(child.name == "Arrow");
                }
            }

            if (!obey_parabola_)
            {
                startFireballMovement();
            }
        }

        void Update()
        {
            if (obey_parabola_)
            {
                updateArrowMovement();
            }
        }
        void updateArrowMovement()
        {
            // time_ runs from 0 to 1 over duration_ seconds; a duration of 0 divides to infinity
            // and clamps straight to 1.
            time_ = Mathf.Min(1.0f, time_ + Time.deltaTime / duration_);

            Vector3 position = SampleParabola(time_);

            Vector3 deltaPos = position - transform.position;

            transform.position = position;

            // The arrow is rotated to face its movement since the last frame.
            deltaPos.Normalize();

            float angle = Mathf.Atan2(deltaPos.y, deltaPos.x);

            Quaternion rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);

            transform.rotation = rotation;

            // The exact comparison works because SampleParabola returns to_ itself once t reaches
            // 1.
            if (to_.x - transform.position.x == 0)
            {
                onArrowTrajectoryFinished();
            }
        }

        void startFireballMovement()
        {
            float angle_rads = Mathf.Asin(Mathf.Abs(from_.y - to_.y) / Vector3.Distance(from_, to_));

            float angle_degs = angle_rads * Mathf.Rad2Deg;

            if (from_.x < to_.x)
            {
                transform.rotation = Quaternion.Euler(0, 0, -angle_degs);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0, 0, angle_degs + 180);
            }

            // Travel time is the shot's share of the arena width, in seconds; with an arena 10
            // wide, a 5 unit shot takes 0.5 s.
            float totalDistance = WorldManager.Instance.right_side_.transform.position.x -
                                  WorldManager.Instance.left_side_.transform.position.x;

            float distance = Mathf.Abs(to_.x - from_.x);

            System.Collections.Hashtable hash = new System.Collections.Hashtable();

            hash.Add(Constants.kTweenparam_Time, (distance / totalDistance) * 1.0f);
            hash.Add(Constants.kTweenparam_IsLocal, true);
            hash.Add(Constants.kTweenparam_PosX, to_.x);
            hash.Add(Constants.kTweenparam_PosY, to_.y);
            hash.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
            // iTween calls this method by name when the move completes, so renaming the method
            // stops the damage.
            hash.Add(Constants.kTweenparam_OnComplete_Callback, "onFireballTrajectoryFinished");
            hash.Add(Constants.kTweenparam_EaseType, iTween.EaseType.linear);

            iTween.MoveTo(gameObject, hash);
        }

		void onArrowTrajectoryFinished()
		{
            // The target takes damage only if it is still within the collision distance of the
            // landing x; the projectile is pooled either way.
            if (Mathf.Abs(to_.x - target_.transform.position.x) <= Constants.kProjectile_MaxCollision_Distance)
            {
                if (is_fire_)
                {
                    AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_explode_fire);
                }
                else
                {
                    AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_slash_hit);
                }
                target_.takeDamage(damage_, launcher_);
            }

            Pool.Instance.returnItem(this);
		}

        void onFireballTrajectoryFinished()
		{
            // Fireballs always damage their target, wherever it has moved.
            target_.takeDamage(damage_, launcher_);

            Pool.Instance.returnItem(this);
		}

        Vector3 SampleParabola(float t)
        {
            if (t >= 1)
            {
                return to_;
            }
            // Nearly level shots use a plain vertical arc, because the cross products below would
            // be zero when the start and end heights match.
            if (Mathf.Abs(from_.y - to_.y) < 0.1f)
            {
                Vector3 travelDirection = to_ - from_;

                Vector3 result = from_ + t * travelDirection;

                // For example, from (0,0) to (4,0) with a height of 0.5, t = 0.5 gives (2, 0.5),
                // the peak.
                result.y += Mathf.Sin(t * Mathf.PI) * height;

                return result;
            }
            else
            {
                Vector3 travelDirection = to_ - from_;

                Vector3 levelDirection = to_ - new Vector3(from_.x, to_.y, from_.z);

                // right is normal to the plane of travel, and up is perpendicular to the travel
                // direction within that plane.
                Vector3 right = Vector3.Cross(travelDirection, levelDirection);

                Vector3 up = Vector3.Cross(right, travelDirection);

                // The flip keeps the bulge on the upper side; for (0,0) to (4,2), up starts as
                // (16,-32,0) and becomes (-16,32,0).
                if (to_.y > from_.y) up = -up;

                Vector3 result = from_ + t * travelDirection;

                result = result + (Mathf.Sin(t * Mathf.PI) * height * up.normalized);

                return result;
            }
        }

    }
}
