/*
 * Builds a directed sparse graph of bandit nodes from the map rows, restores each node's saved
 * progress from JSON, and writes that progress back out. The constructor adds the nodes and edges.
 * load then fills in stars and loot, applies the star thresholds, and unlocks nodes that an
 * unlocked predecessor leads to. Star totals are summed over all nodes, with three as the cap per
 * node.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace EvtaDor.BanditCampaign {

public class BanditGraph 
{
	private BanditsCampaign banditCampaign;
	private SparseGraph<BanditNode, GraphEdge> graph;

	public BanditGraph(BanditsCampaign banditCampaign)
	{
		this.banditCampaign = banditCampaign;
		createGraph();
	}

	public void load(JSONArray arr)
	{
		for (int i=0; i<arr.Count; ++i)
		{
			JSONNode node = arr[i];
			int idx = arr[i]["i"].AsInt;
			graph.getNode(idx).load(node);
			
		}
		
		List<BanditNode> nodes = graph.getNodes();
		for (int i = 0; i < nodes.Count; ++i)
		{
			nodes[i].checkStarsRequired();
		}

		// Walks the nodes from last to first. A locked node is examined at its first unlocked
		// predecessor, skipping node 0 while it has no stars, and is unlocked only if the
		// campaign's star total meets that node's requirement.
		int j = nodes.Count;
		while (j-- > 0)
		{
			if (nodes[j].isLock())
			{
				IList<BanditNode> edges = graph.getNodesTo(j);
				for (int i = 0; i < edges.Count; ++i)
				{
					BanditNode currNode = edges[i];
					if (!currNode.isLock())
					{
						if (currNode.getIndex() == 0 && currNode.getStars() == 0)
							continue;
						if (nodes[j].meetsStarsRequired())
							nodes[j].setLock(false);
						break;
					}
				}
			}
		}
	}

	public JSONArray asJSON()
	{
		JSONArray arr = new JSONArray();
		IList<BanditNode> nodes = graph.getNodes();
		for (int i=0; i<nodes.Count; ++i)
		{
			// Locked nodes are left out of the save. On load, any node missing from the array
			// keeps its constructed lock state.
			if (nodes[i].isLock() == true)
			 	continue;
			var node = nodes[i].asJSON();
			arr.Add(node);
		}
		
		return arr;
	}

	private void createGraph()
	{
		MapNodeModel[] rows = MapNodeModel.getAllExcelRows();
		graph = new SparseGraph<BanditNode, GraphEdge>(true);

		for (int i = 0; i < rows.Length; ++i)
		{
			// Path rows are skipped here and in the edge pass, so they never become graph nodes.
			if (rows[i].IsPath)
				continue;
			
			graph.addNode(new BanditNode(banditCampaign, rows[i], NpcsModel.FindByName(rows[i].NpcName, 1)));
		}

		for (int i = 0; i < rows.Length; ++i)
		{
			if (rows[i].IsPath)
				continue;
			if (string.IsNullOrEmpty(rows[i].Predecessors))
				continue;

			// Predecessors is a list of node ids separated by semicolons. For example, "2;5" adds
			// the edges 2→current and 5→current.
			string[] preds = rows[i].Predecessors.Split(';');
			for (int j=0; j<preds.Length; ++j)
			{
				int fromId = MapNodeModel.findByNodeId(int.Parse(preds[j])).NodeId;
				graph.addEdge(new GraphEdge(fromId, rows[i].NodeId));
			}
		}
	}

	public MapNode getNode(int nodeIdx)
	{
		return graph.getNode(nodeIdx);
	}

	public SparseGraph<BanditNode, GraphEdge> getGraph()
	{
		return graph;
	}

	public int getStars()
	{
		int s = 0;
		IList<BanditNode> nodes = graph.getNodes();
		for (int i=0; i<nodes.Count; ++i)
		{
			s += nodes[i].getStars();
		}

		return s;
	}

	public int getTotalStars()
	{
		// Assumes at most three stars per node, so 10 nodes give a total of 30.
		return graph.getNumNodes() * 3;
	}
}
}
