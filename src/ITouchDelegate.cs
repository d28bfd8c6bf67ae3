/*
 * Handles Unity Touch input through single-touch and multi-touch phase methods, with the same
 * names as IMouseTouchDelegate. onTouchBegan alone returns a bool, and the others return void.
 */
using UnityEngine;

public interface ITouchDelegate
{	
    bool onTouchBegan (Touch touch);

    void onTouchMoved (Touch touch);

    void onTouchEnded (Touch touch);
	
    void onTouchCancelled (Touch touch);

    void onTouchesBegan (Touch[] touch);

   void onTouchesMoved (Touch[] touch);

    void onTouchesEnded (Touch[] touch);

	void onTouchesCancelled (Touch[] touch);
}
