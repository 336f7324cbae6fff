/*
 * Plays the dragon's death: it resets animator speed, enters Die and plays the explosion sound,
 * and on the last frame marks it gone, clears effects, ends the action and ends the game.
 */
using UnityEngine;
using LFG_50;


public class AI_DragonDie : AI_Action
{
    public AI_DragonDie() { }

    public void initAction(WorldEntity target){        
        GetComponent<Animator>().speed = 1.0f;       
        startAction(target);
        entity_.changeState(WorldEntity.EntityState.Die);
        AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_dragon_explode);
    }

    public void onDragonDieLastFrame(){
        entity_.gone_ = true;
        EventDispatcher.onDestroyEffects();
        terminateAction();
        GameManager.Instance.gameOver();
    }   
} 
