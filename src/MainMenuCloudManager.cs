/*
 * Drifts paired cloud objects horizontally across the main menu, all in one randomly chosen
 * direction. Start picks the direction and launches a linear DOTween move for each index. The
 * clouds and clouds_c arrays are parallel: each index is moved with the same target and duration,
 * so clouds_c must be at least as long as clouds. When a clouds_c tween finishes it calls that
 * object's CloudBehaviour.OnTweenCompleted. RepositionMe puts a pair back beyond the starting edge
 * and starts the move again.
 */
using UnityEngine;
using DG.Tweening;


public class MainMenuCloudManager : MonoBehaviour
{
	private static MainMenuCloudManager _Instance;

	public GameObject[] clouds;
	public GameObject[] clouds_c;

	public Tweener moveTween;

	/// <summary>
	/// Horizontal edges where moves end, and the band that each new y is drawn from; these are
	/// static, so every instance shares them.
	/// </summary>
	private static float maxX = 5.0f;
	private static float minX = -5.0f;
	private static float maxY = 5.5f;
	private static float minY = 4.6f;

	/// <summary>
	/// Because the bounds are ints, Random.Range returns whole seconds from 80 to 199 for a full
	/// edge-to-edge crossing.
	/// </summary>
	private static int minTime = 80;
	private static int maxTime = 200;

	private bool movingLeft = true;
	public static MainMenuCloudManager Instance {

		get {
			return _Instance;
		}
	}
	void Awake () {	
		_Instance = this;
	}

	void OnDestroy() {
		_Instance = null;
		// Undoes the subscription made in Start so the static event no longer calls into a
		// destroyed instance.
		EventDispatcher.OnExitGameHandler -= UnPauseClouds;
	}
	void Start () 
	{
		EventDispatcher.OnExitGameHandler += UnPauseClouds;
		
		// Either direction is equally likely; moving right mirrors every cloud by negating its
		// x-scale.
		if(Random.Range (0f, 2f) < 1)
		{
			movingLeft = true;

		}
		else
		{
			movingLeft = false;

			foreach(GameObject go in clouds)
			{
				go.transform.localScale = new Vector3(-go.transform.localScale.x, go.transform.localScale.y, go.transform.localScale.z);
			}

			foreach(GameObject go in clouds_c)
			{
				go.transform.localScale = new Vector3(-go.transform.localScale.x, go.transform.localScale.y, go.transform.localScale.z);
			}

		}

		for(int i = 0; i < clouds.Length; i++)
		{
			if(movingLeft)
				MoveLeft(i);
			else
				MoveRight(i);
		}
	}
	public void UnPauseClouds()
	{
		// DOTween.PlayAll resumes every tween in the game, not only the clouds, and PauseAll
		// likewise pauses all of them.
		DOTween.PlayAll();
	}
	public void PauseClouds()
	{
		DOTween.PauseAll();
	}
	private void MoveLeft(int index)
	{
		SetCloudInRandomYCoord(index);
		
		
		float time = Random.Range(minTime, maxTime);
		float totalDistance = maxX - minX;
		// This simplifies to x - minX, the distance still to travel: at x = 0 it is 5 of 10, so a
		// roll of 100 seconds lasts 50, keeping the speed near totalDistance/time.
		float distance = totalDistance - (maxX-clouds[index].transform.localPosition.x);
		float durationMod = distance / totalDistance;
		float duration = time * durationMod;
		
		// SetUpdate(true) runs on unscaled time, so clouds keep moving when timeScale is zero;
		// only the clouds_c tween gets the completion callback.
		clouds[index].transform.DOMoveX(minX, duration, false).SetEase (Ease.Linear).SetUpdate(true);
		clouds_c[index].transform.DOMoveX(minX, duration, false).SetEase (Ease.Linear).SetUpdate(true).OnComplete(clouds_c[index].GetComponent<CloudBehaviour>().OnTweenCompleted);
	}
	private void MoveRight(int index)
	{
		SetCloudInRandomYCoord(index);

		float time = Random.Range(minTime, maxTime);
		float totalDistance = maxX - minX;
		// A repositioned cloud at minX - 2 = -7 travels 12, a factor of 1.2, so the duration can
		// exceed the rolled time.
		float distance = maxX-clouds[index].transform.localPosition.x;
		float durationMod = distance / totalDistance;
		float duration = time * durationMod;
		clouds[index].transform.DOMoveX(maxX, duration, false).SetEase (Ease.Linear).SetUpdate(true);
		clouds_c[index].transform.DOMoveX(maxX, duration, false).SetEase (Ease.Linear).SetUpdate(true).OnComplete(clouds_c[index].GetComponent<CloudBehaviour>().OnTweenCompleted);
	}

	public void RepositionMe(int index)
	{
		Reposition(index);
	}
	private void Reposition(int index)
	{
		// With a float bound this is the float overload, giving an offset from 0 to 2.5 so
		// restarted clouds begin off the edge at staggered distances.
		float diff = Random.Range(0, maxX*0.5f);
		if(movingLeft)
		{
			//on the right --- right to left
			clouds[index].transform.localPosition = new Vector3(maxX+diff, clouds[index].transform.localPosition.y, clouds[index].transform.localPosition.z);
			clouds_c[index].transform.localPosition = new Vector3(maxX+diff, clouds_c[index].transform.localPosition.y, clouds_c[index].transform.localPosition.z);
			MoveLeft(index);
		}
		else
		{
			//left to right
			clouds[index].transform.localPosition = new Vector3(minX-diff, clouds[index].transform.localPosition.y, clouds[index].transform.localPosition.z);
			clouds_c[index].transform.localPosition = new Vector3(minX-diff, clouds_c[index].transform.localPosition.y, clouds_c[index].transform.localPosition.z);
			
			MoveRight(index);
		}
	
	}

	private void SetCloudInRandomYCoord(int index)
	{
		// Both objects of a pair get the same y so they stay aligned.
		float rangeY = Random.Range(minY, maxY);
		
		clouds[index].transform.localPosition = new Vector3(clouds[index].transform.localPosition.x, rangeY, clouds[index].transform.localPosition.z);
		clouds_c[index].transform.localPosition = new Vector3(clouds_c[index].transform.localPosition.x, rangeY, clouds_c[index].transform.localPosition.z);

	}
}
