using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// Refills the grid, lifts every item above its slot and drops them back column by column, keeping
/// input locked until the last item lands.
/// </summary>
public class FillGridCascade : MonoBehaviour
{
	Hashtable h;
	int falling_squares_;
	
	Action callback_;
	
	public void startAnimation( float wait_delay = 0f, Action callback = null /*optional param*/ )
	{
		callback_ = callback;
		// Unlocked only in onTweenCompleted when falling_squares_ reaches zero.
		PuzzleManager.Instance.puzzle_input_handler.lockInput();
		falling_squares_ = 0;
		
		// Stops leftover tweens and restores alpha before items are moved, so an interrupted
		// cascade does not fight this one.
		reset();
		moveUp();
		
		// Runs after moveUp, so new resources are assigned while items sit above the grid.
		PuzzleManager.Instance.fillGrid();
		
		Invoke( "animate",wait_delay );
	}
	
	void animate()
	{
		//iterate from bottom to up; from right to left
		for ( int i = PuzzleManager.Instance.grid_columns_ - 1; i >= 0; --i )
		{
			for ( int j = PuzzleManager.Instance.grid_rows_ - 1; j >= 0; --j )
			{
				Item item = PuzzleManager.Instance.getTileItem( i, j );
				item.transform.localRotation = Quaternion.identity;
				Square s = item.transform.parent.GetComponent<Square>();
				// Lower rows wait longer and each column adds 0.2 s: with 8 rows, row 7 in column
				// 0 waits 0.25 * (8 - 6) = 0.5 s.
				float sort_delay = ( .25f * ( PuzzleManager.Instance.grid_rows_ - (j - 1) ) );
				sort_delay += i * .2f;
				initMovement( s, sort_delay );
			}
		}
	}
	
	/* The animation needs the items to be off screen when it happens; moving everything up a little */
	void moveUp()
	{
		float col_max_needed_shift = -1;
		
		PuzzleManager puzzzle_manager = PuzzleManager.Instance;
		
		//iterate from bottom to up; from right to left
		for ( int i = puzzzle_manager.grid_columns_ - 1; i >= 0; --i )
		{
			for ( int j = puzzzle_manager.grid_rows_ - 1; j >= 0; --j )
			{
				Item item = puzzzle_manager.getTileItem( i, j );
				Square s = item.transform.parent.GetComponent<Square>();
				// Within a column the running maximum row sets how far each item is lifted; higher
				// rows get a larger upOne.
				col_max_needed_shift = Mathf.Max( col_max_needed_shift, s.grid_Pos_Y );
				Vector3 newPos = new Vector3( s.transform.position.x, 0, s.transform.position.z );
				
				newPos += ( Vector3.up * ( puzzzle_manager.grid_pivot_.position.y / 2f ) );//this zeroes it
				
				newPos += (Vector3.up * (puzzzle_manager.grid_rows_ / 2f) * puzzzle_manager.grid_square_prefab_.transform.lossyScale.y / 2f);//spawns tiles transform at the first call of the UpdateBlocks, off screen
				
				newPos += ( Vector3.up * ( puzzzle_manager.grid_rows_ / 2 + 1) * puzzzle_manager.element_spacing_);//spawns tiles transform at the first call of the UpdateBlocks, off screen
				
				// With a maximum of 7, an item in row 3 is lifted by 7 - 3 + 1 = 5 steps of half a
				// square plus spacing.
				Vector3 upOne = Vector3.up * ( ( col_max_needed_shift - s.grid_Pos_Y ) + 1 );
				
				newPos += ( upOne * puzzzle_manager.grid_square_prefab_.transform.lossyScale.y / 2f );
				
				newPos += ( upOne * puzzzle_manager.element_spacing_);
				
				item.transform.position = newPos;
			}
		}
	}
	
	void initMovement( Square s, float delay = 0f )
	{
		Hashtable args = new Hashtable();
		args.Add(Constants.kTweenparam_Time, ((s.item_.transform.localPosition.y / s.item_.transform.lossyScale.y) / 2f) * Constants.kCascade_Time_Per_Tile );
		args.Add(Constants.kTweenparam_Delay, delay );
		args.Add(Constants.kTweenparam_IsLocal, true);
		args.Add(Constants.kTweenparam_PosX, Vector3.zero.x);
		args.Add(Constants.kTweenparam_PosY, Vector3.zero.y);
		args.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
		args.Add(Constants.kTweenparam_OnComplete_Callback, "onTweenCompleted");
		args.Add(Constants.kTweenparam_EaseType, iTween.EaseType.linear);
		
		iTween.MoveTo( s.item_.gameObject, args );
		// Counted per started tween; each completion decrements it.
		falling_squares_++;
	}
	
	void onTweenCompleted()
	{
		AudioManager.Instance.play( AudioManager.Channel.Sound, AudioManager.Instance.fx_tile_click );
		
		if ( --falling_squares_ <= 0 )
		{
			PuzzleManager.Instance.puzzle_input_handler.unlockInput();
			
			if ( callback_ != null )
				callback_();
			
			DestroyImmediate( this );
		}
	}

	/* In case the fall from top animation was interrupted */
	void reset()
	{
		for ( int i = PuzzleManager.Instance.grid_columns_ - 1; i >= 0; --i )
		{
			for ( int j = PuzzleManager.Instance.grid_rows_ - 1; j >= 0; --j )
			{
				Item item = PuzzleManager.Instance.getTileItem( i, j );	
				item.resetAlpha();
				iTween.Stop( item.gameObject );
			}
		}
	}
	
	public void forceQuit()
	{
		reset();
		DestroyImmediate( this );
	}
}
