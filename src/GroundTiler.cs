using UnityEngine;

// Basically, it fills a water background with ground tiles.
// It does this by checking the size of the buildings and filling the rest of the
// background. Water and building are children of the ground object.
public class GroundTiler : MonoBehaviour {

	public Sprite groundSprite;

	void Start ()
	{
		// With no buildings, min and max stay at the origin and a single tile is placed at the
		// origin.
		var buildings = GameObject.FindGameObjectsWithTag("Building");

		// Checks for the building's extremities
		Vector2 max = Vector2.zero, min = Vector2.zero;
		foreach (var bGO in buildings)
		{
			Building building = bGO.GetComponent<Building>();
			min.x = Mathf.Min(min.x, building.GetComponent<SpriteRenderer>().bounds.min.x);
			min.y = Mathf.Min(min.y, building.GetComponent<SpriteRenderer>().bounds.min.y);
			max.x = Mathf.Max(max.x, building.GetComponent<SpriteRenderer>().bounds.max.x);
			max.y = Mathf.Max(max.y, building.GetComponent<SpriteRenderer>().bounds.max.y);
		}

		Vector3 spriteSize = groundSprite.bounds.size;
		
		// The extra tile covers the leftover part once start is snapped down to the grid, for
		// example a width of 5 with tiles of 2 gives ceil(2.5)+1 = 4 tiles.
		int xSpaces = Mathf.CeilToInt((max.x - min.x) / spriteSize.x) + 1;
		int ySpaces = Mathf.CeilToInt((max.y - min.y) / spriteSize.y) + 1;
		
		Vector3 start = min;
		// Snapping the start to a multiple of the sprite size keeps tiles on a fixed world grid
		// however the buildings are placed.
		start.x = Mathf.FloorToInt(start.x / spriteSize.x) * spriteSize.x;
		start.y = Mathf.FloorToInt(start.y / spriteSize.y) * spriteSize.y;
		start.z = 0;

		// Creates a bunch of children with ground texture on to of the water.
		// Each child is no longer than the size of a square tile.
		// It also sets the Render order for the ground children properly.
		for (int y = 0; y < ySpaces; y++)
		{
			for (int x = 0; x < xSpaces; x++)
			{
				GameObject groundTile = new GameObject("groundTile_" + x + "_" + y);
				groundTile.transform.position = new Vector3(x * spriteSize.x, y * spriteSize.y, 0) + start;
				groundTile.transform.parent = this.transform;
				groundTile.isStatic = true;
				groundTile.hideFlags = HideFlags.NotEditable;

				SpriteRenderer spriteRenderer = groundTile.AddComponent<SpriteRenderer>();
				spriteRenderer.sprite         = groundSprite;
				// Tiles take the sorting layer of this object's own SpriteRenderer, so the ground
				// object needs one.
				spriteRenderer.sortingLayerID = this.GetComponent<SpriteRenderer>().sortingLayerID;
			}
		}
	}
}
