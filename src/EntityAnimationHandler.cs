using UnityEngine;

/// <summary>
/// Has no behaviour; the Unity callbacks are empty.
/// </summary>
public class EntityAnimationHandler : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
