/*
 * Collects the GUISimpleTab children in Awake, numbers them in hierarchy order and selects tab 0.
 * Select greys every tab, highlights the chosen one, raises OnSelectedChanged with the index and
 * records it. Selecting the tab that is already current does nothing.
 */
using UnityEngine;

public class GUITabMenu : MonoBehaviour
{
    public GUISimpleTab[] Tabs;

    public delegate void SelectedChanged(int index);
    public event SelectedChanged OnSelectedChanged;

    int selected;

    private void Awake()
    {
        Tabs = GetComponentsInChildren<GUISimpleTab>();
        for (int i = 0; i < Tabs.Length; i++)
        {
            Tabs[i].Init(this, i);
        }

        // -1 means nothing is selected yet, so Select(0) is not dropped as a repeat.
        selected = -1;

        Select(0);
    }

    public void Select(int index)
    {

        if (selected == index)
        {
            return;
        }

        if (selected == -1)
        {
            selected = index;
        }

        for (int i = 0; i < Tabs.Length; i++)
        {
            Tabs[i].Unselect();
        }

        Tabs[index].Select();

        if (OnSelectedChanged != null)
        {
            OnSelectedChanged(index);
        }

        selected = index;
    }

    public void ActivateTab(int index, bool active)
    {
        // Only shows or hides the tab button. The current selection is unchanged.
        Tabs[index].gameObject.SetActive(active);
    }

    public int Selected
    {
        get
        {
            return selected;
        }
    }

    private void OnDestroy()
    {
        OnSelectedChanged = null;
    }
}
