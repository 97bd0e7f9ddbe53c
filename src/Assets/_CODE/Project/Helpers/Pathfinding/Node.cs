using UnityEngine;

    public class Node
    {	
		public int x;
		public int y;	
		
		// g cost refers to the movement cost that it takes to move from the starting point 
		//to a given square on the grid , following the path that was generated to get there.
		public float g;
		
		// h is the estimated move cost from square on the grid to the final desired
		// destination, often referred to as the heuristic
		public float h;
		
		// f is the sum of g and h. It represents the score of the quality of the path
		// to get to the goal going through this node and is used to prioritize which node
		// to use as the focus of exploration in pathfinding.
		public float f;
		public bool walkable;
		public float costMultiplier;
		
		// unique ID
		public int id;
		
		//parent node id;
		public int parentNodeId;
		
		public int[] parentNodeCoords;
		
		public bool isOpen;
		public bool isClosed;

		public Node (int x, int y, int id)
		{
			
			this.x = x;
			this.y = y;
			
			f = 0;
			g = 0;
			h = 0;
			walkable = false;
			costMultiplier = 1.0f;
			
			this.id = id;

			parentNodeId = 0;
			parentNodeCoords = new int[2];
			
			isOpen = false;
			isClosed = false;
		}
	}
