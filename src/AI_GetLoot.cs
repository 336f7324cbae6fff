using UnityEngine;
using LFG_50;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class AI_GetLoot : AI_Action 
{
	private GameObject loot_item_;
	
	public void initAction(WorldEntity target)
	{
		base.startAction(target);

		EventDispatcher.OnDayChangedHandler += onDayChanged;

		entity_.changeState(WorldEntity.EntityState.Looting);
	}
	
	public void onLootAnimationPhase2 ()
	{
		target_.changeState(WorldEntity.EntityState.Opened);
		TreasureChest treasure = target_.GetComponent<TreasureChest>();
		Inventory.InventoryItem loot = treasure.getLoot();
		string resource_name = Inventory.GetResourcesPath(loot);
		loot_item_ = Instantiate(Resources.Load(resource_name), transform.position, Quaternion.identity) as GameObject;
		GameManager.Instance.inventory_.loot(loot);
		EventDispatcher.OnLootItem();
	}

	public void onLootAnimationFinished ()
	{
		EventDispatcher.OnDayChangedHandler -= onDayChanged;
		if(loot_item_ != null)
			Destroy(loot_item_);
		entity_.makeIdle();
	}

	public void onDayChanged(int value)	{ onLootAnimationFinished(); }

	public override void terminateAction ()
	{
		EventDispatcher.OnDayChangedHandler -= onDayChanged;
		base.terminateAction();
	}
}
