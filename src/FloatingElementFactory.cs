/*
 * Registers pools for three floating element prefabs in the constructor. createDamFloatNumber then
 * takes an object from the pool that matches the info's type and initialises its FloatingElement
 * with that info.
 */
using UnityEngine;

public class FloatingElementFactory
{
    public FloatingElementFactory(Transform container)
    {
		PoolSystem.initFloatingElementPrefabPool( Resources.Load<GameObject>("gui/floating_elements/StandardFloatingElement"), container);
		PoolSystem.initImageFloatingElementPrefabPool( Resources.Load<GameObject>("gui/floating_elements/ImageFloatingElement"), container);
		PoolSystem.initCriticalDamageFloatingNumberPrefabPool( Resources.Load<GameObject>("gui/floating_elements/CriticalDamageFloatingNumber"), container);
    }

    public FloatingElement createDamFloatNumber(FloatingElementInfo FEI)
    {
		GameObject go = null;
		// TEXT uses the standard pool, CRITICAL_TEXT uses the critical-damage pool and IMAGE uses
		// the image pool.
		switch( FEI.type )
		{
			case FloatingElementType.TEXT:
				go = PoolSystem.floatingElementPrefabPool.newObject();
			break;

			case FloatingElementType.CRITICAL_TEXT:
				go = PoolSystem.criticalDamageFloatingNumberPrefabPool.newObject();
			break;


			case FloatingElementType.IMAGE:
				go = PoolSystem.imageFloatingElementPrefabPool.newObject();
			break;
		}

		FloatingElement fe = go.GetComponent<FloatingElement>();
		fe.init( FEI );

		return fe;
    }
}
