/*
 * Adapts a Battle delegate into a completion callback that calls it unless it is null or its
 * target's string form is "null".
 */
using UnityEngine;

public  class InvokeTimeFinish : TimePlanner.ITimePlannerComplete {

    public event Battle _functionToCall;

    Building _building;

    public InvokeTimeFinish(Battle functionToCall) {
      _functionToCall += functionToCall;
    }

    public void onTimeComplete()
    {
        if (_functionToCall != null)
        {
            if(_functionToCall.Target.ToString().CompareTo("null") != 0)
            _functionToCall();
        }
    }

}
