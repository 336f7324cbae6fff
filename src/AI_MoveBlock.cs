using UnityEngine;
using LFG_50;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class AI_MoveBlock : AI_Action 
{
	enum MoveBlockPhase {GoResourceStorage, CatchBlock, GoBuilding, DropBlock};
	
	
	private MoveBlockPhase current_phase_;
	private Block block_;
	public Building target_building_;
	private Dude dude_;
	private bool success_;
	private Transform Block_Pivot;
	
	public void initAction(Block block, Building target_building)
	{
		dude_ = GetComponent<Dude>();
		block_ = block;
		target_building_ = target_building;
		current_phase_ = MoveBlockPhase.GoResourceStorage;
		
		dude_.direction = Mathf.Sign(WorldManager.Instance.storage_.transform.position.x -this.transform.position.x);
		dude_.changeState(WorldEntity.EntityState.Walking);

		Block_Pivot = transform.FindChild("Block_Pivot");
	}
	
	public override void updateAction ()
	{
		float distance, step;
		switch(current_phase_)
		{
		case MoveBlockPhase.GoResourceStorage:
			distance = WorldManager.Instance.storage_.transform.position.x - this.transform.position.x;
			
			if(Mathf.Abs(distance) >= 0.1f)
			{
				step = -Time.deltaTime * dude_.getSpeed();
				transform.Translate( Mathf.Abs(distance) >=  Mathf.Abs(step) ? step : -Mathf.Abs(distance), 0 ,0);
			}
			else
			{
				current_phase_ = MoveBlockPhase.CatchBlock;
			}
			break;
			
		case MoveBlockPhase.CatchBlock:
			WorldManager.Instance.storage_.popBlock(block_);

			// Lo pasamos aa la mano
			SpriteRenderer block_sprite = block_.gameObject.GetComponent<SpriteRenderer>();
			switch (block_.resource_type_)
			{
			case Resource.ResourceType.Wood:
				block_sprite.color = Constants.kBlock_Wood_Color;
				break;
			case Resource.ResourceType.Stone:
				block_sprite.color = Constants.kBlock_Stone_Color;
				break;
			case Resource.ResourceType.Clay:
				block_sprite.color = Constants.kBlock_Clay_Color;
				break;
			case Resource.ResourceType.Cloth:
				block_sprite.color = Constants.kBlock_Cloth_Color;
				break;
			default:
				Debug.LogError("Carring a block that shoudn't be carried");
				block_sprite.color = Color.black;
				break;
			}

			block_.transform.parent = Block_Pivot;
			block_.transform.localPosition = Vector3.zero;
			block_.transform.localEulerAngles = Vector3.zero;
			block_.gameObject.SetActive(true);
			
			current_phase_ = MoveBlockPhase.GoBuilding;
			dude_.direction = Mathf.Sign(target_building_.build_pivot_.position.x - this.transform.position.x);
			AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_blockup);
			dude_.changeState(WorldEntity.EntityState.CarryBlock);
			break;
			
		case MoveBlockPhase.GoBuilding:
			distance = target_building_.build_pivot_.position.x - this.transform.position.x;
			
			if(Mathf.Abs(distance) > 0.01f)
			{
				step = -Time.deltaTime * dude_.getSpeed();
				transform.Translate((Mathf.Abs(distance) > Mathf.Abs(step)) ? step : -Mathf.Abs(distance), 0, 0);
			}
			else
			{
				current_phase_ = MoveBlockPhase.DropBlock;
			}
			break;
			
		case MoveBlockPhase.DropBlock:
			AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_blockdown);
			target_building_.addBlock(block_.resource_type_, block_.current_quantity_);
			Pool.Instance.returnItem<Block>(block_);
			success_ = true;
			dude_.makeIdle();
			break;
		}
	}
	
	public override void terminateAction ()
	{
		if(current_phase_ == MoveBlockPhase.GoBuilding)
			WorldManager.Instance.storage_.returnBlock(block_);
		else if(success_)
			Pool.Instance.returnItem<Block>(block_);
		
		base.terminateAction();
	}
}
