using UnityEngine;

/// <summary>
/// Builds a square grid of map nodes for the space battle.
/// </summary>
public class SpaceBattleLevelGenerator : MonoBehaviour {
	[System.Serializable]
	public enum NodeType
	{
		space,
		floor,
		wall,
		openedDoor,
		closedDoor,
		blackSpace,
		destroyed
	}
	
	// Handle the variables.
	public MapNav map;
	public GameObject nodePrefab;
	int[,] mazeRoom;
	
	// Handle the board.
	int mazeDimension = 12;
	
	void InitiateSpaceBattleLevel()
	{
		// Create the room array.
		mazeRoom = new int[mazeDimension, mazeDimension];

		// Create the tiles
		int count = 0;
		for(int x = 0; x < mazeDimension; ++x)
		{
			for(int y = 0; y < mazeDimension; ++y)
			{
				// count gives each node a row-major index that is also its slot in nodesCache, so
				// the cache must hold at least 144 entries.
				CreateTileNodeInLevelMapNav(mazeRoom[x,y], x, y, count);
				++count;
			}
		}
	}
	
	void CreateTileNodeInLevelMapNav(int tileType, int x, int y, int count)
	{
		// Create the node, and mess with its transform and colors.
		GameObject node = Object.Instantiate(nodePrefab, CalculateTilePositionFromIndices(x, y), Quaternion.identity);
		node.name = "node_" + x + "_" + y;
		node.layer = map.tilesLayer;
		node.tag = "Node";
		
		// Set the positions for our tile before rotating and changing its scale.
		float xPosScaler = map.tileSpacing;
		float yPosScaler = map.tileSpacing;
		
		node.transform.parent = map.transform;
		// The local position set here replaces the one given when the node was instantiated.
		node.transform.localPosition = new Vector3(x * xPosScaler, 0, y * yPosScaler);
		node.transform.localScale = new Vector3(map.tileSize, map.tileSize, map.tileSize);
		
		TileNode mapNavNode = node.GetComponent<TileNode>();
		mapNavNode.idx = count;
		mapNavNode.mapnav = map;
		
		// Destroyed cells and door types get no tile type here.
		if((NodeType)tileType == NodeType.space)
		{
			mapNavNode.tileTypeMask = TileNode.TileType.Water;
		}
        else if ((NodeType)tileType == NodeType.floor)
        {
            mapNavNode.tileTypeMask = TileNode.TileType.Normal;
        }
		else if((NodeType)tileType == NodeType.wall)
		{
			mapNavNode.tileTypeMask = TileNode.TileType.Wall;
		}
		
		// Get the collider and mesh object and disable the collider on initial creation.
		node.GetComponent<Collider>().enabled = false;
		node.GetComponent<MeshRenderer>().enabled = true;
		
		// Were done. Return back to the generate function.
		map.nodesCache[count] = node;
	}
	
	Vector3 CalculateTilePositionFromIndices(int x, int y)
	{
		return Vector3.zero;
	}
}
