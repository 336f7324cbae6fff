/*
 * Serializable record of one match: its resource type plus lists of matched items and grid
 * coordinates; length reads zero when the item list is null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Combo 
{
	public Resource.ResourceType resource_type_;
	public List<Item> members_;
	public List<Vector2_Int> coords_;
	
	public Combo(){}
	
	public Combo( Resource.ResourceType resource )
	{
		resource_type_ = resource;
		members_ = new List<Item>();
		coords_ = new List<Vector2_Int>();
	}
	
	public int length
	{
		get{ return members_ == null ? 0 : members_.Count; }
	}
}
