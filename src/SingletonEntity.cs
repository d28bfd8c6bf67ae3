/*
 * Finds and caches the scene's object of type T on first Instance access; a null result is
 * searched again on each later access.
 */
using UnityEngine;

public class SingletonEntity<T> : BaseGameEntity where T : BaseGameEntity {

    protected static T instance;
    private static bool bDebugLog;

	public static T Instance {
		get {
			if (instance == null) {
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null && !bDebugLog) {
					bDebugLog = true;
				}
			}
			
			return instance;
		}
	}

    private void Start() {
        bDebugLog = false;
    }
}
