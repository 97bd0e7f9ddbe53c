/*
 * Holds a rectangular array of pathfinding nodes indexed [column, row], plus references to a
 * chosen start and end node. The setters look nodes up by coordinates, so start, end and
 * walkability act on the same Node objects that the array and indexer return.
 */
using UnityEngine;

public class Grid{
	
	Node _startNode;
	Node _endNode;

	public Node[,] nodes;

	int _numCols;
	int _numRows;
	
	public Grid(int numCols, int numRows){
		
		_numCols = numCols;
		_numRows = numRows;

		int len = 0;

		nodes = new Node[_numCols,_numRows];
		
		int i = _numCols;
		
		// Both indexes count down, so ids run backwards through the grid: in a 2x3 grid node (1,2)
		// gets id 0, (1,0) gets id 2 and (0,0) gets id 5.
		while(--i > -1){
			int j = _numRows;
			while(--j > -1){
				nodes[i,j] = new Node(i, j,len);
				len ++;
			}
		}
	}
		
		public Node this [int x, int y]{
			get{
				return nodes[x,y];
			}
			set{
				nodes[x,y] = value;
			}
		}
		
		public Node getNode(int x, int y){
			return nodes[x,y];
		}
		
		public void setEndNode(int x, int y){
			_endNode = nodes[x,y];
		}
		
		public void setStartNode(int x, int y){
			_startNode = nodes[x,y];
		}
		
		public void setWalkable(int x, int y, bool value){
			nodes[x,y].walkable = value;
		}
		
		public Node endNode{
			get{
				return _endNode;
			}
		}
		
		public int numCols{
			get{
				return _numCols;
			}
		}
		
		public int numRows{
			get{
				return _numRows;
			}
		}
		
		public Node startNode{
			get{
				return _startNode;
			}
		}

		public void Dispose()
		{
				nodes = null;
				_startNode = null;
				_endNode = null;
		}
}
