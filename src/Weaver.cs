using UnityEngine;

/// <summary>
/// Upgrade rules come unchanged from Building.
/// </summary>
public class Weaver : Building {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
