/*
 * Base of the game's scene managers (components). Instance is the component of type T found in
 * the scene, or, when none exists, a new object named after T that holds one. A destroyed
 * instance compares equal to null, so the next reader finds or creates another one.
 */
using UnityEngine;

public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null) {
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}

	// The instance if one exists in the scene; never creates it.
	public static T InstanceNoNCreating {
		get {
			if (instance == null) {
				instance = (T)FindObjectOfType(typeof(T));
			}
			return instance;
		}
	}

	public virtual void Awake() {
		if (instance == null) {
			instance = this as T;
		}
	}
}
