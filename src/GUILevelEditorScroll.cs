/*
 * Maintains the level editor's horizontal strip of buildings, with one element per distinct TID
 * and level pair plus a count. startEdit finds the ScrollRect, resets the lists and records the
 * existing background slot children as a minimum slot count. addBuilding and removeBuilding adjust
 * the elements, then call checkElements. That step sorts them, re-evaluates horizontal scrolling
 * one frame later, and grows or shrinks the background slots to match. finishEdit destroys every
 * element and the slots added beyond the minimum, then nulls both lists, so startEdit has to run
 * before any add or remove.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using UnityEngine.SocialPlatforms;


public class GUILevelEditorScroll : MonoBehaviour
{
    public GUILevelEditorScrollElement _prefab;
    public Transform _prefabBG;
    public RectTransform _contentScroll;
    public Image _imageBackground;
    public GameObject _imageSlotsBackground;
    public GameObject _disableScrollArea;

    private ScrollRect _scroll;
    private List<GUILevelEditorScrollElement> _scrollElements;
    private List<Transform> _bgElements;

    /// <summary>
    /// Number of background slots present in the hierarchy at startEdit; checkBgElements and
    /// finishEdit never remove these.
    /// </summary>
    private int _minElements;
    private bool _canSpawn;


    public void startEdit()
    {
        if (_scroll == null)
        {
            _scroll = GetComponentInChildren<ScrollRect>();
        }
        canSpawn(true);
        _scrollElements = new List<GUILevelEditorScrollElement>();
        checkIfDisableScroll();
        // Starts the strip scrolled fully to the left.
        _scroll.horizontalNormalizedPosition = 0;

        _bgElements = new List<Transform>();
        _minElements = 0;
        foreach (Transform childBG2 in _imageSlotsBackground.transform)
        {
            // The child named "BG" is not a slot and is neither counted nor ever destroyed here.
            if (childBG2.name == "BG") continue;
            _bgElements.Add(childBG2);
            _minElements++;
        }
    }

    public void finishEdit()
    {
        for(int i = _scrollElements.Count-1; i>=0; i--)
        {
            Destroy(_scrollElements[i].gameObject);
        }
        _scrollElements.Clear();
        _scrollElements = null;
        // Walks down only to _minElements, so the slots that existed before editing survive while
        // generated ones are destroyed.
        for (int i = _bgElements.Count-1; i >= _minElements && i>=0; i--)
        {
            Destroy(_bgElements[i].gameObject);
        }
        _bgElements.Clear();
        _bgElements = null;
    }

    public void addBuilding(BattleMapGameEntity entity)
    {
        // Grouping is by matching TID and level, not by entity identity, so two different entities
        // of the same type and level share one element.
        GUILevelEditorScrollElement element = getGUILevelEditorScrollElement(entity);
        if (element != null)
        {
            element.increaseAmount();
            element.addEntities(entity);
        }
        else
        {
            generateScrollElement(entity);
        }
        checkElements();
    }

    private void generateScrollElement(params BattleMapGameEntity[] entities)
    {
        GUILevelEditorScrollElement element = Instantiate(_prefab);
        element.transform.SetParent(_contentScroll);
        element.transform.localScale = Vector3.one;

        element.init(_scroll);
        element.addEntities(entities);
        element.updateData();
        _scrollElements.Add(element);
    }

    public void removeBuilding(BattleMapGameEntity entity)
    {
        GUILevelEditorScrollElement element = getGUILevelEditorScrollElement(entity);
        if (element != null)
        {
            // An element whose count is 1 is destroyed outright, so counts never reach zero and
            // every remaining element keeps at least one entity.
            if (element.getAmount() <= 1)
            {
                Destroy(element.gameObject);
                _scrollElements.Remove(element);
            }
            else
            {
                element.decreaseAmount();
                element.removeEntity(entity);
            }
        }
        checkElements();
    }

    /// <summary>
    /// Scans every element's entity list and returns the first element holding an entity with the
    /// same TID and level, or null when none matches.
    /// </summary>
    public GUILevelEditorScrollElement getGUILevelEditorScrollElement(BattleMapGameEntity entity)
    {
        for (int i = _scrollElements.Count-1; i>=0; i--)
        {
            List<BattleMapGameEntity> entities = _scrollElements[i].getEnitites();
            for (int j = entities.Count-1; j>=0;j--)
            {
                if (entities[j].getCommonModel().getTID() == entity.getCommonModel().getTID() &&
                    entities[j].getCommonModel().getLevel() == entity.getCommonModel().getLevel())
                {
                    return _scrollElements[i];
                }
            }
        }
        return null;
    }

    private void checkElements()
    {
        sortElements();
        checkIfDisableScroll();
        checkBgElements();
    }

    private void sortElements()
    {
        _scrollElements.Sort(sortElementsList);
        // After sorting, each element's sibling index is set to its list index. Moving the slot
        // background to first sibling afterwards shifts them all by one but keeps their order.
        for (int i = _scrollElements.Count-1; i > -1; --i)
        {
            _scrollElements[i].transform.SetSiblingIndex(i);
        }

    _imageSlotsBackground.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Orders by ascending TID, then descending level, using each element's first entity; for
    /// example TID 2 level 1 precedes TID 3 level 5, which precedes TID 3 level 2.
    /// </summary>
    private int sortElementsList(GUILevelEditorScrollElement x, GUILevelEditorScrollElement y)
    {
        if (x.getEnitites()[0].getCommonModel().getTID() < y.getEnitites()[0].getCommonModel().getTID())
        {
            return -1;
        }
        if (x.getEnitites()[0].getCommonModel().getTID() > y.getEnitites()[0].getCommonModel().getTID())
        {
            return 1;
        }
        if (x.getEnitites()[0].getCommonModel().getLevel() > y.getEnitites()[0].getCommonModel().getLevel())
        {
            return -1;
        }
        if (x.getEnitites()[0].getCommonModel().getLevel() == y.getEnitites()[0].getCommonModel().getLevel())
        {
            return 0;
        }
        return 1;
    }

    private void checkIfDisableScroll()
    {
        // The coroutine is hosted by the level editor manager singleton, not by this component.
        SingletonMono<LevelEditorManager>.Instance.StartCoroutine(checkIfDisableScrollCo());
    }

    private IEnumerator checkIfDisableScrollCo()
    {
        // Waits one frame so the layout can update the content size after elements were added,
        // removed or reordered.
        yield return 0;
        RectTransform rectTransformScroll = _scroll.GetComponent<RectTransform>();
        // If the viewport is at least as wide as the content, everything fits, so scrolling is
        // reset and disabled; for example a viewport of 800 and content of 600 disables it.
        if (rectTransformScroll.rect.size.x >= _contentScroll.sizeDelta.x)
        {
            _scroll.horizontalNormalizedPosition = 0;
            _scroll.horizontal = false;
        }
        else
        {
            _scroll.horizontal = true;
        }

    }

    private void checkBgElements()
    {
        if (_scrollElements.Count > _bgElements.Count)
        {
            // Adds one slot per element beyond the current slot count; for example 7 elements and
            // 5 slots generate 2.
            for (int i = _scrollElements.Count-_bgElements.Count, j = 0; j < i; j ++)
            {
                generateBg();
            }
        }
        else
        {
            // Slots beyond the larger of the minimum and the element count are surplus, but only
            // the last one is removed per call; for example 5 slots, minimum 4 and 3 elements
            // gives a difference of 1.
            int difference = _bgElements.Count - Mathf.Max(_minElements, _scrollElements.Count);
            if (difference > 0)
            {
                int index = _bgElements.Count - 1;
                Destroy(_bgElements[index].gameObject);
                _bgElements.RemoveAt(index);
            }
        }
    }

    private void generateBg()
    {
        Transform tf = Instantiate(_prefabBG);
        tf.SetParent(_imageSlotsBackground.transform);
        tf.localScale = Vector3.one;
        _bgElements.Add(tf);
    }

    public bool haveScrollElements()
    {
        return _scrollElements.Count > 0;
    }

    public void canSpawn(bool canSpawn)
    {
        // The overlay is shown when spawning is not allowed and hidden when it is.
        _disableScrollArea.SetActive(!canSpawn);
    }
}
