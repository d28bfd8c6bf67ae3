/*
 * Positions the pooled cell markers and the ground sprite of a battle-map entity in world space.
 * createCells takes one pooled cell per 4x4 block of the entity footprint, makes the first one the
 * controller's pivot and registers each renderer with the CellsController. updateCellPos later
 * runs the same loops in the same order to move those renderers by index. createGround reuses or
 * creates a "GroundSprite" child and chooses its sprite from the footprint size counted in 4-cell
 * units.
 */
using UnityEngine;
using System.Collections.Generic;

public class CellsFactory
{
	/// <summary>
	/// These names are also sprite frame names, which createGround looks up under
	/// "textures/buildings".
	/// </summary>
	public const string hrchy_ground_1x1 = "hrchy_ground_1x1";
	public const string hrchy_ground_2x2 = "hrchy_ground_2x2";
	public const string hrchy_ground_3x3 = "hrchy_ground_3x3";
	public const string hrchy_ground_4x4 = "hrchy_ground_4x4";
	public const string hrchy_ground_5x5 = "hrchy_ground_5x5";
	public const string hrchy_env_ground_2x2 = "hrchy_env_ground_2x2";
	public const string hrchy_env_ground_3x3 = "hrchy_env_ground_3x3";
	public const string hrchy_env_ground_5x5 = "hrchy_env_ground_5x5";

	/// <summary>
	/// When Search returns a "Cells" transform, it is moved directly under the entity root before
	/// its CellsController registers listeners for the entity; that transform must carry a
	/// CellsController.
	/// </summary>
	public static void createCellController(BattleMapGameEntity entity)
	{
		var cells = entity.transform.Search("Cells");
		if (cells != null)
		{
			cells.parent = entity.gameObject.transform;

			CellsController cellController = cells.GetComponent<CellsController>();
			cellController.initListeners(entity);
		}
	}

	/// <summary>
	/// The loops step by 4, so each axis gets ceil(size/4) cells. For example, width 8 and height 8
	/// give y and x in {0,4}, which is four cells at offsets (0,0), (0,4), (4,0) and (4,4) from
	/// entity.cell.
	/// </summary>
	public static void createCells(BattleMapGameEntity entity, CellsController cellController)
	{
		Point initCell = entity.cell;
		int wide = entity.width;
		int height = entity.height;
		var sprite = loadSprite();

		// Builds Cells
		for (int y = 0; y < height; y += 4)
		{
			for (int x = 0; x < wide; x += 4)
			{
				bool isPivot = y == 0 && x == 0; // The first cell should be the center one.
				var t = createCell(sprite, isPivot);
				if (isPivot)
				{
					cellController.setPivot(t);
				}

				// The offset is built as Point(y, x), with the row counter first. The same 0.41250
				// horizontal shift is used in updateCellPos and createGround, so cells and ground
				// stay aligned.
				Vector2 worldPos = (initCell + new Point(y, x)).gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE) + new Vector2(0.41250f, 0f);
				t.setPosition(worldPos);
				cellController.addCellSpriteRenderer( t.GetComponent<SpriteRenderer>() );
			}
		}
	}

	/// <summary>
	/// cells must hold the renderers in the order createCells added them, and at least as many as
	/// these loops visit, or the index runs past the list.
	/// </summary>
	public static void updateCellPos(BattleMapGameEntity entity, CellsController cellController, List<SpriteRenderer> cells)
	{
		Point initCell = entity.cell;
		int wide = entity.width;
		int height = entity.height;

		// Builds Cells
		Transform cellTrans;
		int i = 0;
		for (int y = 0; y < height; y += 4)
		{
			for (int x = 0; x < wide; x += 4)
			{
				cellTrans =  cells[i++].transform;
				Vector2 worldPos = (initCell + new Point(y, x)).gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE) + new Vector2(0.41250f, 0f);
				cellTrans.setPosition(worldPos);
			}
		}
	}


	static Transform createCell(Sprite sprite, bool isPivot)
	{
		var t =  PoolSystem.buildingCellPrefabPool.newObject().transform;


		return t;
	}


	static Sprite loadSprite()
	{
		const string path = "textures/buildings";
		Sprite sprite =  SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName("hrchy_cell",path);
		return sprite;
	}

	static Transform createAndAddPivot(Vector3 localPos, Transform parent)
	{
		GameObject pivotGO = new GameObject("Pivot");
		Transform pivotT = pivotGO.transform;
		pivotT.parent = parent;
		pivotT.localPosition = localPos;

		return pivotT;
	}


	/// <summary>
	/// Calling this again on the same entity reuses the existing "GroundSprite" child rather than
	/// adding another one.
	/// </summary>
	public static Transform createGround(BattleMapGameEntity entity, bool envGround = false)
	{
		int width = entity.getWidth();
		int height = entity.getHeight();


		const string RESOURCE_PATH = "textures/buildings";


		Transform groundTransform = entity.gameObject.transform.Find("GroundSprite");

		GameObject GroundSpriteEntity = null;
		SpriteRenderer GroundRendererEnity = null;

		if (groundTransform == null)
		{
			// If it does not exist we create a new Entity and then  add a sprite renderer
			GroundSpriteEntity = new GameObject("GroundSprite");
			GroundRendererEnity = GroundSpriteEntity.AddComponent<SpriteRenderer>();
			GroundSpriteEntity.transform.parent = entity.transform;

		} else
		{
			// If it exists get its SpriteRenderer
			GroundSpriteEntity = groundTransform.gameObject;
			GroundRendererEnity = GroundSpriteEntity.GetComponent<SpriteRenderer>();
		}


		// Integer division sets the size bucket, so width 9 gives 2 and width 3 gives 0. Only
		// square footprints of 1 to 5 buckets are accepted; any other size throws.
		int perfectWidth = width / 4;
		int perfectHeight = height / 4;
		Vector2 worldPos = entity.cell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE) + new Vector2(0.41250f, 0);

		string resourceFileName = string.Empty;

		// The shift from the cell position grows by 0.55 per size step: 0, .55, 1.1, 1.65 and 2.2.
		// The environment 5x5 ground is the exception and uses 2.179483. Sizes 1x1 and 4x4 ignore
		// envGround for the sprite name.
		if (perfectWidth == 1 && perfectHeight == 1)
		{
			resourceFileName = hrchy_ground_1x1;
			GroundSpriteEntity.transform.setPosition(worldPos);
		} else if (perfectWidth == 2 && perfectHeight == 2)
		{
			resourceFileName = envGround? hrchy_env_ground_2x2 : hrchy_ground_2x2;
			GroundSpriteEntity.transform.setPosition(worldPos + new Vector2(.55f, 0));
		} else if (perfectWidth == 3 && perfectHeight == 3)
		{
			resourceFileName = envGround? hrchy_env_ground_3x3 : hrchy_ground_3x3;
			GroundSpriteEntity.transform.setPosition(worldPos + new Vector2(1.1f, 0));
		} else if (perfectWidth == 4 && perfectHeight == 4)
		{
			resourceFileName = hrchy_ground_4x4;
			GroundSpriteEntity.transform.setPosition(worldPos + new Vector2(1.650f, 0));
		} else if (perfectWidth == 5 && perfectHeight == 5)
		{
			resourceFileName = envGround? hrchy_env_ground_5x5 : hrchy_ground_5x5;	
			if (!envGround)
				GroundSpriteEntity.transform.setPosition(worldPos + new Vector2(2.2f, 0f));
			else
				GroundSpriteEntity.transform.setPosition(worldPos + new Vector2(2.179483f, 0f));
		} else
		{
			throw new UnityException("Wrong Ground Path");
		}

		GroundRendererEnity.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(resourceFileName,RESOURCE_PATH);
		GroundRendererEnity.sortingLayerName = envGround? "EnvGround" : "BuildingGround";
		// The sorting order comes from the entity's anchor cell, so the ground of entities further
		// along the grid draws in a different order.
		GroundRendererEnity.sortingOrder = TileUtils.calculateLayerSortingOrder(entity.cell, 160);

		return GroundSpriteEntity.transform;
	}

}
