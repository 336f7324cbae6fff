/*
 * Slides an entity three units sideways with a linear tween of its local position. The completion
 * callback, found by name, then returns it to idle.
 */
using UnityEngine;
using System.Collections;


public class AI_Slide : AI_Action
{
    public AI_Slide() { }

    public void initAction(bool flip){
        startAction(null);
        startAnimation(flip);
    }

    private void startAnimation(bool flip){
        float offset = entity_.transform.localPosition.x;
        // The target x is clamped between the two walls, inset by half the collider width. E.g. at
        // local x 4, with the right wall at 6 and width 2, sliding right gives 7, which is clamped
        // to 5.
        offset += (flip)? 3.0f: -3.0f;
        offset = Mathf.Clamp(offset, WorldManager.Instance.left_side_.transform.localPosition.x + entity_.GetComponent<Collider2D>().bounds.size.x / 2,
                                        WorldManager.Instance.right_side_.transform.localPosition.x - entity_.GetComponent<Collider2D>().bounds.size.x / 2);

        var h = new Hashtable();
        h.Add(Constants.kTweenparam_Time, Constants.kEffect_Slide_Duration);
        h.Add(Constants.kTweenparam_IsLocal, true);
        h.Add(Constants.kTweenparam_PosX, offset);
        h.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
        h.Add(Constants.kTweenparam_OnComplete_Callback, "onTweenCompleted");
        h.Add(Constants.kTweenparam_EaseType, iTween.EaseType.linear);        

        iTween.MoveTo(gameObject, h);
    }

    private void onTweenCompleted(){
        entity_.makeIdle();
    }
} 
