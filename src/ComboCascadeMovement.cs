/*
 * Returns a set of grid items to their square's origin after a combo, with one linear tween each,
 * and reports completion once. startMovement stores the squares, plays the match sound, subscribes
 * to the game-exit event and starts a tween per item, passing the list index as the tween's
 * completion parameter. Each completion sets that index's flag in items_synced_, and when every
 * flag is set the component destroys itself and hands swap_direction_ to the callback. Exiting the
 * game or calling forceFinish stops the tweens early and removes the component; exiting also
 * clears the callback so it never fires.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ComboCascadeMovement : MonoBehaviour
{
	Action<int> callback_ = null;
	/// <summary>
	/// One flag per entry in items_, set as that item's tween finishes.
	/// </summary>
	bool[] items_synced_;
	List<Square> items_;
	int swap_direction_;
	
	public void startMovement( List<Square> items, int swap_direction, Action<int> movement_callback = null /*optional param*/ )
	{
		if ( items.Count == 0 )
			Debug.LogError( "No items are hole, but you are trying to re-fill the grid already." );
		
		callback_ = movement_callback;
		swap_direction_ = swap_direction;
		items_synced_ = new bool[ items.Count ];
		items_ = items;
		
		AudioManager.Instance.play( AudioManager.Channel.Sound, AudioManager.Instance.fx_match );
		
		EventDispatcher.OnExitGameHandler += OnExitGameHandler;
		
		for ( int i = 0; i < items.Count; ++i )
		{
			items[ i ].transform.localRotation = Quaternion.identity;
			
			startAnimation( items[ i ], i );
		}	
	}

	void OnExitGameHandler()
	{
		callback_ = null;
		
		for( int i =0; i < items_.Count; ++i)
		{
			iTween.Stop( items_[i].gameObject );	
		}
		EventDispatcher.OnExitGameHandler -= OnExitGameHandler;
		Destroy( this );
	}

	void OnDestroy()
	{
		EventDispatcher.OnExitGameHandler -= OnExitGameHandler;
	}
	
	void startAnimation( Square s, int index )
	{
		Hashtable args = new Hashtable();
		args.Add("name", "combo");
		// Duration scales with height. An item at local y 4 with world scale y 1 gets 4 / 1 / 2 =
		// 2 times the per-tile cascade time.
		args.Add(Constants.kTweenparam_Time, ((s.item_.transform.localPosition.y / s.item_.transform.lossyScale.y) / 2f) * Constants.kCascade_Time_Per_Tile );
		args.Add(Constants.kTweenparam_IsLocal, true);
		args.Add(Constants.kTweenparam_PosX, Vector3.zero.x);
		args.Add(Constants.kTweenparam_PosY, Vector3.zero.y);
		args.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
		args.Add(Constants.kTweenparam_OnComplete_Callback, "onTweenCompleted");
		args.Add(Constants.kTweenparam_OnComplete_params, index);
		args.Add(Constants.kTweenparam_EaseType, iTween.EaseType.linear);
		
		iTween.MoveTo( items_[index].item_.gameObject, args );
	}
	
	//IMPORTANT index is an internal variable of the object you iTween; IT IS NOT USER EDITABLE
	void onTweenCompleted( int index )
	{
		// An index outside the list still ends the movement: the callback fires and then the
		// component is removed.
		if ( index >= 0 && index < items_.Count )
		{
			items_synced_[ index ] = true;
			items_[ index ].item_.transform.localPosition = Vector3.zero;
			
			bool all_synced = true;
			foreach( bool b in items_synced_ )
			{
				if ( b == false )
				{
					all_synced = false;
					break;
				}
			}
			
			if ( all_synced )
			{
				DestroyImmediate( this );
				if ( callback_ != null )
					callback_( swap_direction_ );
			}
		}
		else
		{
			if ( callback_ != null )
				callback_( swap_direction_ );
			DestroyImmediate( this );
		}
	}
	
	public void forceFinish()
	{
		for ( int i = 0; i < items_.Count; ++i )
		{
			iTween.Stop( items_[ i ].item_.gameObject );
			items_[ i ].item_.transform.localPosition = Vector3.zero;
		}
		DestroyImmediate( this );
	}
}
