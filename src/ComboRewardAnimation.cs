/*
 * Spawns pooled reward tiles over the items of matched combos and runs them in two timed phases.
 * startAnimation stores the combos, the direction and the callback, and places the tiles at once.
 * After 0.05 s the delete callback receives the combos and the direction, then every tile starts
 * its fly-off animation, and 0.8 s later the component destroys itself. Destroying it terminates
 * every tile it created, so tiles still in flight go back to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ComboRewardAnimation : MonoBehaviour 
{
	Action<List<Combo>, int> deletePhaseCallback_;
	
	List<Combo> combo_list_;
	int swap_direction_;
	List<ComboRewardTile> tiles_;
	
	public void Awake()
	{
		EventDispatcher.OnExitGameHandler += OnExitGameHandler;
	}

	public void startAnimation( List<Combo> combo_list, int swap_direction, Action<List<Combo>, int> deletePhaseCallback = null )
	{
		EventDispatcher.OnStartNewGameHandler += forceTerminate;
		tiles_ = new List<ComboRewardTile>();
		swap_direction_ = swap_direction;
		
		combo_list_ = combo_list;
		deletePhaseCallback_ = deletePhaseCallback;
		
		startDeletePhase();
	}
	
	void OnExitGameHandler()
	{
		for( int i =0; i < tiles_.Count; ++i)
		{
			iTween.Stop( tiles_[i].gameObject );	
		}
		EventDispatcher.OnExitGameHandler -= OnExitGameHandler;
		Destroy( this );
	}

	void OnDestroy()
	{
		if ( tiles_ != null )
		{
			for ( int i =0; i < tiles_.Count; ++i )
				tiles_[ i ].terminate();
		}
		
		EventDispatcher.OnExitGameHandler -= OnExitGameHandler;
		EventDispatcher.OnStartNewGameHandler -= forceTerminate;
	}
	
	void startDeletePhase()
	{
		// Until the home building has a level of zero or more, only Grain combos spawn reward
		// tiles.
		bool home_built = WorldManager.Instance.getBuilding( Building.BuildingType.Home ).current_level_ >= 0;
		foreach( Combo combo in combo_list_ )
		{
			foreach( Item item in combo.members_ )
			{
				if ( !home_built && combo.resource_type_ != Resource.ResourceType.Grain )
					continue;
				
				
				// When the pool returns null, that item simply gets no tile.
				ComboRewardTile crt = Pool.Instance.getItem<ComboRewardTile>();
				if ( crt != null )
				{
					crt.transform.position = item.transform.position;
					tiles_.Add( crt );
					crt.resource_type_ = combo.resource_type_;
					crt.setTileColour();
				}
			}
		}
		
		Invoke("onDeletePhaseFinished", .05f );
	}
	
	void onDeletePhaseFinished()
	{
		if ( deletePhaseCallback_ != null )
			deletePhaseCallback_( combo_list_, swap_direction_ );
		
		startRewardPhaseAnimation();
	}
	
	void startRewardPhaseAnimation()
	{
		//for each prefab
		for ( int i = 0; i < tiles_.Count; ++i )
		{
			tiles_[ i ].startAnimation();
		}
		
		Invoke("onRewardPhaseAnimationFinished", .8f);
	}
	
	void onRewardPhaseAnimationFinished()
	{
		EventDispatcher.OnStartNewGameHandler -= forceTerminate;
		DestroyImmediate( this );
	}
	
	public void forceTerminate()
	{
		// Cancelling the pending delete phase keeps its callback from running after a forced end.
		CancelInvoke( "onDeletePhaseFinished" );
		onRewardPhaseAnimationFinished();
	}
}
