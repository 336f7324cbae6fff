/*
 * Destroys the explosion's own game object once OnExplosionEnded is called.
 */
using UnityEngine;

public class BombExplosion : MonoBehaviour {

	public void OnExplosionEnded(){
		Destroy(gameObject);	
	}
}
