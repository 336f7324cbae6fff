using UnityEngine;
using LFG_50;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class AI_Action : MonoBehaviour 
{
	protected WorldEntity entity_;
	protected WorldEntity target_ = null;
	
	public virtual void startAction(WorldEntity target = null)
	{
		target_ = target;
		
		if(entity_ == null)
			entity_ = gameObject.GetComponent<WorldEntity>();
	}
	
	public virtual void updateAction()
	{
	}
	
	public virtual void onActionAnimationFinished()
	{
	}
	
	public virtual void terminateAction()
	{
		if(entity_ != null)
			entity_.current_AI_Activity_ = null;
		destroyAction();
	}
	
	public void destroyAction()
	{
		Destroy(this);
	}
	
	protected bool isTargetActor()
	{
		return target_ is Monster || target_ is Dude;
	}
	
	protected bool isTargetLoot()
	{
		return target_.isLoot(); 
	}	
	
	protected bool amIDude()
	{
		return entity_ is Dude;
	}
	
	protected bool amIMonster()
	{
		return entity_ is Monster;
	}

	protected float side()
	{
		return target_.transform.position.x >= entity_.transform.position.x ? 1 : -1;
	}
}
