/*
 * Puts the dragon into FireBlast; a later animation callback aims a pooled fire effect at the dude
 * and returns the dragon to idle, even when the pool is empty.
 */
using UnityEngine;
using LFG_50;


public class AI_FireBlast : AI_Action
{
	public AI_FireBlast() { }

	public void initAction(WorldEntity target){   
		startAction(target);
		entity_.changeState(WorldEntity.EntityState.FireBlast);
	}

	public void spawnFireEffect(){
		FireEffect _new_effect = Pool.Instance.getItem<FireEffect>();
		if (_new_effect != null){		
			_new_effect.initEffect(WorldManager.Instance.dude_, entity_);
			WorldManager.Instance.addEntity(_new_effect);
		}
		entity_.makeIdle();
	}   
} 
