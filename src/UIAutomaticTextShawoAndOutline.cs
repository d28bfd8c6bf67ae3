/*
 * A Text that, on play start, localizes itself from autoText and then makes a black Outline and a
 * black drop Shadow exist or not according to its flags, reusing components already on it or its
 * children.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class UIAutomaticTextShawoAndOutline : Text
{
    public TID autoText;
    public bool shadow;
    public bool outline;
    public float outlineFactor=2f;

    void Start()
    {
        if (!Application.isPlaying)
            return;
        if (autoText != TID.NONE)
        {
            text = TextModel.findByNameAndReplaceLbs(autoText, new KeyValuePair<string, string>[] { });
        }

        // The search includes children, so an Outline on a child can be the one styled or removed.
        Outline outlineComp = gameObject.GetComponentInChildren<Outline>();

        if (outline)
        {
            if (outlineComp == null)
            {
                outlineComp = gameObject.AddComponent<Outline>();
            }
            outlineComp.effectColor = Color.black;
            // Example: outlineFactor 2 gives an offset of (2, 2).
            outlineComp.effectDistance = Vector2.one * outlineFactor;
        }
        else
        {
            if (outlineComp != null)
            {
                //Gambiarra para debug
                Transform aux = transform;
                string path = string.Empty;
                while (aux != null)
                {
                    path = aux.name + " / " + path;
                    aux = aux.parent;
                }
                Destroy(outlineComp);
            }
        }


        Shadow shadowComp = null;

        // Outline derives from Shadow, so this list also holds outlines, including one destroyed
        // above, since Destroy takes effect only at the end of the frame; the checks below pick
        // the entry that is not an Outline.
        Shadow[] shadows = gameObject.GetComponentsInChildren<Shadow>();
        if (shadows.Length == 1 && !(shadows[0] is Outline))
        {
            shadowComp = shadows[0];
        }
        if (shadows.Length > 1)
        {
            if (shadows[0] is Outline)
            {
                shadowComp = shadows[1];
            }
            if (shadows[1] is Outline)
            {
                shadowComp = shadows[0];
            }
        }
        if (shadow)
        {
            if (shadowComp == null)
            {
                shadowComp = gameObject.AddComponent<Shadow>();
            }
            shadowComp.effectColor = Color.black;
            // Offset (0, -4): the shadow sits 4 units below the text.
            shadowComp.effectDistance = Vector2.up * -4;
        }
        else
        {
            if (shadowComp != null && !(shadowComp is Outline))
            {
                //Gambiarra para debug
                Transform aux = transform;
                string path = string.Empty;
                while (aux != null)
                {
                    path = aux.name + " / " + path;
                    aux = aux.parent;
                }
                Destroy(shadowComp);
            }
        }
    }
}
