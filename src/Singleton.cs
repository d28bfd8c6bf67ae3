/*
 * Base of the game's plain (non-component) managers: one shared instance per type, made with
 * new T() the first time Instance is read. A reload (GameApplication) sets _instance of every
 * class derived from Singleton back to null, so the next reader gets a fresh one.
 */
public class Singleton<T> where T : class, new()
{
	protected static T _instance;

	public static T Instance {
		get {
			if (_instance == null) {
				_instance = new T();
			}
			return _instance;
		}
	}

	// The instance if one was made already; never creates it.
	public static T InstanceNoNCreating {
		get { return _instance; }
	}
}
