using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flips every puzzle tile but the holes in two 90-degree halves, swapping its day/night look at the
/// midpoint. Tiles of the same resource start together, with each type 0.15s after the previous one;
/// types not present leave no gap. The component destroys itself and calls back once every flipped
/// tile has finished.
/// </summary>
public class ChangePhase_Puzzle_Movement : MonoBehaviour {

    private System.Action on_finished_callback_ = null;
    private bool[] sync_state_ = null;
    private List<Item> items_ = null;

    public void startMovement(List<Item> items, System.Action callback = null)
    {
        on_finished_callback_ = callback;
        sync_state_ = new bool[items.Count];
        items_ = items;

        float delay_step = 0.15f;
        int index = 0;

        foreach (Resource.ResourceType type in System.Enum.GetValues(typeof(Resource.ResourceType)))
        {
            if(type == Resource.ResourceType.Hole)
            {
                // Holes are not flipped, so they count as finished from the start.
                for (int i = 0; i < items_.Count; ++i)
                {
                    sync_state_[i] = items_[i].getResource() == type;
                }
                continue;
            }

            bool foundThisType = false;

            for (int i = 0; i < items_.Count; ++i)
            {
                if (type == items[i].getResource())
                {
                    launchPhase1(i, delay_step * index);
                    foundThisType = true;
                }
            }

            // Only types that were found advance the delay, so the waves have no empty gaps.
            index += foundThisType ? 1 : 0;
        }
    }

    private void launchPhase1(int index, float delay)
    {
        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        hash.Add(Constants.kTweenparam_Time, 0.3f);
        hash.Add(Constants.kTweenparam_Delay, delay);
        hash.Add(Constants.kTweenparam_IsLocal, true);
        hash.Add("y", -90);
        hash.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
        hash.Add(Constants.kTweenparam_OnComplete_Callback, "launchPhase2");
        hash.Add(Constants.kTweenparam_OnComplete_params, index);
        hash.Add(Constants.kTweenparam_EaseType, iTween.EaseType.linear);
        iTween.RotateAdd(items_[index].gameObject, hash);
    }

    /// <summary>
    /// iTween calls this by name through oncomplete. The look is swapped while the tile is edge-on,
    /// and the rotation is moved to 90 so the second -90 ends at 0.
    /// </summary>
    private void launchPhase2(int index)
    {
        if (WorldManager.Instance.isDay())
        {
            items_[index].onEnterDay();
        }
        else
        {
            items_[index].onEnterNight();
        }

        items_[index].transform.localEulerAngles = Vector3.up * 90.0f;

        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        hash.Add(Constants.kTweenparam_Time, 0.3f);
        hash.Add(Constants.kTweenparam_IsLocal, true);
        hash.Add("y", -90);
        hash.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
        hash.Add(Constants.kTweenparam_OnComplete_Callback, "onAnimCompleted");
        hash.Add(Constants.kTweenparam_OnComplete_params, index);
        hash.Add(Constants.kTweenparam_EaseType, iTween.EaseType.linear);
        iTween.RotateAdd(items_[index].gameObject, hash);
    }

    private void onAnimCompleted(int index)
    {
        sync_state_[index] = true;
        items_[index].transform.localEulerAngles = Vector3.zero;

        if (areReady())
        {
            // The component is destroyed before the callback runs, so the callback may start a new
            // movement without clashing with this one.
            DestroyImmediate(this);
            if (on_finished_callback_ != null)
            {
                on_finished_callback_();
            }
        }
    }

    private bool areReady()
    {
        foreach(bool b in sync_state_)
        {
            if (!b)
            {
                return false;
            }
        }

        return true;
    }

    public void forceTerminate()
    {
        // Flips still turning are stopped and laid flat, so their callbacks reach no later movement.
        for (int i = 0; i < items_.Count; ++i)
        {
            iTween.Stop(items_[i].gameObject, "rotate");
            items_[i].transform.localEulerAngles = Vector3.zero;
        }

        DestroyImmediate(this);

        if (on_finished_callback_ != null)
        {
            on_finished_callback_();
        }
    }
}
