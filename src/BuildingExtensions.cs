/*
 * Grid and display helpers for buildings. Side flags are tested on raw bytes, and a cell's
 * position around a wall becomes the Side flags it touches. Attack range is checked against a
 * building's footprint, and honor decoration sprites are chosen from a point total.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class BuildingExtensions
{
	/// <summary>
	/// Value 1 is unused; all = 2 + 4 + 8 + 16 = 30.
	/// </summary>
	[Flags]
	public enum FillSides : byte
	{
		left = 2,
		right = 4,
		top = 8,
		bottom = 16,
		all = 30
	}

	/// <summary>
	/// These test the raw byte, so callers need not cast to FillSides; the masks match the enum
	/// values.
	/// </summary>
	public static bool isBottomSide(byte sides)
	{
		return (sides & 16) == 16;
	}

	public static bool isLeftSide(byte sides)
	{
		return (sides & 2) == 2;
	}

	public static bool isRightSide(byte sides)
	{
		return (sides & 4) == 4;
	}

	public static bool isTopSide(byte sides)
	{
		return (sides & 8) == 8;
	}

	public static Side getWallSideDependingOfPos(Point cell, Wall wall)
	{
		Side side = Side.NONE;
		Point pivot = wall.cell;
		// The wall's footprint runs from its pivot cell across cellsCollW by cellsCollH cells, so
		// the extents passed are one less than the size.
		int area = ABCDAreas.whereAreaIm(pivot.x, pivot.y, wall.cellsCollW - 1, wall.cellsCollH - 1, cell);
		// Even areas map to one straight side. Odd areas are corners and set both neighbouring
		// sides plus the diagonal; for example, area 1 gives DOWN, RIGHT_DOWN and RIGHT. Any other
		// value returns Side.NONE.
		switch (area)
		{
		case 0:
			side |= Side.RIGHT;
			break;
		case 1:
			side |= Side.DOWN;
			side |= Side.RIGHT_DOWN;
			side |= Side.RIGHT;
			break;
		case 2:
			side |= Side.DOWN;
			break;
		case 3:
			side |= Side.DOWN;
			side |= Side.LEFT_DOWN;
			side |= Side.LEFT;
			break;
		case 4:
			side |= Side.LEFT;
			break;
		case 5:
			side |= Side.LEFT;
			side |= Side.LEFT_UP;
			side |= Side.UP;
			break;
		case 6:
			side |= Side.UP;
			break;
		case 7:
			side |= Side.RIGHT;
			side |= Side.RIGHT_UP;
			side |= Side.UP;
			break;
		}
		return side;
	}

	public static bool isBuildingAttackable(Building building, CombatRangeBehavior attackRangeBehavior, Unit owner)
	{
		Point blockingPivotCell = building.getBlockingPivotCell();
		// Measures from the unit's cell and footprint to the building's blocking pivot cell, using
		// the model's width and height.
		bool result = attackRangeBehavior.isTargetAttackable(owner.cell.x, owner.cell.y, owner.cellsCollW, owner.cellsCollH, blockingPivotCell.x, blockingPivotCell.y, building.buildingModel.BuildingW, building.buildingModel.BuildingH);
		return result;
	}

	/// <summary>
	/// Each of the three layers is shown only when the honor model has an export name for it, and a
	/// hidden layer keeps its old sprite. All three renderers are dereferenced, so none may be
	/// null.
	/// </summary>
	public static void setupHonor(int points, SpriteRenderer honorTHDecMiddleSprite, SpriteRenderer honorTHDecBackSprite, SpriteRenderer honorTHDecTopSprite)
	{
		HonorModel honorModel = HonorModel.getHonorModel(points);
		bool visible = !string.IsNullOrEmpty(honorModel.THDecMiddleExportName);
		honorTHDecMiddleSprite.enabled = visible;
		if (visible)
		{
			honorTHDecMiddleSprite.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(honorModel.THDecMiddleExportName, honorModel.THDecExportNameBase);
		}
		visible = !string.IsNullOrEmpty(honorModel.THDecBackExportName);
		honorTHDecBackSprite.enabled = visible;
		if (visible)
		{
			honorTHDecBackSprite.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(honorModel.THDecBackExportName, honorModel.THDecExportNameBase);
		}
		visible = !string.IsNullOrEmpty(honorModel.THDecTopExportName);
		honorTHDecTopSprite.enabled = visible;
		if (visible)
		{
			honorTHDecTopSprite.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(honorModel.THDecTopExportName, honorModel.THDecExportNameBase);
		}
	}

	/// <summary>
	/// Same as the SpriteRenderer version, except that any null Image is skipped, so callers may
	/// pass only the layers they have.
	/// </summary>
	public static void setupHonor(int points, Image honorTHDecMiddleSprite, Image honorTHDecBackSprite, Image honorTHDecTopSprite)
	{
		HonorModel honorModel = HonorModel.getHonorModel(points);
		if (honorTHDecMiddleSprite != null)
		{
			bool visible = !string.IsNullOrEmpty(honorModel.THDecMiddleExportName);
			honorTHDecMiddleSprite.enabled = visible;
			if (visible)
			{
				honorTHDecMiddleSprite.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(honorModel.THDecMiddleExportName, honorModel.THDecExportNameBase);
			}
		}
		if (honorTHDecBackSprite != null)
		{
			bool visible = !string.IsNullOrEmpty(honorModel.THDecBackExportName);
			honorTHDecBackSprite.enabled = visible;
			if (visible)
			{
				honorTHDecBackSprite.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(honorModel.THDecBackExportName, honorModel.THDecExportNameBase);
			}
		}
		if (honorTHDecTopSprite != null)
		{
			bool visible = !string.IsNullOrEmpty(honorModel.THDecTopExportName);
			honorTHDecTopSprite.enabled = visible;
			if (visible)
			{
				honorTHDecTopSprite.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(honorModel.THDecTopExportName, honorModel.THDecExportNameBase);
			}
		}
	}
}
