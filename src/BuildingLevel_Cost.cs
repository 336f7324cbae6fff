/*
 * Serializable pairing of a resource type with an integer amount.
 */
using UnityEngine;
using System;


[Serializable]
public struct BuildingLevel_Cost
{
	public Resource.ResourceType resource_type_;
	public int amount_;
}
