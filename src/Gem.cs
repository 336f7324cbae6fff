using UnityEngine;
using LFG_50;

/// <summary>
/// Has no behaviour beyond WorldEntity; the Unity callbacks are empty.
/// </summary>
public class Gem : WorldEntity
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
