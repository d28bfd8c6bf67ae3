/*
 * Keeps one lazily created store of GameObjects and passes adding by file name, batch loading and
 * lookup by file name straight to its CacheData.
 */
using UnityEngine;
using System;


/**
 *  Manage this section's particle system. 
 */ 
public class PartSystemCache
{	
	private static PartSystemCache instance;
	
	CacheData<UnityEngine.GameObject> data = new CacheData<UnityEngine.GameObject>();
	
	private PartSystemCache()
	{
		data = new CacheData<UnityEngine.GameObject>();
	}
	
	public static PartSystemCache Instance
	{
		get
		{
			// The store is built on first access, and every later call returns that same one.
			if (instance == null)
			{
				instance = new PartSystemCache();
			}
			
			return instance;
		}
	}
	
	public void addParticleSystemWithFile(string fileName)
	{
		this.data.addDataWithFile(fileName);
	}
	
	public void loadParticleSystems(UnityEngine.Object[] partSystems)
	{
		this.data.loadData(partSystems);
	}
	
	/// <summary>
	/// Returns whatever CacheData holds under this file name, from the one store that all callers
	/// share.
	/// </summary>
	public UnityEngine.GameObject particleSystemByFileName(string fileName)
	{
		return this.data.dataByFileName(fileName);
	}
}
