/*
 * Holds up to nine route records, each with a path edge list, a target building and a cost, with
 * idx as a cursor that start resets to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Algorithms;

public class PathSaver
{


    public int idx = 0;
    public PathInfo[] pathInfos = new PathInfo[9];
    public struct PathInfo
    {
        public List<PathEdge> path;
        public Building target;
        public float cost;
    }

    public PathSaver() {}

    public void start() 
    {
        idx = 0; 
    }

    public void addPathInfo(List<PathEdge> path, Building target, float cost)
    {
        PathInfo pathInfo = new PathInfo();
        pathInfo.path = path;
        pathInfo.target = target;
        pathInfo.cost = cost;
        pathInfos[idx] = pathInfo;
        idx++;

    }
}
