/*
 * A Building subclass whose only addition is an empty per-frame Update method.
 */
using UnityEngine;

public class Bricklayer : Building {
	void Update () {
		
	}
}
