/*
 * Builds a registry of AI position queries, two per unit name read from the UnitModel rows, each
 * findable by its generated name and by a numeric id. init walks the rows and turns each unit name
 * into query names through QueryNames. createQuery mints each Query through QueryFactory with the
 * shared counter, and init then fills in its tuning values. A Query holds typed parameter maps
 * plus a set of excluded point ids.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Prot2D.Ai.TPS
{
	public class QueryLibrary 
	{
		public IDictionary<string ,Query> queriesByName;
		public IDictionary<int ,Query> queriesById;

		public QueryLibrary()
		{
			queriesByName = new Dictionary<string, Query> ();
			queriesById = new Dictionary<int, Query> ();
		}

		/// <summary>
		/// Static, so ids keep rising across every library instance and are not reset by clear;
		/// each createQuery uses one up even if registration then throws.
		/// </summary>
		public static int nextQueryID = 0;
		public void init()
		{


			//Test For Attacks			

			string entityName = string.Empty;

			IList<UnitModel> models = UnitModel.getAllExcelRows ();

			for (int i = 0; i < models.Count; i++) {
				
				UnitModel model = models[i];
				string modelName = model.Name;
				// Only skips a row whose name matches the row just before it, so rows for one unit
				// must be adjacent; a name seen again later reaches createQuery a second time and
				// Dictionary.Add throws ArgumentException.
				if (modelName.Equals (entityName))
					continue;

				entityName = modelName;

				//Attack
				//---------------------------
				Query q = createQuery ( QueryNames.constructQueryOfEntity(entityName , QueryNames.Query_Range_Spots_Of_Target ) );

				q.genericFloatDic.Add ("attack_range_spots_from_attentionTarget", model.AttackRange);
				q.genericBoolDic.Add ("empty_for_puppet", true);
				q.genericShortDic.Add ("sides_from_attentionTarget", 510);
				q.genericFloatDic.Add ("distance_from_puppet", -1);


				//Movement
				//---------------------------
				q = createQuery ( QueryNames.constructQueryOfEntity(entityName , QueryNames.Query_Range_Side_Spots_Of_Target) );
				q.genericFloatDic.Add ("attack_range_spots_from_attentionTarget", model.AttackRange);
				q.genericBoolDic.Add ("empty_for_puppet", true);
				q.genericShortDic.Add ("sides_from_attentionTarget", 510);
				q.genericFloatDic.Add ("distance_from_puppet", -1);

			}

		}



		public Query createQuery(string queryName)
		{
			Query q = QueryFactory.createQuery(queryName, nextQueryID++);
			// Name registration runs first, so a duplicate name throws here and leaves the id map
			// untouched.
			queriesByName.Add (queryName, q);
			queriesById.Add (q.queryId, q);
			return q;
		}

		public void clear()
		{
			queriesByName.Clear ();
			queriesById.Clear ();
		}
	}


	public static  class QueryFactory
	{
		public static Query createQuery (string name , int id)
		{
			Query query = new Query (id, name);
			return query;
		} 
	}


	public class Query
	{
		public string name;
		public int queryId;
		public BattleMapGameEntity entityRequester;
		public BattleMapGameEntity entityTarget;
		public IDictionary<string,float> genericFloatDic;
		public IDictionary<string,bool> genericBoolDic;
		public IDictionary<string,short> genericShortDic;

		/// <summary>
		/// addInvalidPoint stores 0 as the value, so this map acts as a set of point ids and adding
		/// the same id twice throws.
		/// </summary>
		public IDictionary<byte ,byte> invalidPoints;

		public Query(int id , string name)
		{
			this.name = name;
			this.queryId = id;
			genericFloatDic = new Dictionary<string, float> ();
			genericBoolDic = new Dictionary<string, bool> ();
			genericShortDic = new Dictionary<string, short> ();
			invalidPoints = new Dictionary<byte, byte> (10);
		}

		public void addKeyValuePair(string name , float value)
		{
			genericFloatDic.Add (name, value);
		}

		public void addKeyValuePair(string name , short value)
		{
			genericShortDic.Add (name, value);
		}

		public void addKeyValuePair(string name , bool value)
		{
			genericBoolDic.Add (name, value);
		}

		public void addInvalidPoint(byte pointID)
		{
			invalidPoints.Add (pointID , 0);
		}
	}

	public static class QueryNames
	{
		public const string Query_Range_Spots_Of_Target = "Query_" + Entity_Name_Label + "_Range_Spots_Of_Target";
		public const string Query_Range_Side_Spots_Of_Target = "Query_" + Entity_Name_Label + "_Range_Side_Spots_Of_Target";
		const string Entity_Name_Label = "<entity_name>";

		/// <summary>
		/// Spaces become underscores before the placeholder is swapped, e.g. entity "Heavy Knight"
		/// with Query_Range_Spots_Of_Target gives "Query_Heavy_Knight_Range_Spots_Of_Target".
		/// </summary>
		public static string constructQueryOfEntity(string entityName , string queryName)
		{
			entityName = entityName.Replace (" ","_");
			return queryName.Replace (Entity_Name_Label , entityName);
		}
	}
}
