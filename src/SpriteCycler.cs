/*
 * Plays a frame animation by swapping a SpriteRenderer's sprite on a coroutine, then tells the
 * owning Item and disables itself. StartCycling resets the index, resolves the renderer and
 * restarts the coroutine; disabling the component stops it.
 */
using UnityEngine;
using System.Collections;

public class SpriteCycler : MonoBehaviour
{
	[Tooltip("The seconds each frame waits before changing to the next sprite.")]
	[Space]
	private float secondsPerFrame = .05f;

	[Tooltip("SpriteRenderer to which the sprites will be set. Automatically getted if it was not setted in the inspector.")]
	[Space]
	public SpriteRenderer spriteRenderer;
	
	public bool loop;

	[Tooltip("The ordered array of sprites that are going to be setted.")]
	[Space]
	public Sprite[] sprites;
	private int _cycleIndex;

	//payload
	public Item father;

	void Start ()
	{

	}
	
	void OnEnable()
	{
		
	}
	
	void OnDisable()
	{
		StopCycling();
	}
	
	public void StartCycling()
	{
		_cycleIndex = 0;
		if (spriteRenderer == null) 
		{
			Debug.Log ("null");
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		StopCycling();
		// Starting a coroutine on an inactive object fails, so nothing runs until it is called
		// again while active.
		if (gameObject.activeInHierarchy) 
		{
			StartCoroutine("CoroutineCycleSprites");
		}
	}
	
	public void StopCycling()
	{
		// The string form stops only coroutines started by name, which is why StartCycling uses it
		// too.
		StopCoroutine("CoroutineCycleSprites");
	}
	
	IEnumerator CoroutineCycleSprites()
	{

		do 
		{
			_cycleIndex = 0;
			while(_cycleIndex < sprites.Length)
			{
				spriteRenderer.sprite = sprites[_cycleIndex++];
				yield return new WaitForSeconds(secondsPerFrame);
			}
		} while (sprites.Length > 0 && loop);
		
		father.onSpriteCyclerEnded ();
		this.enabled = false;
	}
}
