/*
 * Finds a route across a grid with A*, moving to any of up to eight neighbouring cells. findPath
 * clears every node's open and closed flags, takes the start and end nodes from the grid, scores
 * the start and calls search. search repeatedly expands the open node with the lowest f until it
 * reaches the end, then buildPath follows parent coordinates back into the list exposed by path.
 * Scores, flags and parent links are stored on the grid's nodes, so two searches on one grid
 * overwrite each other's data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * This is an attemp to implement a rewrite of an AStar Algorithm
 */

public class ListSorter : IComparer<Node>
{
    /// <summary>
    /// Orders nodes by ascending f, so after sorting, the cheapest estimated route is at index 0.
    /// </summary>
    public int Compare (Node x, Node y)
    {	return x.f.CompareTo(y.f);
    }
}

public class AStar
{
    /// <summary>
    /// Nodes found but not yet expanded; the closed list holds nodes already expanded.
    /// </summary>
    private List<Node> _open;
    private List<Node> _closed;

    public int AutoMaxIterationsMultiplier = 4;
    private float _straightCost = 1.0f; //1 by default
    private float _diagCost = Mathf.Sqrt(2);
    private List<Node> _path;
    private Grid _grid;
    private Node _endNode;
    private Node _startNode;


    public AStar() {
        this._open = new List<Node>();
        this._closed = new List<Node>();
    }

	public bool findPath(Grid grid, int maxIterations = -1){
		
		//Reset AStar
		Node node;
		Node[,] nodes = grid.nodes;
        int numCols = nodes.GetLength(0);     
        int numRows =  nodes.GetLength(1);
		int i, j;
		
        // Only the flags are reset here; g, h, f and parent coordinates are overwritten when a
        // node is first opened.
        for (i = 0; i < numCols; i++) {	
            for (j = 0; j <numRows; j++) {
                node = nodes[i, j];
                node.isOpen = false;
                node.isClosed=false;
                }
        }
		
		this._grid = grid;
        this._open.Clear();
        this._closed.Clear();

        _startNode = _grid.startNode;
        _endNode = _grid.endNode;
		
        _startNode.g = 0;
        _startNode.h = diagonal(_startNode);
        _startNode.f = _startNode.g + _startNode.h;
			
		return search();
	}
	
	
	public bool search() {
		Node node = this._startNode;
		
		// Arrival is decided by node id; the start node is expanded without ever being added to
		// the open list.
		while(node.id != this._endNode.id) {
			int startX = Mathf.Max(0, node.x - 1);
			int endX = Mathf.Min(this._grid.numCols - 1, node.x + 1);
			int startY = Mathf.Max(0, node.y - 1);
			int endY = Mathf.Min(this._grid.numRows - 1, node.y + 1);
			
			
			for(int i = startX; i <= endX; i++) {
				for(int j = startY; j <= endY; j++) {
					
					Node test = this._grid.getNode(i, j);
					if(test.id == node.id || !test.walkable) {
						continue;
					}
					
					float cost = 1.0f;
					
					if(node.x != test.x && node. y != test.y){
						cost = _diagCost;
					}
					
					// The step cost is scaled by the target's costMultiplier; for example, a
					// diagonal step into a cell with multiplier 2 adds about 2.83 to g.
					float g = node.g + cost * test.costMultiplier;
					float h = diagonal(test);
					float f = g + h;
					
					// A node already seen gets a new parent only when this route gives it a lower
					// f.
					if(test.isOpen || test.isClosed) {
						if(test.f > f) {
							test.f = f;
							test.g = g;
							test.h = h;
							test.parentNodeCoords[0] = node.x;
							test.parentNodeCoords[1]= node.y;
						}	
					}
					else {
						test.f = f;
						test.g = g;
						test.h = h;
						test.parentNodeCoords[0] = node.x;
						test.parentNodeCoords[1] = node.y;
						test.isOpen = true;
						this._open.Add(test);
					}
				}
			}
			this._closed.Add(node);
			node.isClosed = true;
			
			// An empty open list means no walkable route is left; path then keeps whatever value
			// it had before.
			if(this._open.Count == 0) {
				return false;
			}
			
			
			this._open.Sort(new ListSorter());
			node = this._open[0];
            this._open.RemoveAt(0);
				
		}
		
		this.buildPath();
		return true;
	}
	
	private void buildPath(){
		this._path = new List<Node>();
		
		Node node = this._endNode;
		this._path.Add(node);
		while(node.id != this._startNode.id) {
			// Each parent is inserted at the front, so the finished list runs from start to end.
			node = this._grid[node.parentNodeCoords[0], node.parentNodeCoords[1]];
			this._path.Insert(0,node);
		}
	}
	
	public List<Node> path {
		get {  return this._path;}
	}
	
	/// <summary>
	/// Octile distance to the end node. With dx 3 and dy 1 it is one diagonal plus two straight
	/// steps: 1.414 + 2 = 3.414.
	/// </summary>
	private float diagonal(Node node){
		float dx = Mathf.Abs(node.x - this._endNode.x);
		float dy = Mathf.Abs(node.y - this._endNode.y);
		float diag = Mathf.Min(dx,dy);
		float straight = dx+ dy;
		return this._diagCost * diag + this._straightCost * (straight - 2 * diag);
	}
	
	private float manhattan(Node node) {
		return Mathf.Abs(node.x - this._endNode.x) *this._straightCost + Mathf.Abs(node.y - this._endNode.y) * this._straightCost;
	}
	
	private float euclidian(Node node) {
		float dx = node.x - this._endNode.x;
		float dy = node.y - this._endNode.y;
		return Mathf.Sqrt(dx*dx + dy*dy) * this._straightCost;
	}
	
	public void Dispose() {
		_open = null;
		_closed = null; 
		_path = null;
		_grid = null;
	}
}
