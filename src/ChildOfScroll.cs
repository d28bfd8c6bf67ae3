/*
 * Lets a draggable child inside a scroll view still scroll it. Each drag event raises OnDragEvent
 * and is then forwarded to the nearest parent ScrollRect, which is looked up on the first drag and
 * cached.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChildOfScroll : MonoBehaviour, IDragHandler
{
    public UnityEvent OnDragEvent;

    private ScrollRect rect;

    public void OnDrag(PointerEventData data)
    {
        if (OnDragEvent != null)
        {
            OnDragEvent.Invoke();
        }

        if (rect == null)
        {
            rect = transform.GetComponentInParent<ScrollRect>();
        }

        rect.OnDrag(data);
    }
}
