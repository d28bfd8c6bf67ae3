/*
 * Lists a showdown's history entries as scrollable rows. Open activates the view and rebuilds the
 * rows; UpdateRegisters reuses existing row children by index, instantiates prefab rows for extra
 * entries and hides leftover children. Each row is given this view and its index, and a row
 * reports a click through ViewDetails(pos). ViewDetails looks up the entry at that index and hands
 * it to the parent management view. Init must run before Open, because the rows are built from the
 * stored showdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIShowdownHistoryView : MonoBehaviour
{
    public GameObject ShowdownRegisterLogRegisterViewPrefab;
    public ScrollRect ScrollRect;
    public GUIShowdownManagementView _parent;

    private RectTransform _rect;
    private Showdown _showdown;

    public void Init(GUIShowdownManagementView parent, Showdown showdown)
    {
        _rect = GetComponent<RectTransform>();
        _parent = parent;
        _showdown = showdown;
    }


    public void Close()
    {
        enabled = false;
        gameObject.SetActive(false);
    }

    public void Open()
    {
        this.gameObject.SetActive(true);
        UpdateRegisters();
    }

    private void UpdateRegisters()
    {
        RectTransform content = ScrollRect.content;
        var showdownLogArr = _showdown.History;
        int childCount = content.childCount;

        // build content
        int i;
        for (i = 0; i < showdownLogArr.Count; i++)
        {
            GUIShowdownLogRegisterView registerView = null;

            var showdownLog = showdownLogArr[i];
            if (i < childCount)
            {
                // re-utilize 1 ImageWidget
                registerView = content.GetChild(i).GetComponent<GUIShowdownLogRegisterView>();

                registerView.gameObject.SetActive(true);
            }
            else
            {
                // build 1 new ImageWidget
                GameObject instance = Instantiate(ShowdownRegisterLogRegisterViewPrefab, content);
                instance.transform.localScale = new Vector3(1f, 1f, 1f);
                registerView = instance.GetComponent<GUIShowdownLogRegisterView>();
            }
            // The row keeps its index i, which ViewDetails later uses to find the matching History
            // entry.
            registerView.Init(showdownLog, this, i);
        }
        for (; i < childCount; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// pos is the index a row received when the rows were last built. It names the same entry only
    /// while History keeps the order and length it had then.
    /// </summary>
    public void ViewDetails(int pos)
    {
        var showdownLog = _showdown.History[pos];
        _parent.ViewDetails(showdownLog);
    }
}
