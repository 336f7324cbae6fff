using UnityEngine;
using UnityEngine.EventSystems;

public class Puzzle_InputHandler : MonoBehaviour
{
	[SerializeField]
	bool locked_ = false;
	
	/// <summary>
	/// Holds the tile last selected so a drag only selects a new one after leaving it.
	/// </summary>
	Transform clicked_element_ = null; //prevents selecting the same tile twice consecutively
	Vector3 last_pos_; //the last known position of the touch
	
	private void Update()
	{
		if ( locked_ == false )
		{
			handleMobileInput();	
		}
	}
	
	void handleMobileInput()
	{
		if (Input.touchCount > 0)
		{
			// Only the first touch is read.
			Touch t = Input.GetTouch( 0 );
			Transform tile = click( t.position );
			
			if ( tile != null )
			{
				if ( t.phase == TouchPhase.Began )
				{
					//we are using this out of convinience for setting item effects
					PuzzleManager.Instance.OnPuzzleElementClicked( tile.GetComponent<Item>() );
					
					clicked_element_ = tile;
					last_pos_ = Camera.main.ScreenToWorldPoint( t.position );
				}
				else if ( t.phase == TouchPhase.Moved )
				{
					if ( clicked_element_ != null && tile != clicked_element_ )
					{
						Vector3 current_pos = Camera.main.ScreenToWorldPoint( t.position );
						
						float x = Mathf.Abs( last_pos_.x - current_pos.x );
						float y = Mathf.Abs( last_pos_.y - current_pos.y );
						
						//square is 1 unit; to be sure that we cross the tile, 0.5f is standard
						if ( x >= 0.5f || y >= 0.5f )
						{
							PuzzleManager.Instance.OnPuzzleElementClicked( tile.GetComponent<Item>() );
							
							clicked_element_ = tile;
							last_pos_ = current_pos;
						}
					}
				}
			}
			
			// Building picks happen on touch begin whether or not a tile was hit.
			if ( t.phase == TouchPhase.Began )
			{
				// A touch that begins off the grid holds no tile, so sliding onto the grid selects none.
				clicked_element_ = tile;
				Debug.Log( "Clicked" );
				Transform building = clickBuilding( t.position );
				if ( building != null )
				{
					Building b = building.gameObject.GetComponent<Building>();
					if ( b != null )
					{
						WorldManager.Instance.prioritizeBuilding( b );
					}
				}
			}
		}
	}
	
	/* PC VERSION IS DEPRECATED; NOT MAINTAINING VERSION INTEGRITY! */ 
	void handlePCInput()
	{
		Vector3 mouse_pos = Vector3.zero;
		if ( Input.GetMouseButtonDown( 0 ) )
		{
			mouse_pos = Input.mousePosition;
		}
		
		Transform tile = click( mouse_pos );
		if ( tile != null )
		{
			PuzzleManager.Instance.OnPuzzleElementClicked( tile.GetComponent<Item>() );	
		}
		
		Transform building = clickBuilding( mouse_pos );
		if ( building != null )
		{
			Building b = building.gameObject.GetComponent<Building>();
			if ( b != null )
			{
				WorldManager.Instance.prioritizeBuilding( b );
			}
		}
	}
	
	public bool isLocked()
	{
		return locked_;
	}
	
	/// <summary>
	/// Locks spell input together with the grid.
	/// </summary>
	public void lockInput()
	{
		locked_ = true;
		SpellsAndScrip.Instance.lockInput();
	}
	
	public void unlockInput()
	{
		locked_ = false;
		SpellsAndScrip.Instance.unlockInput();
	}
	
	Transform click( Vector2 screen_pos )
	{
		Ray ray = Camera.main.ScreenPointToRay( screen_pos );
		// Only colliders on the PuzzleGridItem layer count as tiles.
		int layerMask = 1 << LayerMask.NameToLayer("PuzzleGridItem");
		RaycastHit2D hit = Physics2D.Raycast( ray.origin, ray.direction, Mathf.Infinity, layerMask );
		
		if ( hit.collider != null )
			return hit.transform;
		return null;
	}
	
	Transform clickBuilding( Vector2 screen_pos )
	{
		Ray ray = Camera.main.ScreenPointToRay( screen_pos );
		int layerMask = 1 << LayerMask.NameToLayer("Building");
		RaycastHit2D hit = Physics2D.Raycast( ray.origin, ray.direction, Mathf.Infinity, layerMask );
		
		if ( hit.collider != null )
			return hit.transform;
		return null;
	}
}
