using UnityEngine;
using LFG_50;


public class AI_Bite : AI_Action
{
    public AI_Bite() { }

    public void initAction(WorldEntity target){
        startAction(target);
        entity_.changeState(WorldEntity.EntityState.Bite);      
    }

    public void onBiteLastFrame(){
        // The damage lands on the last animation frame, and the sound choice checks whether the
        // target is still alive.
        target_.takeDamage( entity_.getDamage(), entity_);
        if (target_.isAlive())
            AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_slash_hit);
        else
           AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_slash_kill);

        entity_.makeIdle();       
    }   
} 
