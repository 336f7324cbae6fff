/*
 * Puts the dragon into IceBeam; a later animation callback aims a pooled freeze effect at the dude
 * and returns the dragon to idle, even when the pool is empty.
 */
using UnityEngine;
using LFG_50;


public class AI_IceBeam : AI_Action
{
	public AI_IceBeam() { }

	public void initAction(WorldEntity target){   
		startAction(target);
		entity_.changeState(WorldEntity.EntityState.IceBeam);
	}

	public void spawnFreezeEffect(){
		FreezeEffect _new_effect = Pool.Instance.getItem<FreezeEffect>();
		if (_new_effect != null){		
			_new_effect.initEffect(WorldManager.Instance.dude_, entity_);
			WorldManager.Instance.addEntity(_new_effect);
		}
		entity_.makeIdle();
	}   
} 
