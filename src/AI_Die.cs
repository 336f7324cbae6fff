using UnityEngine;
using LFG_50;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class AI_Die : AI_Action 
{
	public void initAction(WorldEntity target)
	{
		gameObject.GetComponent<Animator>().speed = 1;
		base.startAction(target);
		entity_.changeState(WorldEntity.EntityState.Die);

		if (target is Monster)
		{
			EventDispatcher.onMonsterKilled(target as Monster);
		}
	}
	

	
	public void onDieLastFrame ()
	{
		entity_.gone_ = true;
		terminateAction();
	}

}
