/*
 * Tracks a quantity of one resource type in a block, capped at Constants.kBlock_Max_Space, and
 * stretches the block's x scale to match that quantity.
 */
using UnityEngine;
using LFG_50;

public class Block : WorldEntity {

	public Resource.ResourceType resource_type_ = Resource.ResourceType.Hole;
	public int current_quantity_ = 0;

	public int spaceLeft(){
		return Constants.kBlock_Max_Space - current_quantity_;
	}

	public void addQuantity(int quantity){
		current_quantity_ += quantity;
		current_quantity_ = Mathf.Min(current_quantity_, Constants.kBlock_Max_Space);

		updateBlock();
	}

	public void reset(){
		current_quantity_ = 0;
		resource_type_ = Resource.ResourceType.Hole;
	}

	void updateBlock(){
		// A full block maps to x scale 2 and a half-full one to 1, while y keeps its current
		// value.
		transform.localScale = new Vector3(Mathf.Min(current_quantity_*2.0f/Constants.kBlock_Max_Space, 2.0f), transform.localScale.y, 1.0f);
	}
}
