using UnityEngine;

/// <summary>
/// No behaviour: both handlers are empty.
/// </summary>
public class MonsterManager : MonoBehaviour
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
