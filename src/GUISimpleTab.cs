/*
 * Tab button in a GUITabMenu. Init stores the menu and its index, finds its own image and the text
 * on its first child, greys itself, and wires its button so a click asks the menu to select this
 * index. Select and Unselect switch both colours between white and grey.
 */
using UnityEngine;

public class GUISimpleTab : MonoBehaviour
{
    public int Index;

    GUITabMenu parent;

    protected UnityEngine.UI.Image image;
    protected TMPro.TextMeshProUGUI text;



    public void Init(GUITabMenu parent, int index)
    {
        this.parent = parent;
        Index = index;

        image = GetComponent<UnityEngine.UI.Image>();
        // The first child must carry the TextMeshProUGUI label.
        text = transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>();

        Unselect();

        var button = GetComponent<UnityEngine.UI.Button>();
        // Clearing first keeps a repeated Init from stacking several Select calls on one click.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => { parent.Select(Index); });
    }

    public virtual void Unselect()
    {
        // image is set only by Init, so before Init this does nothing.
        if (image != null)
        {
            image.color = Color.gray;
            this.text.color = Color.gray;
        }
    }

    public virtual void Select()
    {
        if (image != null)
        {
            image.color = Color.white;
            this.text.color = Color.white;
        }
    }

    protected virtual void OnDestroy()
    {
        UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button>();
        button.onClick.RemoveAllListeners();
    }
}
