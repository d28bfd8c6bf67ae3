/*
 * Receives mouse input as MouseTouch values through single-touch and multi-touch phase methods
 * named as in ITouchDelegate. Only onTouchBegan returns a bool, and the rest return nothing.
 */
using UnityEngine;

public interface IMouseTouchDelegate
{	
	bool onTouchBegan (MouseTouch touch);
	
	void onTouchMoved (MouseTouch touch);
	
	void onTouchEnded (MouseTouch touch);
	
	void onTouchCancelled (MouseTouch touch);
	
	void onTouchesBegan (MouseTouch[] touch);
	
	void onTouchesMoved (MouseTouch[] touch);
	
	void onTouchesEnded (MouseTouch[] touch);
	
	void onTouchesCancelled (MouseTouch[] touch);
}
