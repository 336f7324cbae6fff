/*
 * Moves this object with iTween along an arc of steps between node_first_step_ and
 * node_last_step_. changePhase stores a callback and tweens to node_sunset_; on completion,
 * launchSunrise jumps to node_sunrise_, plays phase audio and tweens to the first step. When that
 * tween finishes, the stored callback runs once. is_moving is set when the sunset tween starts and
 * cleared when the sunrise tween finishes.
 */
using UnityEngine;
using LFG_50;
using System;

public class Celestial : WorldEntity {
	public float max_Y_difference_ = 0.4f;

	private Action callback_;

	public Transform node_sunrise_;
	public Transform node_first_step_;
	public Transform node_last_step_;
	public Transform node_sunset_;
	public bool is_moving;

    /// <summary>
    /// Drops the request with a warning while any iTween runs on this object, so a step cannot cut
    /// into a phase transition.
    /// </summary>
    public void moveTo(int step_index)
    {
        if (iTween.Count(gameObject) == 0)
        {
            moveStep(step_index);
        }
        else
        {
            Debug.LogWarning("Prevented step movement because a movement was already going on.");
        }
    }

    public void changePhase(Action callback = null)
    {
        callback_ = callback;
        launchSunset();
    }

    /// <summary>
    /// x moves linearly by target_step/(max_steps-1), and y adds a sine arc of height
    /// max_Y_difference_ using target_step/max_steps. With 5 steps, step 2 gives an x fraction of
    /// 0.5 and y of about +0.38; step 4 ends at the last node's x but about 0.24 above the base.
    /// </summary>
    void moveStep(int target_step )
    {
        int max_steps = (WorldManager.Instance.isDay() ? WorldManager.Instance.getMaxSteps(WorldManager.DayCycleType.Day) : WorldManager.Instance.getMaxSteps(WorldManager.DayCycleType.Night));
        float step_position_x = node_first_step_.position.x + (node_last_step_.position.x - node_first_step_.position.x) * (target_step / (max_steps - 1f));
        float step_position_y = node_first_step_.position.y + Mathf.Sin(((float)target_step / (float)max_steps) * 180.0f * Mathf.Deg2Rad) * max_Y_difference_;

        iTween.Stop(gameObject);
        iTween.MoveTo(gameObject, iTween.Hash(Constants.kTweenparam_Time, Constants.kCelestial_Move_Step_Anim_Duration, Constants.kTweenparam_IsLocal, true, Constants.kTweenparam_PosX, step_position_x, Constants.kTweenparam_PosY, step_position_y));
    }

    /// <summary>
    /// onSunsetFinished is named as the completion callback, which chains to the sunrise.
    /// </summary>
    private void launchSunset()
    {
        is_moving = true;
        iTween.Stop(gameObject);
        iTween.MoveTo(gameObject, iTween.Hash(Constants.kTweenparam_Time, 1.0f, Constants.kTweenparam_IsLocal, true, Constants.kTweenparam_PosX, node_sunset_.position.x, Constants.kTweenparam_PosY, node_sunset_.position.y, Constants.kTweenparam_OnComplete_Callback, "onSunsetFinished"));
    }

    void onSunsetFinished()
    {
        launchSunrise();
    }

    public void launchSunrise(Action callback = null)
    {
        if (WorldManager.Instance.isDay())
        {
            GameManager.Instance.playDayAudio();
        }
        else
        {
            GameManager.Instance.playNightAudioPhase1();
        }

		// Only a non-null argument replaces callback_, so the callback stored by changePhase
		// survives the sunset chain, which passes none.
		if (callback != null)
			callback_ = callback;

        transform.position = node_sunrise_.position;
        animator_.SetBool(Constants.kParam_IsDay, WorldManager.Instance.isDay());
        iTween.Stop(gameObject);
        iTween.MoveTo(gameObject, iTween.Hash(Constants.kTweenparam_Time, 1.0f, Constants.kTweenparam_IsLocal, true, Constants.kTweenparam_PosX, node_first_step_.position.x, Constants.kTweenparam_PosY, node_first_step_.position.y, Constants.kTweenparam_OnComplete_Callback, "onSunriseFinished"));
    }

    void onSunriseFinished()
    {
        is_moving = false;
		if (callback_ != null) {
			Action callback = callback_;
			// Cleared before calling so one phase change never fires its callback twice, and a
			// callback that starts another phase change keeps the callback it sets.
			callback_ = null;
			callback();
		}
    }
    /// <summary>
    /// Only moves the object to the sunrise node; any running tween is not stopped.
    /// </summary>
    public void hide() {
		transform.position = node_sunrise_.position;
    }
}
