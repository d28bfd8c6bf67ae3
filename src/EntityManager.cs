/*
 * Registry that maps integer IDs to live entities, with separate maps for BaseGameEntity and
 * Entity and a name map kept alongside for debug reports. Registering an ID that already exists
 * overwrites it. Removal touches only the live maps, so the name map keeps entries for entities
 * that are gone, and trackDuplicatedRegisteredEntitiesDEBUG compares the maps to report leftovers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EntityManager : Singleton<EntityManager>
{
	private Dictionary<int, BaseGameEntity> entityMap = new Dictionary<int, BaseGameEntity>();
	private Dictionary<int, Entity> entityMap2 = new Dictionary<int, Entity>();
	private Dictionary<int, String> entityMapCC = new Dictionary<int, String>(); // Used for debugging, but never removes


	public void registerEntity(BaseGameEntity newEntity)
	{
		int newEntityID = newEntity.getID();
		entityMap[newEntityID] = newEntity;
		
		entityMapCC[newEntityID] = newEntity.name;
	}

	public void registerEntity(Entity newEntity)
	{
		int newEntityID = newEntity.getID();
		entityMap2[newEntityID] = newEntity;
		
		entityMapCC[newEntityID] = newEntity.ToString();
	}

	/// <summary>
	/// Returns null when the ID is not registered.
	/// </summary>
	public BaseGameEntity getEntityFromID(int id)
	{
		BaseGameEntity entity = null;
		entityMap.TryGetValue(id, out entity);
		return entity;
	}

	public bool existEntityFromID(int id)
	{
		BaseGameEntity entity = null;
		return entityMap.TryGetValue(id, out entity);
	}

	public bool removeEntity(int id)
	{		
		return entityMap.Remove(id);
	}

	public Entity getEntityFromID2(int id)
	{
		Entity entity = null;
		entityMap2.TryGetValue(id, out entity);
		return entity;
	}
	
	/// <summary>
	/// Moves an entity to a new ID and copies its debug name, leaving the old name entry in place.
	/// An entity already at newId is overwritten. When oldId is unknown it returns null and changes
	/// nothing.
	/// </summary>
	public BaseGameEntity replaceEntityID(int oldId, int newId)
	{
		BaseGameEntity entity = null;
		if(entityMap.TryGetValue(oldId, out entity))
		{
			entityMap.Remove(oldId);
			entityMap[newId] = entity;
			String ccName;
			if(entityMapCC.TryGetValue(oldId, out ccName))
				entityMapCC[newId] = ccName;
		}

		return entity;
	}
	
	public void removeEntity(BaseGameEntity entity)
	{
		entityMap.Remove(entity.getID());
	}

	public void removeEntity(Entity entity)
	{
		entityMap2.Remove(entity.getID());
	}
	
	/// <summary>
	/// Only the live maps are emptied; the debug names stay.
	/// </summary>
	public void clear()
	{
		entityMap.Clear();
		entityMap2.Clear();
	}

	/// <summary>
	/// Logs IDs in chunks. The counter is tested before it is decremented, so each flush comes
	/// after 102 lines, and whatever remains is logged at the end.
	/// </summary>
	public void printIds()
	{
		var sb1 = new System.Text.StringBuilder();
		int i1 = 100;
		foreach(int id in entityMap.Keys)
		{
			BaseGameEntity u = entityMap[id];
			sb1.AppendLine(id+" "+u);


			if(i1-- < 0)
			{
				Debug.Log(sb1.ToString());
				sb1.Length = 0;
				i1 = 100;
			}
		}

		Debug.Log(sb1.ToString());
	}

	/// <summary>
	/// Reports map entries whose value is null and then each entity still registered, by its
	/// recorded name, and finally logs the counts of both maps.
	/// </summary>
	public void trackDuplicatedRegisteredEntitiesDEBUG()
	{
		var sb = new System.Text.StringBuilder();
		foreach(int id in entityMap.Keys)
		{
			BaseGameEntity entity = entityMap[id];
			
			if(entity == null)
			{
				sb.AppendLine(" became null and did not get unregistered: "+entityMapCC[id]);
			}	
			
		}
		
		foreach(int id in entityMapCC.Keys)
		{
			if(entityMap.ContainsKey(id))
			{
				BaseGameEntity entity = entityMap[id];
				if(entity != null)
				{
					sb.AppendLine(" Entity still exist "+entityMapCC[id]);
				}
			}
		}

		foreach(int id in entityMap2.Keys)
		{
			Entity entity = entityMap2[id];
			
			if(entity == null)
			{
				sb.AppendLine(" became null and did not get unregistered: "+entityMapCC[id]);
			}	
			
		}
		
		foreach(int id in entityMapCC.Keys)
		{
			if(entityMap2.ContainsKey(id))
			{
				Entity entity = entityMap2[id];
				if(entity != null)
				{
					sb.AppendLine(" Entity still exist "+entityMapCC[id]);
				}
			}
		}
		Debug.Log(sb.ToString());
		Debug.Log("Entities registered: " + entityMap.Count + " " + entityMap2.Count);
	}
}
