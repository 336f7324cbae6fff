/*
 * Animates a pooled reward tile from a matched item toward the world target for its resource, then
 * returns the tile to the pool. Start caches the candidate targets from WorldManager.
 * setTileColour tints the tile by resource and by day or night. startAnimation picks the target at
 * launch and runs three parallel 0.8 s tweens: a move, a shrink to 0.3 scale and a fade to 0.2
 * alpha. The move's completion, or the start of a new game, calls terminate, which stops the
 * tweens, unsubscribes and hands the tile back to the pool. The side used for night targets is
 * static, so swapSide on any tile changes it for all.
 */
using UnityEngine;
using System.Collections;

public class ComboRewardTile : MonoBehaviour
{
	/// <summary>
	/// Points at whichever tile last ran Awake.
	/// </summary>
	public static ComboRewardTile Instance;
	public Resource.ResourceType resource_type_;
	
	public SpriteRenderer sprite;
	
	Transform destination;
	Transform storage;
	Transform healthBar;
	Transform spellContainer;
	Transform leftSide;
	Transform rightSide;
	Transform swordAndShield;
	
	/// <summary>
	/// Shared by every tile. A positive value sends night resources other than Wood and Stone to
	/// the right side; any other value sends them to the left.
	/// </summary>
	static int side;
	
	public void Awake() 
	{
		Instance = this;
	}

	public void swapSide(int s)
	{
		side = s;
	}
	
	public void Start()
	{
		storage = WorldManager.Instance.storage_.transform;
		healthBar = WorldManager.Instance.health_bar;
		spellContainer = WorldManager.Instance.spellContainer;
		leftSide = WorldManager.Instance.left_side_;
		rightSide = WorldManager.Instance.right_side_;
		swordAndShield = WorldManager.Instance.sword_and_shield;
		
		// Storage is only the fallback; setTileDestination makes the real choice at launch.
		destination = storage;
	}

	public void startAnimation()
	{
		// Subscribed on each launch and removed in terminate, so starting a new game returns
		// in-flight tiles to the pool.
		EventDispatcher.OnStartNewGameHandler += terminate;
		
		Hashtable args;
		args = new Hashtable();
		args.Add(Constants.kTweenparam_Time, .8f);
		args.Add(Constants.kTweenparam_IsLocal, true );
		
		setTileDestination();
		
		args.Add(Constants.kTweenparam_PosX, destination.position.x );
		args.Add(Constants.kTweenparam_PosY, destination.position.y );
		
		args.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
		args.Add(Constants.kTweenparam_OnComplete_Callback, "terminate");
		
		args.Add(Constants.kTweenparam_EaseType, iTween.EaseType.easeInBack);
		
		iTween.MoveTo( this.gameObject, args );
		
		args = new Hashtable();
		// Resetting the scale to 1 first means each run shrinks from full size, whatever scale an
		// earlier run left.
		gameObject.transform.localScale = new Vector3( 1f, 1f, 1f );
		args.Add(Constants.kTweenparam_Time, .8f);
		args.Add(Constants.kTweenparam_IsLocal, true );
		args.Add(Constants.kTweenparam_Scale, new Vector3( .3f, .3f, 1f ) );
		args.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
		args.Add(Constants.kTweenparam_EaseType, iTween.EaseType.easeInBack );
		
		iTween.ScaleTo( this.gameObject, args );
		
		args = new Hashtable();
		args.Add(Constants.kTweenparam_Time, .8f);
		args.Add(Constants.kTweenparam_IsLocal, true );
		args.Add(Constants.kTweenparam_From, sprite.color );
		args.Add(Constants.kTweenparam_To, new Color( sprite.color.r, sprite.color.g, sprite.color.b, .2f ) );
		args.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
		// iTween passes each interpolated colour to onColorUpdated, which writes it to the sprite.
		args.Add(Constants.kTweenparam_OnUpdate_Callback, "onColorUpdated");
		args.Add(Constants.kTweenparam_EaseType, iTween.EaseType.easeInBack );
		
		iTween.ValueTo( this.gameObject, args );
	}
	
	void onColorUpdated( Color color )
	{
		sprite.color = color;
	}
	
	public void setTileColour()
	{
		if ( WorldManager.Instance.isDay() )
		{
			switch( resource_type_ )
			{
				case Resource.ResourceType.Grain:
				{
					sprite.color = Constants.kBlock_Grain_Color;				
				}
				break;
				
				case Resource.ResourceType.Wood:
				{
					sprite.color =  Constants.kBlock_Wood_Color;
				}
				break;
				
				case Resource.ResourceType.Stone:
				{
					sprite.color =  Constants.kBlock_Stone_Color;
				}
				break;
				
				case Resource.ResourceType.Clay:
				{
					sprite.color =  Constants.kBlock_Clay_Color;
				}
				break;
				
				case Resource.ResourceType.Cloth:
				{
					sprite.color =  Constants.kBlock_Cloth_Color;
				}
				break;
				case Resource.ResourceType.Mana:
				{
					sprite.color =  Constants.kBlock_Mana_Color;
				}
				break;
				
				default:
				{
					sprite.color = Color.white;
				}
				break;
			}
		}
		else
		{
			if ( resource_type_ == Resource.ResourceType.Wood ||
				resource_type_ == Resource.ResourceType.Stone )
			{
				sprite.color = Color.white;
			}
			else
			{
				sprite.color = Constants.kNight_Block_Color;
			}
		}
	}
	
	void setTileDestination()
	{
		if ( WorldManager.Instance.isDay() )
		{
			if ( resource_type_ == Resource.ResourceType.Grain )
			{
				destination = healthBar;
			}
			else if ( resource_type_ == Resource.ResourceType.Mana )
			{
				destination = spellContainer;	
			}
			else
			{
				destination = storage;
			}
		}
		else
		{
			// At night, Wood and Stone fly to the sword and shield; everything else goes to the
			// side picked by the static side value.
			if ( resource_type_ == Resource.ResourceType.Wood ||
				resource_type_ == Resource.ResourceType.Stone )
			{
				destination = swordAndShield;
			}
			else
			{
				destination = side > 0 ? rightSide : leftSide;
			}
		}
	}
	
	public void terminate()
	{
		iTween.Stop( gameObject );
		EventDispatcher.OnStartNewGameHandler -= terminate;
		Pool.Instance.returnItem<ComboRewardTile>( this );
	}
}
