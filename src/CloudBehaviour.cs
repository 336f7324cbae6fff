/*
 * Each cloud's finished tween asks MainMenuCloudManager to reposition it by index.
 */
using UnityEngine;

public class CloudBehaviour : MonoBehaviour {

	public int index = 0;

	public void OnTweenCompleted()
	{
		MainMenuCloudManager.Instance.RepositionMe(index);
	}
}
