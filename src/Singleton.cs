/*
 * A lazily found single instance of a MonoBehaviour subclass: Instance finds an existing T or
 * creates a hidden holder object, and Awake keeps the first and destroys duplicates.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour 
{
	private static T _instance;
	
	public static T Instance {
		get {
			if(_instance == null) {
				
				_instance = FindObjectOfType(typeof(T)) as T;
				
				if(_instance == null) {
					GameObject container = new GameObject();
					container.hideFlags = HideFlags.HideAndDontSave;
					_instance = container.AddComponent<T>();
				}
				
			} //endif
			return _instance;
		}  
	}
	public virtual void Awake() {			
		DontDestroyOnLoad(gameObject);
		if(_instance == null) 
		{
			_instance = this as T; 
		}
		else if(_instance != this) 
		{
			Destroy(gameObject);
			
		}
	}
	
}
