/*
 * Stores a graph as adjacency lists in which nodes[i] and edges[i] stay paired: addNode appends to
 * both lists and returns a running counter as the new index. A node whose getIndex() is -1 counts
 * as inactive, and addEdge, isNodePresent and numActiveNodes all check for this. An undirected
 * graph stores each link twice, once per direction, so edge counts include both copies. Lookups by
 * source node walk only that node's list, while lookups by destination scan every list.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Sparse graphs are represented using an adjacency list. This class
/// stores the graph as a vector of vectors of edges. The first dimension
/// represents the node, and the second dimension the edge list associated
/// with that node. It's called a sparse graph because each node is not
/// necessarily connected to every other node, therefore requiring less memory
/// to store the edge lists. This is usually the optimum representation for
/// most of the graphs you will come across in game programming.
/// 
/// The graph class is templated on two parameters. The type of Node and the
/// type of edge.These must derive from GraphNode and GraphEdge
/// </summary>
/// <typeparam name="Node"></typeparam>
/// <typeparam name="Edge"></typeparam>
public class SparseGraph<Node,Edge> where Node : GraphNode where Edge : GraphEdge
{

    /// <summary>
    /// the nodes that comprise this graph
    /// </summary>
    private List<Node> nodes = new List<Node>();
    /// <summary>
    /// for each node this vector contains a list of the edges connected to it 
    /// </summary>
    private List<LinkedList<Edge>> edges = new List<LinkedList<Edge>>();
    /// <summary>
    /// is the graph directed?
    /// </summary>
    private bool bDigraph;

    // the index up to and including which nodes have been added. This value
    // is used when a node is added to the graph to give it a unique index
    private int nextNodeIndex;

    /// <summary>
    /// The flag is fixed here and decides whether addEdge also stores a reverse copy of each edge.
    /// </summary>
    public SparseGraph(bool digraph)
    { 
        nextNodeIndex = 0; 
        bDigraph = digraph;
    }
    /// <summary>
    /// Indexes the list directly, so an index outside it throws ArgumentOutOfRangeException.
    /// </summary>
    public  Node getNode(int nodeIndx){ return nodes[nodeIndx]; }

    /// <summary>
    /// Walks only the from node's list and returns the first edge whose getTo matches, or null.
    /// Example: if node 2 has edges to 5 and 7, getEdge(2,7) returns the second edge and
    /// getEdge(2,9) returns null.
    /// </summary>
    public  Edge getEdge(int from,int to)
    {
        foreach (Edge e in edges[from])
        {
            if (e.getTo() == to)
                return e;
        }
        return null;
    }

    /// <returns> the index of the next (unused)node </returns>
    public int getNextFreeNodeIndex() { 
        // Equals the number of addNode calls since construction or the last clear, less removed nodes.
        return nextNodeIndex; 
    }


    /// <summary>
    /// Adds a node to the graph and returns its index
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    public int addNode(Node node)
    {
        // Both lists grow together so index i matches in each. The returned value is the counter
        // before the increment, so the first node gets 0 and the second gets 1.
        nodes.Add(node);
        edges.Add(new LinkedList<Edge>());
        return nextNodeIndex++;
    }

    public void removeNode(int nodeIndx){
       nodes.RemoveAt(nodeIndx);

        if (edges.Count > 0) 
            edges.RemoveAt(nodeIndx);

        foreach (var list in edges)
        {
            var cur = list.First;
            while (cur != null)
            {
                var next = cur.Next;
                Edge e = cur.Value;
                if (e.getTo() == nodeIndx)
                    list.Remove(cur);
                else
                {
                    if (e.getTo() > nodeIndx) e.setTo(e.getTo() - 1);
                    if (e.getFrom() > nodeIndx) e.setFrom(e.getFrom() - 1);
                }
                cur = next;
            }
        }
        nextNodeIndex--;
    }

    /// <summary>
    /// Both endpoints must be existing, active nodes, or the edge is silently ignored. A second
    /// edge with the same from and to is dropped rather than replacing the stored cost.
    /// </summary>
    public void addEdge(Edge edge)
    {
        /* make sure both nodes are active before adding the edge */
        if (nodes[edge.getTo()].getIndex() != -1)
        {
            if (nodes[edge.getFrom()].getIndex() != -1)
            {
                /* add the edge, first making sure it is unique */
                  if (uniqueEdge(edge.getFrom(), edge.getTo()))
                    edges[edge.getFrom()].AddLast(edge);

                // An undirected graph stores a reverse edge with the same cost under the to node.
                // Example: adding 1->4 with cost 3 stores 1->4 in edges[1] and 4->1 with cost 3 in
                // edges[4].
                if (!bDigraph)
                {
                    //check to make sure the edge is unique before adding
                    if (uniqueEdge(edge.getTo(), edge.getFrom()))
                    {
                        /* the edge must be added in the opposite direction too */
                        Edge newE = (Edge)edge.clone();

                        newE.setTo(edge.getFrom());
                        newE.setFrom(edge.getTo());
                        edges[edge.getTo()].AddLast(newE);

                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true when the from list has no edge to 'to'; costs are not compared.
    /// </summary>
    private bool uniqueEdge(int from, int to)
    {
        foreach (Edge e in edges[from])
        {
            if (e.getTo() == to) return false;
        }
        return true;
    }



    //------------------------------- NumNodes -------------------------------
    //
    //  returns the number of active + inactive nodes present in the graph
    //------------------------------------------------------------------------
    public int getNumNodes(){ return nodes.Count; }

    //-------------------------------NumActiveNodes---------------------------
    //
    //  returns the number of active nodes present in the graph (excluding
    //  deleted nodes)
    //------------------------------------------------------------------------

    // count how many active nodes there are
    public int numActiveNodes(){
        // Unlike getNumNodes, this skips entries whose getIndex() is -1.
        int count = 0;

        for (int i = 0; i<nodes.Count; ++i)
        {
            if (nodes[i].getIndex() != -1) ++count;
        }

        return count;
    }
    //--------------------------- NumEdges ----------------------------------
    //
    //  returns the total number of edges present in the graph
    //------------------------------------------------------------------------
    public int numEdges() {
        // Sums every list, so an undirected link is counted twice.
        int count = 0;
        foreach (var edgeList in edges)
        {
            count += edgeList.Count;
        }
        return count;
    }

    /// <summary>
    /// Counts the node's own list, which holds the edges filed under it as their from node.
    /// </summary>
    public int numEdges(int nodeIndx) { return edges[nodeIndx].Count; }

    /// <summary>
    /// returns the number of edges from a node
    /// </summary>
    /// <param name="nodeIndx"></param>
    /// <returns></returns>
    public int numEdgesFrom(int nodeIndx)
    {
        // Because addEdge files each edge under its from index, this normally equals
        // numEdges(nodeIndx).
        int count = 0;
        foreach(var e in edges[nodeIndx])
        {
            if (e.getFrom() == nodeIndx)
                count++;
        }
        return count;
    }
    /// <summary>
    /// returns the number of edges leading to this node
    ///  </summary>
    /// <param name="nodeIndx"></param>
    /// <returns></returns>
    public int numEdgesTo(int nodeIndx)
    {
        // Scans every list, so the cost grows with the total number of edges, not with this node's
        // degree.
        int count = 0;
        foreach(var edgeList in edges)
        {
            foreach(var e in edgeList)
            {
                if (e.getTo() == nodeIndx)
                    count++;
            }
        }
        return count;
    }



    /// <summary>
    /// methods for determining the state of the graph 
    /// </summary>
    /// <returns></returns>
    public bool isDigraph() { return bDigraph; }

    public bool isEmpty() { return nodes.Count == 0; }

    public bool isNodePresent(int nd)
    {
        // The Count test runs first, so nodes[nd] is never read past the end; an index past the
        // end gives false.
        if( nd >= nodes.Count || nodes[nd].getIndex() == -1){
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool isEdgePresent(int from, int to) {
        // Both endpoints must be active before the from list is searched; otherwise the result is
        // false without scanning.
        if (isNodePresent(from) && isNodePresent(to))
        {
            foreach(var e in edges[from])
            {
                if (e.getTo() == to)
                {
                    return true;
                };
            }
            return false;
        }
        return false;
    }
    //------------------------- clear ----------------------------------------
    //
    //  clears the graph ready for new node insertions
    //------------------------------------------------------------------------
    public void clear(){
        // Resetting the counter makes the next addNode return 0 again.
        nextNodeIndex = 0;
        nodes.Clear();
        edges.Clear();
    }

    //-------------------------- RemoveEdges ---------------------------------
    //
    //  iterates through all the edge lists and clears each of them
    //------------------------------------------------------------------------
    public void RemoveEdges() {
        // Node entries and per-node edge lists are kept, so node indices stay valid and edges can
        // be added again.
        foreach(var edgeList in edges)
        {
            edgeList.Clear();
        }
    }
    /// <returns>a reference to the list of all the nodes </returns>
    public List<Node> getNodes() {
        // Returns the stored list itself, so any change made through it changes the graph.
        return nodes; 
    }

   public LinkedList<Edge> getEdgesTo(int nodeIndx)
    {
        // A new list is built on each call, but it holds the same edge objects that the graph
        // stores.
        LinkedList<Edge> res = new LinkedList<Edge>();
        foreach (var edgeList in edges)
        {
            foreach (var e in edgeList)
            {
                if (e.getTo() == nodeIndx)
                    res.AddLast(e);
            }
        }
        return res;
    }
    public LinkedList<Edge> getEdgesFrom(int nodeIndx)
    {
        // Returns the stored list itself, not a copy, so adding or removing through it edits the
        // graph.
        return edges[nodeIndx];
    }

    /// <summary>
    /// return list of nodes that lead up to this node 
    /// </summary>
    /// <param name="nodeIndx"></param>
    /// <returns></returns>
    public IList<Node> getNodesTo(int nodeIndx)
    {
        // Adds one entry per incoming edge, in scan order from node 0 upward.
        List<Node> res = new List<Node>();
        foreach (var inEdges in edges)
        {
            foreach (var e in inEdges)
            {
                if (e.getTo() == nodeIndx)
                {
                    Node neighbour = getNode(e.getFrom());
                    res.Add(neighbour);
                }
            }
        }
        return res;
    }

    /// <summary>
    /// give a node, returns the nodes connected to it 
    /// </summary>
    /// <param name="nodeIndx"></param>
    /// <returns></returns>
    public List<Node> getNeighbours(int nodeIndx)
    {
        // Follows getTo on each outgoing edge in insertion order, so the neighbours come back in
        // the order their edges were added.
        List<Node> res = new List<Node>();
        LinkedList<Edge> links = getEdgesFrom(nodeIndx);
        foreach (var e in links)
        {
            Node neighbour = getNode(e.getTo());
            res.Add(neighbour);
        }
        return res;
    }
}
