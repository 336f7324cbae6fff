/*
 * On each flap, slides the target dude in the dragon's facing direction unless a freeze effect
 * exists, and ends any active fire effect; the flap-ended callback returns the dragon to idle.
 */
using UnityEngine;
using LFG_50;

public class AI_WingBuffet : AI_Action
{
    public AI_WingBuffet() { }

    public void initAction(WorldEntity target){   
        startAction(target);
        entity_.changeState(WorldEntity.EntityState.WingBuffet);
    }

    public void onFlap(){
        FreezeEffect _freeze_effect = WorldManager.Instance.findEffect<FreezeEffect>() as FreezeEffect;
        if (_freeze_effect == null){            
            (target_ as Dude).doSlide((entity_ as Dragon).flip_);
        }
        FireEffect _fire_effect = WorldManager.Instance.findEffect<FireEffect>() as FireEffect;
        if (_fire_effect != null){
            _fire_effect.onFinished();
        }
    }

    public void onFlapEnded(){
        entity_.makeIdle();
    }

} 
