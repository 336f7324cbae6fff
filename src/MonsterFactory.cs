/*
 * Looks up monster prefabs by type in the configured list; the first match wins, and a missing
 * type logs an error and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterFactory : MonoBehaviour
{
	public static MonsterFactory Instance;

	public List<Monster> monster_factory_;

	public void Awake()
	{
		Instance = this;
	}

	public GameObject getMonsterPrefab(Monster.MonsterType type)
	{
		Monster result = monster_factory_.Find(obj => obj.type_ == type);

		if (result != null)
		{
			return result.gameObject;
		}

		Debug.LogError("No monster of type " + type.ToString() + " was found");
		return null;
	}
}
