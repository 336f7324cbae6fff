/*
 * Keeps pre-instantiated, inactive copies of configured prefabs under this object and hands them
 * out by component type. Awake fills each entry's list; getItem finds the first entry whose prefab
 * has component T and activates its first inactive copy. returnItem and endSonsOnLevelExit
 * deactivate copies and park them here for reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pool : MonoBehaviour {
	public static Pool Instance;

	public List<PoolableItem> items_;

	public void Awake() {
		Instance = this;
		// The foreach gives a struct copy, but items_ is a shared list reference, so Add still
		// fills the configured entry; items_ must be non-null.
		foreach(PoolableItem item in items_) {
			for(int i = 0; i < item.number_; i++) {
				GameObject item_to_poolify = Instantiate(item.gameobject_, Vector3.zero, Quaternion.identity) as GameObject;
				item_to_poolify.transform.parent = transform;
				item_to_poolify.SetActive(false);
				item.items_.Add(item_to_poolify);
			}
		}
	}

	public T getItem<T>() where T : MonoBehaviour {
		foreach(PoolableItem item in items_) {
			if(item.gameobject_.GetComponent<T>() != null) {
				try {
					GameObject result = item.items_.Find((GameObject obj) => {
						return obj.activeSelf == false;
					}
					);
					if(result != null)
					{
						result.gameObject.SetActive(true);
						return result.GetComponent<T>();
					}
				}catch (UnityEngine.UnityException)
				{
					Debug.LogError("It appears that something that shouldn't be null is, but how?");
				}
				// Only the first matching prefab is searched, and the pool never grows: if every
				// copy is active the result is null.
				break;
			}
		}


		return null;
	}

	public void endSonsOnLevelExit() {
	
		// The true argument also stops iTween animations on the children.
		iTween.Stop(gameObject, true);
		foreach(Transform child in transform) {
			if(child.gameObject.activeSelf) {
				child.gameObject.SetActive(false);
				child.transform.parent = transform;
				child.gameObject.transform.position = Vector3.zero;
			}
		}
	}
	
	public void returnItem<T>(T item) where T : MonoBehaviour {
		item.gameObject.SetActive(false);
		item.transform.parent = transform;
		item.gameObject.transform.position = Vector3.zero;
		item.transform.localRotation = Quaternion.identity;
	}
}

[System.Serializable]
public struct PoolableItem {
	public GameObject gameobject_;
	public int number_;
	public List<GameObject> items_;
}
