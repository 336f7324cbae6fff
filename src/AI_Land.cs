/*
 * Runs the dragon's landing as a chain of iTween callbacks. initAction places the dragon at height
 * 6 beside one wall, starts the phase-one music and tweens it down to the ground. onLanded then
 * idles it, fires the landed event, roars and shakes the game manager object. Last, onFinish makes
 * it hostile and idle. Both callbacks are looked up by name, so renaming onLanded or onFinish
 * breaks the chain.
 */
using UnityEngine;
using LFG_50;
using System.Collections;


public class AI_Land : AI_Action
{
    public AI_Land() { }


    public void initAction(WorldEntity target){        
        startAction(target);
        startLandAnimation();
    }
    private void startLandAnimation(){

        Vector2 new_position_ = entity_.transform.position;
        if ((entity_ as Dragon).flip_){
            // With flip_ set, the dragon enters half a collider width inside the left wall and
            // faces right, so its body stays inside the arena; otherwise it mirrors this at the
            // right wall and faces left.
            new_position_.x = WorldManager.Instance.left_side_.transform.position.x + entity_.GetComponent<Collider2D>().bounds.size.x / 2;
            entity_.direction = 1.0f;
        } else {
            new_position_.x = WorldManager.Instance.right_side_.transform.position.x - entity_.GetComponent<Collider2D>().bounds.size.x / 2;
            entity_.direction = -1.0f;
        }

        new_position_.y = 6.0f;
        entity_.transform.position = new_position_;

        GameManager.Instance.playDragonMusicPhase1();

        var h = new Hashtable();
        h.Add(Constants.kTweenparam_Time, Constants.kDragon_Land_Duration);
        h.Add(Constants.kTweenparam_IsLocal, true);
        //NOTE: The animation is broken. It's a sprite inside an object. The pivot have a strange offset. 
        // It has to offset originally.
        h.Add(Constants.kTweenparam_PosY, Constants.kGround_Y);
        h.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
        h.Add(Constants.kTweenparam_OnComplete_Callback, "onLanded");
        h.Add(Constants.kTweenparam_EaseType, iTween.EaseType.linear);        

        iTween.MoveTo(gameObject, h);
    }
     
    private void onLanded(){
        Dragon dragon_ = entity_ as Dragon;
        dragon_.changeState(WorldEntity.EntityState.Idle);

        EventDispatcher.onDragonLanded();
        AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_dragon_roar);

        startShakingEffect();
    }
     
    private void startShakingEffect(){
        var h = new Hashtable();
        h.Add(Constants.kTweenparam_Amount, (Vector3.up + Vector3.right)*0.2f);
        h.Add(Constants.kTweenparam_IsLocal, true);
        h.Add(Constants.kTweenparam_Time, Constants.kDragon_Roar_Duration);
        h.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
        h.Add(Constants.kTweenparam_OnComplete_Callback, "onFinish");
        h.Add(Constants.kTweenparam_IgnoreTimeScale, true);
        // The shake moves the game manager object, not the dragon, and ignores time scale, so it
        // runs at real-time speed.
        iTween.ShakePosition(GameManager.Instance.gameObject, h);
    }
    private void onFinish(){
        Dragon dragon_ = entity_ as Dragon;
        dragon_.hostile_ = true;
        dragon_.makeIdle();
    }

} 
