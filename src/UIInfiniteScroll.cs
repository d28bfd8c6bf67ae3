/*
 * Turns a ScrollRect into a recycling list, where a fixed pool of children under content shows a
 * longer run of _numElements data items. When the content scrolls past thresholds built from the
 * sizes of the two outermost children at each end, LateUpdate moves a child to the other end and
 * shifts content by that child's size, so the view does not jump. OnNewIndexEvent then tells
 * listeners which data index that GameObject now shows, and _hiddenElements holds the index of the
 * first child. Drag handlers record velocity and replay it as inertia after release. moveTop,
 * moveBot and moveToPos re-place and re-index the whole pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UIInfiniteScroll : UnityEngine.UI.ScrollRect, IPointerEnterHandler, IPointerExitHandler {
   
    [System.Serializable]
    public class NewIndexEvent : UnityEvent<GameObject,int>{ }
    /// <summary>
    /// When set, newTail reads the recycled child's LayoutElement.preferredHeight before and after
    /// the index event and shifts content by the difference.
    /// </summary>
    public bool _correctPosition;
    /// <summary>
    /// Extra distance added to every recycling threshold, per axis.
    /// </summary>
    public Vector2 _offsetSafe;
    /// <summary>
    /// Reverse mode: the list starts at the bottom or right, so the reverse threshold checks are
    /// used and Awake marks the bottom border as reached.
    /// </summary>
    public bool _downOrRightToTopOrLeft = false;
	
	[SerializeField]
	public NewIndexEvent OnNewIndexEvent;

    /// <summary>
    /// Total number of data items; recycling stops once every item has been shown through the pool.
    /// </summary>
    private int _numElements;
    private RectTransform _topElement; 
    private RectTransform _secondElement;
    private RectTransform _secLastElement;
	private RectTransform _lastElement;
    private RectTransform _visibleArea;
    private float _sizeElementsTop = 0;
    private float _sizeElementsBot = 0;
    /// <summary>
    /// Number of data items before the first child, which is also the data index the first child
    /// shows.
    /// </summary>
    private int _hiddenElements =0;
    /// <summary>
    /// Set by every recycle so the next OnDrag restarts the base drag from the shifted content
    /// position.
    /// </summary>
    private bool _resetScrollDelta = false;

    /// <summary>
    /// Velocity sampled while dragging; OnEndDrag rebuilds it and LateUpdate applies it once as
    /// release inertia.
    /// </summary>
    private Vector2 _lastVelocity = Vector2.zero;
    private bool _dragging = false;
    private bool _inTopBorder = false;
    private bool _inBotBorder = false;
    /// <summary>
    /// Cleared by OnEndDrag so the next LateUpdate pushes _lastVelocity into the ScrollRect exactly
    /// once.
    /// </summary>
    private bool _inertiaSetted = false;



    protected override void Awake()
    {
        base.Awake();
        // Skips the setup in edit mode, because ScrollRect also runs Awake in the editor.
        if (!Application.isPlaying)
            return;

        assingElements();
        _visibleArea = GetComponent<RectTransform>();
        if (_downOrRightToTopOrLeft)
        {
            _inBotBorder = true;
            _inTopBorder = false;
        }
        else
        {
            _inBotBorder = false;
            _inTopBorder = true;
        }
        // Falls back to 10 items when nothing has set a count yet.
        if (_numElements <= 0)
            SetNumElements(10);
    }

    /// <summary>
    /// Requires at least two children. It caches the two first and two last children and sums their
    /// sizes to get the top and bottom thresholds. With 100-unit rows, vertical gives top 200 and
    /// bottom 100+100+20 = 220, as the bottom adds 20% of the second-to-last height.
    /// </summary>
    public void assingElements()
    {
        _topElement = content.GetChild(0) as RectTransform;
        _secondElement = content.GetChild(1) as RectTransform;
        _secLastElement = content.GetChild(content.childCount - 2) as RectTransform;
        _lastElement = content.GetChild(content.childCount - 1) as RectTransform;
        if (base.vertical)
        {
            _sizeElementsTop = _topElement.rect.height + _secondElement.rect.height;
            _sizeElementsBot =  _lastElement.rect.height + _secLastElement.rect.height + _secLastElement.rect.height*0.2f;
        }
        else if (base.horizontal)
        {
            _sizeElementsTop = _topElement.rect.width + _secondElement.rect.width;
            _sizeElementsBot =  _lastElement.rect.width + _secLastElement.rect.width;
        }
    }

    protected override void LateUpdate()
    {

		// Layout may not have sized the children at Awake, which leaves the sums at zero, so they
		// are measured again here.
		if(_sizeElementsTop == 0)
		{
			assingElements();
		}

        // Runs once after a drag ends, replacing whatever velocity ScrollRect computed with the
        // one OnEndDrag built.
        if (!_inertiaSetted && !_dragging)
        {
			if(base.vertical)
			{
				if (base.velocity.y != _lastVelocity.y)
				{
					base.velocity = _lastVelocity;
				}
			}
			if(base.horizontal)
			{
				if (base.velocity.x != _lastVelocity.x)
				{
					base.velocity = _lastVelocity;
				}
			}
			_inertiaSetted = true;
        }

		if(!_downOrRightToTopOrLeft)
		{
        	checkNormalScrolls();
		}
		else
		{
			checkReverseScrolls();
		}
		
        // The base update runs last, so inertia and elasticity act on the already shifted content.
        base.LateUpdate();
    }

    /// <summary>
    /// The ±10 dead band keeps near-still content from recycling. Vertical example: content 1000
    /// high, viewport 400, bottom size 220, offset 0 gives 380, so scrolling back below y = 380
    /// pulls the last child to the front.
    /// </summary>
    private void checkNormalScrolls()
    {
	   if(base.vertical)
		{
			if(base.velocity.y != 0)
			{	
				// Only samples velocity during a drag; after release the value replayed by
				// LateUpdate is kept.
				if(_dragging)
				{
					_lastVelocity = base.velocity;
				}
				
				if (base.velocity.y > 10)
				{
					if (base.content.anchoredPosition.y > _sizeElementsTop + _offsetSafe.y)
					{
						newTail();
					}
				}
				
				if (base.velocity.y < -10)
				{
				   if (base.content.anchoredPosition.y < base.content.rect.height - _visibleArea.rect.height -_sizeElementsBot - _offsetSafe.y)
					{
						newFront();
					}
				}
			}
		}
		
	   if(base.horizontal){
			if(base.velocity.x != 0)
			{	
				
				if(_dragging)
				{
					_lastVelocity = base.velocity;
				}
				
				if (base.velocity.x < -10)
				{
					if (base.content.anchoredPosition.x < -_sizeElementsTop - _offsetSafe.x)
					{
						newTail();
					}
				}
				
				if (base.velocity.x > 10)
				{
				   if (base.content.anchoredPosition.x > -(base.content.rect.width - _visibleArea.rect.width - _sizeElementsBot - _offsetSafe.x) )
					{
						newFront();
					}
				}
			}
		}
    }

    /// <summary>
    /// Threshold checks for a list anchored at the bottom, where content positions run negative.
    /// The horizontal branch uses the same tests as the normal mode.
    /// </summary>
    private void checkReverseScrolls()
    {
		if (base.vertical)
        {
            if (base.velocity.y != 0)
            {

                if (_dragging)
                {
                    _lastVelocity = base.velocity;
                }

                if (base.velocity.y < -10)
                {
                    if (base.content.anchoredPosition.y < -(base.content.rect.height - _visibleArea.rect.height - _sizeElementsTop - _offsetSafe.y))
                    {
                        newFront();
                    }
                }

                if (base.velocity.y > 10)
                {
                    if (base.content.anchoredPosition.y > -_sizeElementsBot - _offsetSafe.y)
                    {
                        newTail();
                    }
                }
            }
        }

        if (base.horizontal)
        {
            if (base.velocity.x != 0)
            {

                if (_dragging)
                {
                    _lastVelocity = base.velocity;
                }

                if (base.velocity.x < -10)
                {
                    if (base.content.anchoredPosition.x < -_sizeElementsTop - _offsetSafe.x)
                    {
                        newTail();
                    }
                }

                if (base.velocity.x > 10)
                {
                    if (base.content.anchoredPosition.x > -(base.content.rect.width - _visibleArea.rect.width - _sizeElementsBot - _offsetSafe.x))
                    {
                        newFront();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the last child to the front and gives it the index before the current first. The
    /// content shift uses _lastElement, which is still cached from before the move and so is the
    /// child that moved. Example: with _hiddenElements 5, the count becomes 4 and the new first
    /// child gets index 4. force skips the count check.
    /// </summary>
    public void newFront(bool force = false)
    {

        if (force || (_hiddenElements > 0))
        {
            _inTopBorder = false;
            _inBotBorder = false;
            _resetScrollDelta = true;
			content.GetChild(content.childCount - 1).SetAsFirstSibling();
			if(base.vertical){
	           content.anchoredPosition += Vector2.up * _lastElement.rect.height;
			}
			if(base.horizontal){
			   content.anchoredPosition -= Vector2.right * _lastElement.rect.width;
			}
            assingElements();
            _hiddenElements--;
			
			OnNewIndexEvent.Invoke(content.GetChild(0).gameObject,_hiddenElements);
            
        }
        else
        {
            // Nothing is left before the first child, so the top border is marked.
            _inTopBorder = true;
        }
    }

    public void newTail(bool force = false)
    {

        // The bottom border blocks recycling even when force is set.
        if (_inBotBorder)
            return;

        // The pool can advance until it covers the last item. Example: 50 items and 8 children
        // allow up to 42 hidden.
        if (force || (_hiddenElements < _numElements - content.childCount))
        {
            _inBotBorder = false;
            _inTopBorder = false;
            _resetScrollDelta = true;
            _hiddenElements++;
            content.GetChild(0).SetAsLastSibling();

            if (base.vertical)
            {
                // _topElement is still the child just moved to the end, so shifting content back
                // by its size keeps the visible rows in place.
                content.anchoredPosition -= Vector2.up * _topElement.rect.height;
            }
            if (base.horizontal)
            {
                content.anchoredPosition += Vector2.right * _topElement.rect.width;
            }
            assingElements();
            float firstHeight = 0;
            float correction = 0;
            if (_correctPosition)
                firstHeight = content.GetChild(content.childCount - 1).GetComponent<LayoutElement>().preferredHeight;
            // The moved child's index is hidden + childCount - 1. For example, 1 hidden with 8
            // children gives 8.
            OnNewIndexEvent.Invoke(content.GetChild(content.childCount - 1).gameObject, _hiddenElements + content.childCount - 1);
            // A listener may change the child's content and so its preferred height. The content
            // moves up by the height lost, or down by the height gained.
            if (_correctPosition)
                correction = firstHeight - content.GetChild(content.childCount - 1).GetComponent<LayoutElement>().preferredHeight;
            if (correction != 0)
                content.anchoredPosition += Vector2.up * correction;
        }
        else
        {
            _inBotBorder = true;
        }
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        _dragging = true;
        _lastVelocity = Vector2.zero;
        base.OnBeginDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (!_dragging)
            return;
        if (!_resetScrollDelta)
        {
            base.OnDrag(eventData);
        }
        else
        {
            // Re-initialises the base drag so its stored start points match the content moved by
            // recycling. The movement of this frame is dropped.
            base.OnInitializePotentialDrag(eventData);
            base.OnBeginDrag(eventData);
            _resetScrollDelta = false;
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (!_dragging)
            return;

        _inertiaSetted = false;
        _dragging = false;
		// Release velocity follows the last frame's delta direction and takes the larger magnitude
		// of the sampled velocity and delta × 20. Example: delta.y 15 with sampled y -200 flips to
		// 200, then max(200, 300) gives (0, 300). A zero delta keeps the sampled velocity.
		float aux=0;
		if (base.vertical)
        {
            if (eventData.delta.y != 0)
            {
                bool sameSense = eventData.delta.y > 0;
                if ((sameSense && _lastVelocity.y < 0) || (!sameSense && _lastVelocity.y > 0))
                {
                    _lastVelocity *= -1;
                }
                if (sameSense)
                {
                    aux = Mathf.Max(_lastVelocity.y, eventData.delta.y * 20);
                }
                else
                {
                    aux = Mathf.Min(_lastVelocity.y, eventData.delta.y * 20);
                }

                _lastVelocity = new Vector2(0, aux);
            }
        }

        if (base.horizontal)
        {

            if (eventData.delta.x != 0)
            {
                bool sameSense = eventData.delta.x > 0;
                if ((sameSense && _lastVelocity.x < 0) || (!sameSense && _lastVelocity.x > 0))
                {
                    _lastVelocity *= -1;
                }
                if (sameSense)
                {
                    aux = Mathf.Max(_lastVelocity.x, eventData.delta.x * 20);
                }
                else
                {
                    aux = Mathf.Min(_lastVelocity.x, eventData.delta.x * 20);
                }

                _lastVelocity = new Vector2(aux, 0);
            }
        }

        base.OnEndDrag(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the scroll area during a drag ends it, so the release inertia starts there.
        if (!_dragging)
            return;
        OnEndDrag(eventData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Coming back with a pointer that is still dragging resumes the drag.
        if (_dragging || !eventData.dragging)
            return;
        OnBeginDrag(eventData);
    }

    /// <summary>
    /// Only resets _hiddenElements when the list sits at its starting border. Normal mode at the
    /// top gives 0; reverse mode at the bottom gives count − children, so 50 items and 8 children
    /// give 42. Otherwise the current offset is kept.
    /// </summary>
    public void SetNumElements(int numElements)
    {
        _numElements = numElements;
        if (isInTopBorder() && !_downOrRightToTopOrLeft)
            _hiddenElements = 0;
        else if (isInBotBorder() && _downOrRightToTopOrLeft)
            _hiddenElements = Mathf.Max(_numElements - content.childCount, 0);
    }

    /// <summary>
    /// Jumps to the first item and indexes the children 0 to childCount − 1. offset is applied only
    /// in the horizontal branch, after the normalized position is set. The bottom border counts as
    /// reached when all items fit in the pool.
    /// </summary>
    public void moveTop(Vector2 offset = default(Vector2))
    {
        if (base.vertical)
        {
            base.verticalNormalizedPosition = 1f;
            _inTopBorder = true;
            SetNumElements(_numElements);
            _hiddenElements = 0;
            _inBotBorder = _numElements <= content.childCount;
            Transform aux;
            for (int i = 0; i < content.childCount; i++)
            {
                aux = content.GetChild(i);
                if (OnNewIndexEvent != null)
                    OnNewIndexEvent.Invoke(aux.gameObject, i);
            }

            _inBotBorder = content.childCount >= _numElements;
        }
        else
        {
            base.horizontalNormalizedPosition = 0f;
            content.anchoredPosition = offset;
            _inTopBorder = true;
            _inBotBorder = _numElements <= content.childCount;
            SetNumElements(_numElements);
            _hiddenElements = 0;
            Transform aux;
            for (int i = 0; i < content.childCount; i++)
            {
                aux = content.GetChild(i);
                if (OnNewIndexEvent != null)
                    OnNewIndexEvent.Invoke(aux.gameObject, i);
            }
        }
    }

    public void moveBot()
    {
        // Reverse mode: the content origin is the bottom, so zero shows the last items. Child i
        // gets count − (childCount − i); with 50 items and 8 children, child 7 gets 49 and child 0
        // gets 42. Negative indices, which occur with fewer items than children, are skipped.
        if (_downOrRightToTopOrLeft)
        {
            content.anchoredPosition = Vector3.zero;
            _inBotBorder = true;
            _inTopBorder = _numElements <= content.childCount;
            SetNumElements(_numElements);
            Transform aux;
            int indexElement;
            for (int i = content.childCount - 1; i >= 0; i--)
            {
                aux = content.GetChild(i);
                indexElement = _numElements - (content.childCount - i);
                if (indexElement >= 0) {
                    OnNewIndexEvent.Invoke(aux.gameObject, indexElement);
                }
            }
        }
        else
        {
            content.anchoredPosition = Vector3.zero;
            if (base.vertical)
                base.verticalNormalizedPosition = 0f;
            if (base.horizontal)
                base.horizontalNormalizedPosition = 1f;
            _inBotBorder = true;
            _inTopBorder = _numElements <= content.childCount;
            SetNumElements(_numElements);
            // In normal mode the last window starts at count − children, and child i shows that
            // start plus i.
            _hiddenElements = Mathf.Max(_numElements - content.childCount, 0);
            Transform aux;
            for (int i = 0; i < content.childCount; i++)
            {
                aux = content.GetChild(i);
                OnNewIndexEvent.Invoke(aux.gameObject, _hiddenElements + i);
            }
        }
    }

    public void moveToPos(int pos, float offsetY = 0, float offsetX = 0)
    {
        if (pos == 0)
        {
            moveTop(new Vector2(offsetX, offsetY));
        }
        else if (pos >= _numElements)
        {
            moveBot();
        }
        else
        {
            // Sets the cross-axis offset first and clears both borders, since the target lies
            // strictly inside the list.
            this.content.anchoredPosition = horizontal ? Vector2.up * offsetY : Vector2.right * offsetX;
            this._inBotBorder = this._inTopBorder = false;
            int auxPos = pos;
            // A target past the start of the last window clamps the first index there and scrolls
            // the rest, using the first child's sizeDelta. Example: 50 items, 8 children, pos 45
            // gives a first index of 42 plus 3 rows of scroll.
            if (pos > (_numElements - content.childCount))
            {
                auxPos = _numElements - content.childCount;
                Vector2 size = (content.GetChild(0) as RectTransform).sizeDelta;
                content.anchoredPosition -= (pos - auxPos) * (horizontal ? Vector2.right * size.x : Vector2.down * size.y);
            }
            content.anchoredPosition += horizontal ? Vector2.right * offsetX : Vector2.up * offsetY;
            int indexElement = auxPos;
            for (int i = 0; i < content.childCount; i++)
            {
                OnNewIndexEvent.Invoke(content.GetChild(i).gameObject, indexElement++);
            }
            _hiddenElements = auxPos;
        }
    }

    /// <summary>
    /// True when either end has been reached, or both when the pool holds every item.
    /// </summary>
    public bool isInAnyBorder()
    {
        return _inBotBorder || _inTopBorder;
    }

    public bool isInTopBorder()
    {
        return _inTopBorder;
    }

    public bool isInBotBorder()
    {
        return _inBotBorder;
    }

    public int getNumElements()
    {
        return _numElements;
    }

    public bool isDragging()
    {
        return _dragging;
    }
}
