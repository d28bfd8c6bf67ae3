/*
 * Factory contract that builds a Unit from an integer unit type.
 */
using UnityEngine;

public interface IEntityFactory
{
	Unit createUnit (int unitType);
}
