/*
 * Applies a sorting layer, a sorting order, or both to every SpriteRenderer in a transform
 * hierarchy. Each overload walks the children depth-first and sets the root last. setLayerAndOrder
 * leaves a property untouched when the layer is null or empty or the order is NO_ORDER.
 */
using UnityEngine;


public class SwapLayerAndOrder {

	public const string NO_LAYER		=	"";
	/// <summary>
	/// Sentinel meaning "keep the current sortingOrder", so an order equal to this value cannot be
	/// applied.
	/// </summary>
	public const int NO_ORDER			=	-999999;
	
	public static void setLayerAndOrderRecursive( Transform target, string layer )
	{
		// Only this overload returns quietly on a null root.
		if( target == null )
		{
			return;
		}
		
		for( int i = 0; i < target.childCount; i++ )
		{
			Transform child = target.GetChild( i );
			setLayerAndOrder( child.GetComponent<SpriteRenderer>(), layer, NO_ORDER );
			setLayerAndOrderRecursive( child, layer, NO_ORDER );
		}
		
		setLayerAndOrder( target.GetComponent<SpriteRenderer>(), layer, NO_ORDER );
	}
	
	public static void setLayerAndOrderRecursive( Transform target, int order )
	{
		for( int i = 0; i < target.childCount; i++ )
		{
			Transform child = target.GetChild( i );
			setLayerAndOrder( child.GetComponent<SpriteRenderer>(), string.Empty, order );
			setLayerAndOrderRecursive( child, string.Empty, order );
		}
		
		setLayerAndOrder( target.GetComponent<SpriteRenderer>(), string.Empty, order );
	}
	
	public static void setLayerAndOrderRecursive( Transform target, string layer, int order )
	{
		for( int i = 0; i < target.childCount; i++ )
		{
			Transform child = target.GetChild( i );
			setLayerAndOrder( child.GetComponent<SpriteRenderer>(), layer, order );
			setLayerAndOrderRecursive( child, layer, order );
		}
		
		setLayerAndOrder( target.GetComponent<SpriteRenderer>(), layer, order );
	}
	
	private static void setLayerAndOrder( SpriteRenderer sp, string layer, int order )
	{
		// Objects without a SpriteRenderer are skipped.
		if( sp != null )
		{
			if( !string.IsNullOrEmpty( layer ) )
			{
				sp.sortingLayerName = layer;
			}
			if( order != NO_ORDER )
			{
				sp.sortingOrder = order;
			}
		}
	}
}
