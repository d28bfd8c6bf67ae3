/*
 * Its constructor selects attack item 5, then makes 50 unit spawn attempts at the cell 16 below
 * the battle map's column and row counts.
 */
namespace Prot2D.Tests
{
	using UnityEngine;

	public class ReplaySpawnUnits_Test
	{
		public ReplaySpawnUnits_Test()
		{
			int i = 50;
			int x = (Constants.BATTLE_MAP_GRID_SPACE.numCols - 16);
			int y = (Constants.BATTLE_MAP_GRID_SPACE.numRows - 16);
			Point center = new Point(x, y);

			SingletonMono<BattleMap>.Instance.getAttackManager().getAttackItems().click(5);
			while(i-- > 0)
			{
				SingletonMono<BattleMap>.Instance.tryToSpawnUnit(center);
			}
		}
	}
}
