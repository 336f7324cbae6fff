/*
 * Grid cell holding one Item and its column and row. Its helpers test for a hole and apply a
 * uniform alpha over white. When the hole animation completes, it restores a white tint and turns
 * the item into a Hole.
 */
using UnityEngine;

public class Square : MonoBehaviour
{
	public Item item_;
	
	/* stored for calculating grid position */
	public int grid_Pos_X;
	public int grid_Pos_Y;
	
	public void setPosition( int x, int y )
	{
		grid_Pos_X = x;
		grid_Pos_Y = y;
	}
	
	void onHoleAnimationComplete()
	{
		item_.sprite_.color = Color.white;
		item_.background_.color = Color.white;
		item_.setResource( Resource.ResourceType.Hole, true );
	}
	
	public bool isHole()
	{
		return item_.getResource() == Resource.ResourceType.Hole;
	}
	
	public void setOpacity( float opacity )
	{
		Color c = Color.white;
		c.a = opacity;
		item_.sprite_.color = c;
		item_.background_.color = c;
	}
}
