/*
 * Stores Cocos2D bezier configurations in two levels, keyed first by project name and then by end
 * Point. Saving keeps the first configuration stored for a point, and reading a missing entry
 * yields the type's default value. clear drops every project at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cocos2D;
namespace Prot2D.Ai.TPS
{
	//Attention: maybe some of the design decision I did in this class are "wrong"
	//I suppose a better implementation would be to associate with each point a list of bezier curves
	//then, when approching that point from a certain point it would be very easy to glue (e.g.: for fonts)
	//the necesssary bezier curve
	//-this class might become alike a database when loadded from hd 
	public class BezierCurveDb
	{
		private IDictionary<String, Dictionary<Point, CCBezierConfig>> bezierConfigs;

		public BezierCurveDb() 
		{
			this.bezierConfigs = new Dictionary<String, Dictionary<Point, CCBezierConfig>>();
		}
		
		// -Saving started either as a drawing tool (bezier points helping artist to spline out tile frontiers)
		// or a font that will be used for cable car (quick solution for pathfinding issues)
		// -An already saved config for the same point is kept
		public void saveBezierConfig(String projName, Point toEnd, CCBezierConfig bezier)
		{
			Dictionary<Point, CCBezierConfig> directionConfig;
			// A new project's map starts with capacity 1 holding the first point; a null projName
			// makes the dictionary throw ArgumentNullException.
			if(!bezierConfigs.TryGetValue(projName, out directionConfig))
			{
				directionConfig = new Dictionary<Point, CCBezierConfig>(1); 
				directionConfig.Add(toEnd, bezier);
				bezierConfigs.Add(projName, directionConfig);
			} 
			else
			{
				// A second save for the same point is silently ignored, so the first stored curve
				// wins.
				if(!directionConfig.ContainsKey(toEnd))
				{
					directionConfig.Add(toEnd, bezier);
				}
			}	
		}
		
		// Receive a specific bezier config
		public CCBezierConfig getBezierConfig(String projName, Point toEnd)
		{
			Dictionary<Point, CCBezierConfig> directionConfig;
			CCBezierConfig rBezier;
			if(bezierConfigs.TryGetValue(projName, out directionConfig) && directionConfig.TryGetValue(toEnd, out rBezier))
			{
				return rBezier;
			}
			// Reached when either the project or the point is missing, so callers cannot tell this
			// result from a stored default value.
			return default(CCBezierConfig);
		}
		
		public IDictionary<Point, CCBezierConfig> getAllBezierConfig(String projName)
		{
			// The indexer throws KeyNotFoundException for an unknown project. The returned map is
			// the stored one itself, so changing it changes the database.
			return this.bezierConfigs[projName];
		}
		
		public void clear()
		{
			bezierConfigs.Clear();
		}
	}
}
