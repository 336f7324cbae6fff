using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class AI_Climb : AI_Action 
{
	
	private void Start ()
	{
	}
	
	
	private void Update ()
	{
	
	}
	
}
