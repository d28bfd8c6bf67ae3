using System.Collections.Generic;

public class Pool<T> where T : class {
	// a simple stack storing all available objects
	private Stack<T> freeObjects;

	// We cache the factory method that creates an object
	private PoolObjectFactory<T> factory;

	// The max number of objects this pool can grow. To avoid excesssive allocation when
	// we don't need so many objects anymore.
	private int maxSize;

	public interface PoolObjectFactory<U>  {
		// method to create an object
		U createObject();
	}

	public Pool(PoolObjectFactory<T> factory, int maxSize, int numStartObjects = 0) {
		this.factory = factory;
		this.maxSize = maxSize <= 0 ? 10 : maxSize;
		this.freeObjects = new Stack<T>(this.maxSize);

		Init(numStartObjects > this.maxSize ? this.maxSize : numStartObjects);
	}

	void Init(int numStartObjects) {
		for(int i = 0; i < numStartObjects; i++) {
			freeObjects.Push(factory.createObject());
		}
	}

	public T newObject() {
		T obj = null;

		if(freeObjects.Count == 0) {
			obj = factory.createObject();
		}
		else {
			obj = freeObjects.Pop();
		}
		
		return obj;
	}

	public void free(T ob) {
		if(freeObjects.Count < maxSize) {
			freeObjects.Push(ob);
		}
	}

}
