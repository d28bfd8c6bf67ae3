/*
 * The area where no unit may be deployed: the hierarchical cells covered by the defender's
 * buildings and a cell around them, plus the cells that extra protection environment entities
 * close for good. It lives on the "SPAPool" object: recreateGrid marks the cells in the map's
 * spawn protection grid, recreateSpriteRenderers puts a square on each (from the battle map's
 * square factory), and colorLerp tints the squares over time (white in the village while a
 * building moves, red in battle or where a deploy was refused). A lerp either replaces the ones
 * waiting or queues after them; after the first deploy the area fades out.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnProtectionArea : MonoBehaviour
{
	public static readonly Color red = new Color(1f, 0f, 0f, 0.35f);
	public static readonly Color white = new Color(1f, 1f, 1f, 0.35f);

	private const int PROTECTED = 50000;
	private const float FADE_AFTER_SPAWN_SEC = 0.5f;

	private struct ColorLerp
	{
		public float delay;
		public float duration;
		public Color target;
	}

	private BattleMap battleMap;
	private List<Point> permanentProtection = new List<Point>();
	private List<SpriteRenderer> squares = new List<SpriteRenderer>();
	private LinkedList<ColorLerp> lerps = new LinkedList<ColorLerp>();

	private Color currentColor = new Color(1f, 1f, 1f, 0f);
	private Color fromColor;
	private float lerpElapsed;
	private bool lerpStarted;
	private bool paintedAfterSpawn;

	//-----------------------------------------------------------------------------------
	// Marks the protected cells from the buildings of the defender on the map.
	public void recreateGrid(BattleMap world)
	{
		battleMap = world;
		SpawnProtectionAreaGrid grid = world.map.spawnProtecAreaGrid;
		grid.clear();

		Player defender = Singleton<DataPersistent>.Instance.getDefender();
		if (defender != null && defender.getEntitties() != null)
		{
			List<Building> buildings = defender.getEntitties().getBuildings();
			for (int i = 0; i < buildings.Count; i++)
			{
				Building b = buildings[i];
				if (b == null || b.isDisabled() || b.buildingModel.isPassable())
				{
					continue;
				}
				Point cell = GridExtensions.gridSpaceToGridSpace(b.cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
				Point size = TileUtils.getHrchySize(new Point(b.width, b.height));
				markRect(grid, cell.x - 1, cell.y - 1, size.x + 2, size.y + 2);
			}
		}

		for (int i = 0; i < permanentProtection.Count; i++)
		{
			Point p = permanentProtection[i];
			markRect(grid, p.x, p.y, 1, 1);
		}
		paintedAfterSpawn = false;
	}

	private static void markRect(SpawnProtectionAreaGrid grid, int x, int y, int w, int h)
	{
		for (int cy = y; cy < y + h; cy++)
		{
			for (int cx = x; cx < x + w; cx++)
			{
				if (GridExtensions.validCell(cx, cy, grid.nCols, grid.nRows))
				{
					grid.setValue(cx, cy, PROTECTED);
				}
			}
		}
	}

	// A square on each protected cell.
	public void recreateSpriteRenderers()
	{
		freeSquares();
		if (battleMap == null)
		{
			return;
		}
		SpawnProtectionAreaGrid grid = battleMap.map.spawnProtecAreaGrid;
		SquareSpawnProtectionAreaFactory factory = battleMap.getSPAFactory();
		for (int cy = 0; cy < grid.nRows; cy++)
		{
			for (int cx = 0; cx < grid.nCols; cx++)
			{
				if (grid.isValue(cx, cy, 0))
				{
					continue;
				}
				GameObject square = factory.createSquareProtection(transform, cx, cy);
				square.SetActive(true);
				SpriteRenderer sr = square.GetComponent<SpriteRenderer>();
				if (sr == null)
				{
					sr = square.AddComponent<SpriteRenderer>();
				}
				sr.color = currentColor;
				squares.Add(sr);
			}
		}
	}

	public void addPermanentProtection(Point hrchCell)
	{
		if (!permanentProtection.Contains(hrchCell))
		{
			permanentProtection.Add(hrchCell);
		}
	}

	// The cell is no longer closed for good; false when it was not.
	public bool removePermanentProtection(Point hrchCell)
	{
		return permanentProtection.Remove(hrchCell);
	}

	public bool isPermanentProtection(Point hrchCell)
	{
		return permanentProtection.Contains(hrchCell);
	}

	// Is the cell protected in the map's grid (by a building or for good)?
	public bool isProtectionAtGrid(Point hrchCell)
	{
		if (battleMap == null)
		{
			return false;
		}
		SpawnProtectionAreaGrid grid = battleMap.map.spawnProtecAreaGrid;
		return GridExtensions.validCell(hrchCell.x, hrchCell.y, grid.nCols, grid.nRows) && !grid.isValue(hrchCell.x, hrchCell.y, 0);
	}

	//-----------------------------------------------------------------------------------
	// Tints the squares to color in duration seconds, after delay seconds. append keeps the
	// lerps waiting and runs this one after them; otherwise it replaces them.
	public void colorLerp(float delay, float duration, Color color, bool append = false)
	{
		if (!append)
		{
			lerps.Clear();
			lerpStarted = false;
		}
		ColorLerp lerp = new ColorLerp();
		lerp.delay = delay;
		lerp.duration = duration;
		lerp.target = color;
		lerps.AddLast(lerp);
		enabled = true;
	}

	// Tints the squares at once and keeps them so (the map editor shows the area this way).
	public void permanentPaint(Color color)
	{
		lerps.Clear();
		lerpStarted = false;
		setColor(color);
	}

	// The first unit deployed: the area is not needed on screen any more.
	public void paintTransparentAfterFirstSpawn()
	{
		if (paintedAfterSpawn)
		{
			return;
		}
		paintedAfterSpawn = true;
		Color transparent = red;
		transparent.a = 0f;
		colorLerp(0f, FADE_AFTER_SPAWN_SEC, transparent, false);
	}

	void Update()
	{
		if (lerps.Count == 0)
		{
			enabled = false;
			return;
		}

		ColorLerp lerp = lerps.First.Value;
		float dt = Time.deltaTime;
		if (lerp.delay > 0f)
		{
			lerp.delay -= dt;
			lerps.First.Value = lerp;
			return;
		}
		if (!lerpStarted)
		{
			lerpStarted = true;
			lerpElapsed = 0f;
			fromColor = currentColor;
		}
		lerpElapsed += dt;
		float t = lerp.duration > 0f ? Mathf.Clamp01(lerpElapsed / lerp.duration) : 1f;
		setColor(Color.Lerp(fromColor, lerp.target, t));
		if (t >= 1f)
		{
			lerps.RemoveFirst();
			lerpStarted = false;
		}
	}

	private void setColor(Color color)
	{
		currentColor = color;
		for (int i = 0; i < squares.Count; i++)
		{
			squares[i].color = color;
		}
	}

	//-----------------------------------------------------------------------------------
	public void clear()
	{
		freeSquares();
		permanentProtection.Clear();
		lerps.Clear();
		lerpStarted = false;
		paintedAfterSpawn = false;
	}

	private void freeSquares()
	{
		if (battleMap != null)
		{
			SquareSpawnProtectionAreaFactory factory = battleMap.getSPAFactory();
			for (int i = 0; i < squares.Count; i++)
			{
				if (squares[i] != null)
				{
					factory.free(squares[i].gameObject);
				}
			}
		}
		squares.Clear();
	}
}
