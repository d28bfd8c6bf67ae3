/*
 * Represents a draggable card in the editor strip for a group of entities sharing a TID and level.
 * Drags are forwarded to the parent ScrollRect until the touch rises by _minPositionYOffset. From
 * then on, the card follows the touch upward. Once the card passes the top of the scroll content,
 * it asks the level editor manager to spawn its first entity, then ends the drag, snapping back to
 * its start position relative to the content. init has to run first, since it creates the entity
 * list.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUILevelEditorScrollElement : MonoBehaviour , IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Upward touch movement required before the card leaves the scroll and starts following the
    /// touch.
    /// </summary>
    public float _minPositionYOffset;
    
    public Image _image;
    public TextMeshProUGUI _level;
    public TextMeshProUGUI _amount;

    private List<BattleMapGameEntity> _entities;
    private int _currentAmount;

    private ScrollRect _scroll;
    
    private Vector3 _startPositionRelativeToScroll;
    private float _movedY;
    private float _mouseYReference;
    
    private bool _dragging;
    private bool _draggingElement;

    public void init(ScrollRect scroll)
    {
        _scroll = scroll;
        _entities = new List<BattleMapGameEntity>();
        
        // Scales the threshold by the card's world Y scale; each further call to init multiplies
        // it again.
        _minPositionYOffset *= transform.lossyScale.y;
    }

    public void addEntities(params BattleMapGameEntity[] entities)
    {
        _entities.AddRange(entities);
    }

    public void removeEntity(BattleMapGameEntity entity)
    {
        _entities.Remove(entity);
    }

    public BattleMapGameEntity getEntity()
    {
        // Throws on an empty list; callers rely on every live element holding at least one entity.
        return _entities[0];
    }

    public void updateData()
    {
        _image.sprite = _entities[0].getCommonModel().getUISprite();
        KeyValuePair<string, string> levelPair = new KeyValuePair<string, string>("<level>", _entities[0].getCommonModel().getLevel().ToString());
        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, levelPair);
        setAmount(1);
    }

    public void increaseAmount()
    {
        setAmount(_currentAmount + 1);
    }

    public void decreaseAmount()
    {
        setAmount(_currentAmount - 1);
    }

    private void setAmount(int value)
    {
        _currentAmount = value;
        _amount.text = "x" + value;
    }

    public int getAmount()
    {
        return _currentAmount;
    }

    private bool isOutside()
    {
        // Content position plus half its scaled height, which is the top edge when the content
        // pivot is centered; for example y 100, height 200 and scale 0.5 give 150.
        float heightLimit = _scroll.content.transform.position.y + _scroll.content.rect.size.y * _scroll.content.transform.lossyScale.y * 0.5f;
        return transform.position.y > heightLimit;
    }

    public void setDragging(bool dragging)
    {
        _dragging = dragging;
    }

    #region Dragging
    public void OnBeginDrag(PointerEventData eventData)
    {
        _scroll.OnBeginDrag(eventData);
        // Stored relative to the content so finishDrag restores the card correctly even if the
        // strip scrolled during the drag.
        _startPositionRelativeToScroll = transform.position - _scroll.content.transform.position;
        _mouseYReference = SingletonMono<TouchController>.Instance.getTouches()[0].position.y;
        _dragging = true;
        _draggingElement = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_dragging)
        {
            TouchData[] touches = SingletonMono<TouchController>.Instance.getTouches();
            // Once element dragging starts, it stays on until the drag ends; before that, a touch
            // that has not risen by the threshold scrolls the strip instead.
            if (_draggingElement || touches[0].position.y - _mouseYReference >= _minPositionYOffset)
            {
                if (!_draggingElement)
                {
                    _draggingElement = true;
                    // The reference is reset at the switch point so the card starts from zero
                    // offset instead of jumping by the threshold.
                    _mouseYReference = touches[0].position.y;
                    _movedY = 0;
                }
                // Removes the previous offset and applies the new one, clamped at zero so the card
                // never sinks below its start; touch 30 above the reference gives 30, later 10
                // above gives 10.
                transform.position -= Vector3.up * _movedY;
                _movedY = Mathf.Max(0, touches[0].position.y - _mouseYReference);
                transform.position += Vector3.up * _movedY;
            }
            else
            {
                _scroll.OnDrag(eventData);
            }
            
            if(isOutside())
            {
                SingletonMono<LevelEditorManager>.Instance.spawnBuilding(getEntity());
                // Ending the drag right away clears _dragging, so later OnDrag calls do nothing
                // and spawnBuilding fires once per drag.
                OnEndDrag(eventData);
            }
            
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_dragging)
        {
            _scroll.OnEndDrag(eventData);
            finishDrag();
        }
        _dragging = false;
    }

    public void finishDrag()
    {
        transform.position = _scroll.content.transform.position + _startPositionRelativeToScroll;
        _dragging = false;
    }

    #endregion

    public List<BattleMapGameEntity> getEnitites()
    {
        return _entities;
    }
}
