/*
 * Keeps inactive instances of one prefab on a stack for reuse. newObject pops and reactivates a
 * stored instance, or instantiates a new one when the stack is empty; free deactivates an instance
 * and pushes it back, or destroys it once the stack already holds maxSize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrefabPool
{
	private Stack<GameObject> freeObjects;
	private GameObject prefabRef;
	private int maxSize;
	private Transform poolContainer;
	
	public PrefabPool(GameObject prefabRef, int maxSize, int numStartObjects = 0, Transform container = null)
	{
		this.prefabRef = prefabRef;		
		// A negative size becomes zero, so every freed object is then destroyed.
		this.maxSize = maxSize < 0 ? 0 : maxSize;
		freeObjects = new Stack<GameObject>(this.maxSize);
		this.poolContainer = container;
		if(numStartObjects > 0)
		{
			// Prefilling is capped at maxSize; for example, maxSize 5 and numStartObjects 8 create
			// 5 objects.
			add(numStartObjects > maxSize ? maxSize : numStartObjects);	
		}
	}
	
	public void add(int numStartObjects)
	{
		while(numStartObjects-- > 0)
		{
			GameObject go = GameObject.Instantiate(prefabRef) ;
			go.transform.SetParent(poolContainer);
			go.SetActive(false);
			freeObjects.Push(go);
		}
	}
	
	public GameObject newObject()
	{
		GameObject ob = null;
		if(freeObjects.Count == 0)
		{
		    ob = GameObject.Instantiate(prefabRef) ;			
			if(poolContainer != null)
			{
				ob.transform.SetParent(poolContainer);			
			}
		}
		else
		{
			ob = freeObjects.Pop();
			if(!ob.activeSelf)
			{
				ob.SetActive(true);
			}
		}
		return ob;
	}
	
	public bool hasAvaliableObjects()
	{
		return freeObjects.Count > 0;		
	}
	
	public bool isFull()
	{
		return freeObjects.Count == maxSize;		
	}
	
	public GameObject getRefPrefab()
	{
		return prefabRef;
	}
	
	public void free(GameObject ob)
	{
		// Capacity limits only stored free objects, not how many exist in total.
		if(freeObjects.Count < maxSize)
		{
		  freeObjects.Push(ob);
			if(poolContainer != null)
			{
				ob.transform.SetParent(poolContainer);
			}
			if(ob.activeSelf)
			{
		 		ob.SetActive(false);
			}
		}
		else
		{	
			GameObject.Destroy(ob);	
		}
	}
	
	public void clear()
	{
		// Only drops the references; the inactive objects stay in the scene.
		freeObjects.Clear();
	}	
}
