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

        // The dragon spawns at y 6 just inside the edge it is facing away from, then descends.
        Vector2 new_position_ = entity_.transform.position;
        if ((entity_ as Dragon).flip_){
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
        h.Add("time", 3.0f);
        h.Add("islocal", true);
        //NOTE: The animation is broken. It's a sprite inside an object. The pivot have a strange offset. 
        // It has to offset originally.
        h.Add("y", 2.458f);
        h.Add("oncompletetarget", gameObject);
        h.Add("oncomplete", "onLanded");
        h.Add("easetype", iTween.EaseType.linear);        

        iTween.MoveTo(gameObject, h);
    }
     
    private void onLanded(){
        Dragon dragon_ = entity_ as Dragon;
        dragon_.changeState(WorldEntity.EntityState.Idle);

        EventDispatcher.onDragonLanded();
        AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_dragon_roar);

        // The shake uses ignoretimescale, so it runs even if the game is paused.
        startShakingEffect();
    }
     
    private void startShakingEffect(){
        var h = new Hashtable();
        h.Add("amount", (Vector3.up + Vector3.right)*0.2f);
        h.Add("islocal", true);
        h.Add("time", 3.0f);
        h.Add("oncompletetarget", gameObject);
        h.Add("oncomplete", "onFinish");
        h.Add("ignoretimescale", true);
        iTween.ShakePosition(GameManager.Instance.gameObject, h);
    }
    /// <summary>
    /// The dragon only becomes hostile once the landing shake has finished.
    /// </summary>
    private void onFinish(){
        Dragon dragon_ = entity_ as Dragon;
        dragon_.hostile_ = true;
        dragon_.makeIdle();
    }

} 
