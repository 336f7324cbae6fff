/*
 * Returns the first Resource in the configured list whose type matches, or null if none does; it
 * also holds sprite frame arrays.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceFactory : MonoBehaviour
{
	public static ResourceFactory Instance;

	public List<Resource> resource_factory_;

	public Sprite[] corruptionFrames;
	public Sprite[] explosion1Frames;
	public Sprite[] explosion2Frames;

	public void Awake()
	{
		Instance = this;
	}

	public Resource getResource(Resource.ResourceType type)
	{
		return resource_factory_.Find(obj => obj.type_ == type);
	}
}
