/*
 * Represents one puzzle tile. It shows the sprite and background for its resource, at the linked
 * building's level, in the current day or night state, and it carries tile effects. When an
 * Explode tile is matched, onMatch gives its in-grid neighbours Remove or Remove2 effects,
 * rotating each explosion frame by the neighbour's offset from the centre, and calls hurtDude.
 * When a Remove or Remove2 tile's sprite cycle ends, the tile becomes a Hole. An Explode effect
 * that is not matched expires after a set number of successful combo movements, and a finished
 * fade adds to PuzzleManager's waitFlag.
 */
using UnityEngine;
using System.Collections;

public class Item : MonoBehaviour
{
	public enum Effect{ None, Explode, Remove, Remove2 }
	
	[SerializeField]
	Resource.ResourceType current_resource_type_;
	
	public Effect current_effect_ = Effect.None;
	
	public SpriteRenderer sprite_;
	public SpriteRenderer background_;
	
	public Sprite[] backgrounds_day;
	public Sprite[] backgrounds_night;
	
	public GameObject selected_frame_;
	public GameObject explosion_frame_;
	
	[System.NonSerialized]
	public int using_level = -1;
	
	/// <summary>
	/// Number of successful combo movements an unmatched Explode effect lasts. With the default of
	/// 5, the fifth one clears it.
	/// </summary>
	public int comboes_to_despawn_explosion_ = 5;
	int comboes_since_effect_applied_ = 0;
	
	/// <summary>
	/// Set by onMatch and cleared by onSpriteCyclerEnded. While set, the Explode countdown pauses.
	/// </summary>
	bool matching = false;
	
	public float fadeSpeed = 4f;
	
	
	/// <summary>
	/// Offset from the exploding tile as column then row, each from -1 to 1. onMatch writes it and
	/// setEffect reads it to rotate the frame.
	/// </summary>
	public int[] pos;

	public void Awake()
	{
		pos = new int[2];
		
		EventDispatcher.OnSuccesfullComboMovementHandler += onComboSuccesfull;
	}
	
	void OnDestroy()
	{
		EventDispatcher.OnSuccesfullComboMovementHandler -= onComboSuccesfull;
	}
	
	public void onComboSuccesfull()
	{
		if ( current_effect_ == Effect.Explode && matching == false )
		{
			++comboes_since_effect_applied_;
			if ( comboes_since_effect_applied_ >= comboes_to_despawn_explosion_ )
			{
				comboes_since_effect_applied_ = 0;
				current_effect_ = Effect.None;
				explosion_frame_.SetActive( false );
			}
		}
	}
	
	public void onEnterDay()
	{
		update_item();		
	}
	
	public void onEnterNight()
	{
		update_item();
	}
	
	public void update_item( bool change_background = true )
	{
		// Refreshing the visuals also clears any effect, so a switch between day and night drops
		// explosions.
		current_effect_ = Effect.None;
		explosion_frame_.SetActive( false );
		
		if ( current_resource_type_ == Resource.ResourceType.Hole )
		{
			sprite_.sprite = null;
			background_.sprite = null;
		}
		else
		{
			Resource resource = ResourceFactory.Instance.getResource( current_resource_type_ );
			Building building = WorldManager.Instance.getBuildingByResource( current_resource_type_ );
			// The building is used without a null check, so every non-Hole resource needs a
			// matching building.
			int real_level = building.current_level_;
			using_level  = real_level;
			
			if ( resource != null )
			{
				if ( WorldManager.Instance.isDay() )
				{
					sprite_.sprite = resource.getDaySpriteByLevel( real_level );
				}
				else
				{
					// At night, while the dragon is active, resources whose night effect is Spawn
					// show the dragon sprite instead of their level sprite.
					if ( WorldManager.Instance.isDragonActive() && resource.night_effect_ == Resource.NightEffectType.Spawn )
					{
						sprite_.sprite = resource.getDragonSprite();
					}
					else
					{
						sprite_.sprite = resource.getNightSpriteByLevel( real_level );
					}
				}
			}
			
			if ( change_background )
			{
				if ( WorldManager.Instance.isDay() )
				{
					background_.sprite = backgrounds_day[ Random.Range( 0, backgrounds_day.Length ) ];
				}
				else
				{
					background_.sprite = backgrounds_night[ Random.Range( 0, backgrounds_night.Length ) ];
				}
			}
		}
	}
	
	public void select()
	{
		selected_frame_.SetActive( true );
	}
	
	public void deselect()
	{
		selected_frame_.SetActive( false );
	}
	
	public Resource.ResourceType getResource()
	{
		return current_resource_type_;
	}
	
	public void setResource( Resource.ResourceType resource, bool update )
	{
		current_resource_type_ = resource;
		if ( update )
			update_item();
	}
	
	public void launchFadeInAnimation()
	{
		TileFadeIn fadein = gameObject.AddComponent<TileFadeIn>();
		fadein.start( this );
	}
	
	public void launchFadeInOutAnimation()
	{
		TileFadeInOut fade_in_out = gameObject.AddComponent<TileFadeInOut>();
		fade_in_out.start( this );
	}
	
	public void setEffect( Effect effect )
	{
		this.current_effect_ = effect;
		
		if ( current_effect_ == Effect.Explode )
		{
			comboes_since_effect_applied_ = 0;
			explosion_frame_.SetActive( true );
			explosion_frame_.transform.localEulerAngles = new Vector3( 0, 0, 0 );
			explosion_frame_.GetComponent<SpriteCycler>().sprites = ResourceFactory.Instance.corruptionFrames;
			explosion_frame_.GetComponent<SpriteCycler>().StartCycling();
		}
		else if ( current_effect_ == Effect.Remove )
		{
			explosion_frame_.SetActive( true );
			explosion_frame_.transform.localEulerAngles = new Vector3( 0, 0, getRotationAngles( pos ) );
			explosion_frame_.GetComponent<SpriteCycler>().sprites = ResourceFactory.Instance.explosion1Frames;
			explosion_frame_.GetComponent<SpriteCycler>().StartCycling();
		}
		else if ( current_effect_ == Effect.Remove2 )
		{
			explosion_frame_.SetActive( true );
			explosion_frame_.transform.localEulerAngles = new Vector3( 0, 0, getRotationAngles( pos ) );
			explosion_frame_.GetComponent<SpriteCycler>().sprites = ResourceFactory.Instance.explosion2Frames;
			explosion_frame_.GetComponent<SpriteCycler>().StartCycling();
		}
		else
		{
			// None, and any other value, arrives here; the effect has still been stored above.
			Debug.LogError("Effect not found.");
		}
	}
	
	/// <summary>
	/// Maps a neighbour offset to a frame rotation in degrees. For example, (0, -1) gives 90 and
	/// (-1, 0) gives 180; the centre and any unlisted offset give 0.
	/// </summary>
	int getRotationAngles( int[] pos )
	{
		if ( pos[ 0 ] == 0 && pos[ 1 ] == 0 )
			return 0;
		if ( pos[ 0 ] == 0 && pos[ 1 ] == -1 )
			return 90;
		if ( pos[ 0 ] == 0 && pos[ 1 ] == 1 )
			return 270;
		if ( pos[ 0 ] == 1 && pos[ 1 ] == 0 )
			return 0;
		if ( pos[ 0 ] == 1 && pos[ 1 ] == -1 )
			return 0;
		if ( pos[ 0 ] == 1 && pos[ 1 ] == 1 )
			return 270;
		if ( pos[ 0 ] == -1 && pos[ 1 ] == 0 )
			return 180;
		if ( pos[ 0 ] == -1 && pos[ 1 ] == -1 )
			return 90;
		if ( pos[ 0 ] == -1 && pos[ 1 ] == 1 )
			return 180;
		else
			return 0;//error case
	}
	
	public void onMatch()
	{
		matching = true;
		if ( current_effect_ == Effect.Explode )
		{
			Square s = transform.parent.GetComponent<Square>();
			// Rows and columns outside the grid are skipped. An Explode tile in column 0 therefore
			// affects only its own column and the one to its right.
			for ( int i = -1; i < 2; ++i )
			{
				if ( s.grid_Pos_Y + i < 0 || s.grid_Pos_Y + i >= PuzzleManager.Instance.grid_rows_ )
					continue;
				
				for ( int j = -1; j < 2; ++j )
				{
					if ( s.grid_Pos_X + j < 0 || s.grid_Pos_X + j >= PuzzleManager.Instance.grid_columns_ )
						continue;
					
					Item item = PuzzleManager.Instance.getTileItem( s.grid_Pos_X + j, s.grid_Pos_Y + i );
					item.pos[ 0 ] = j;
					item.pos[ 1 ] = i;
					
					if ( j != 0 || i != 0 )
					{
						// Orthogonal neighbours get Remove2 and diagonal ones get Remove; the
						// centre keeps its Explode effect.
						if ( j == 0 || i == 0 )
						{
							item.setEffect( Effect.Remove2 );
						}
						else
						{
							item.setEffect( Effect.Remove );
						}
					}	
				}
			}
			WorldManager.Instance.hurtDude( Constants.kEffect_Explosion_Damage );
			AudioManager.Instance.play( AudioManager.Channel.Sound, AudioManager.Instance.fx_tile_explode );
		}
	}
	
	public void resetAlpha()
	{
		SpriteRenderer s = sprite_;
		SpriteRenderer bg = background_;
		s.color = new Color( s.color.r, s.color.g, s.color.b, 1f );
		bg.color = new Color( bg.color.r, bg.color.g, bg.color.b, 1f );
	}
	
	public void fadeTileToAlpha( float delay )
	{
		if ( isActiveAndEnabled)
			StartCoroutine( coroutineColourFadeAnimation( delay ) );
	}
	
	IEnumerator coroutineColourFadeAnimation( float delay )
	{
		yield return new WaitForSeconds( delay );
		
		SpriteRenderer s = sprite_;
		SpriteRenderer bg = background_;
		
		// Only the sprite's alpha ends the loop. With fadeSpeed 4, a fully opaque tile reaches 0
		// after about 0.25 s of frames.
		while ( s.color.a > 0 )
		{
			s.color = new Color( s.color.r, s.color.g, s.color.b, Mathf.Clamp( s.color.a - ( fadeSpeed * Time.deltaTime ), 0f, 1f ) );
			bg.color = new Color( bg.color.r, bg.color.g, bg.color.b, Mathf.Clamp( bg.color.a - ( fadeSpeed * Time.deltaTime ), 0f, 1f ) );
			
			yield return new WaitForEndOfFrame();
		}
		
		// Each finished fade adds one to waitFlag, so PuzzleManager can count tiles that have
		// faded out.
		PuzzleManager.Instance.waitFlag += 1;
	}
	
	public void onSpriteCyclerEnded()
	{
		matching = false;
		// Only Remove and Remove2 turn the tile into a Hole; matching is cleared in every case,
		// which lets the Explode countdown resume.
		if ( current_effect_ == Effect.Remove || current_effect_ == Effect.Remove2 )
			setResource( Resource.ResourceType.Hole, true );
		
	}
}
