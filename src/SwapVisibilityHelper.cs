/*
 * Hides and shows whole transform hierarchies by toggling SpriteRenderer, Canvas and UI behaviour
 * components. The instance methods record at hide time which components were already disabled, so
 * that showing again re-enables only the ones the helper turned off. The static methods set every
 * component to the requested value and keep no memory. On an instance, a call that repeats the
 * current state returns early.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;


public class SwapVisibilityHelper
{
	/// <summary>
	/// Used as a set of instance IDs of components that were already disabled when the last hide
	/// ran; the byte value is never read.
	/// </summary>
	private IDictionary< int, byte > nonVisibleMem;
	private bool visible;
	
	public SwapVisibilityHelper( bool startVisible )
	{
		nonVisibleMem = new Dictionary< int, byte >();
		visible = startVisible;
	}
	
	public void setVisible( Transform target, bool visible )
	{
		// Repeating the current state does nothing, so two hides in a row do not overwrite the
		// recorded set.
		if( this.visible == visible )
			return;
		if( !visible )
		{
			// Only a hide starts a fresh record; a show reads the record left by the previous
			// hide.
			nonVisibleMem.Clear();
		}
		this.visible = visible;
		setVisibleRecurisveMemorizing( target, visible );
	}
	
	private void setVisibleRecurisveMemorizing( Transform target, bool visible )
	{
		// Children are handled before their parent.
		for( int i = 0, size = target.childCount; i < size; i++ )
		{
			setVisibleRecurisveMemorizing( target.GetChild( i ), visible );
		}
		setTargetVisibleMemorizing( target, visible );
	}
	
	private void setTargetVisibleMemorizing( Transform target, bool visible )
	{
		SpriteRenderer sp = target.GetComponent<SpriteRenderer>();
		enableDisableMemorizingBehavior( sp, visible );
		
		Canvas cv = target.GetComponent<Canvas>();
		enableDisableMemorizingBehavior( cv, visible );
		
		UIBehaviour[] uis = target.GetComponents<UIBehaviour>();
		for( int i = 0; i < uis.Length; i++ )
		{
			enableDisableMemorizingBehavior( uis[ i ], visible );
		}
	}
	
	private void enableDisableMemorizingBehavior( Behaviour behavior, bool visible )
	{
		if( behavior == null ) return;
		
		// On show, a component recorded as already disabled stays disabled and every other one is
		// enabled.
		if( visible )
		{
			if( nonVisibleMem.ContainsKey( behavior.GetInstanceID() ) )
			{
				// khong lam gi ca!
			}
			else
			{
				behavior.enabled = true;
			}
			return;
		}
		
		// On hide, enabled components are turned off and already-disabled ones are recorded. For
		// example, an Image that was disabled stays off after the next show.
		if( behavior.enabled )
		{
			behavior.enabled = false;
		}
		else
		{
			nonVisibleMem.Add( behavior.GetInstanceID(), 0 );
		}
	}
	
	/// <summary>
	/// Renderers follow the same rule but are not Behaviours, so they need their own overload.
	/// </summary>
	private void enableDisableMemorizingBehavior( Renderer renderer, bool visible )
	{
		if( renderer == null ) return;
		
		if( visible )
		{
			if( nonVisibleMem.ContainsKey( renderer.GetInstanceID() ) )
			{
				// khong lam gi ca!
			}
			else
			{
				renderer.enabled = true;
			}
			return;
		}
		
		if( renderer.enabled )
		{
			renderer.enabled = false;
		}
		else
		{
			nonVisibleMem.Add( renderer.GetInstanceID(), 0 );
		}
	}
	
	public static void setVisibleRecursive( Transform target, bool visible )
	{
		if( target == null )
		{
			return;
		}
		for( int i = 0, size = target.childCount; i < size; i++ )
		{
			setVisibleRecursive( target.GetChild( i ), visible );
		}
		setTargetVisible( target, visible );
	}
	
	private static void setTargetVisible( Transform target, bool visible )
	{
		SpriteRenderer sp = target.GetComponent<SpriteRenderer>();
		// The static path is either-or: if a SpriteRenderer is present only it is toggled, and
		// only objects without one get their Canvas and UI behaviours changed.
		if( sp != null )
		{
			sp.enabled = visible;
		}
		else
		{
			Canvas cv = target.GetComponent<Canvas>();
			if( cv != null )
			{
				cv.enabled = visible;
			}
			
			UIBehaviour[] uis = target.GetComponents<UIBehaviour>();
			for( int i = 0; i < uis.Length; i++ )
			{
				// ContentSizeFitter components keep their current state.
				if( uis[ i ] is UnityEngine.UI.ContentSizeFitter ) continue;
				uis[ i ].enabled = visible;
			}
		}
	}
}
