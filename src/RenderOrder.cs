/*
 * Walks a transform tree depth-first, and each object with a Renderer takes the sorting layer and
 * order of the model whose Name is the prefix, an underscore and the object's name; objects with
 * no such model keep their settings.
 */
using UnityEngine;

public static class RenderOrder
{
    public static void renderOrder(Transform root, string defaultName)
    {
        renderOrderHelper(root, defaultName);
    }
    private static void renderOrderHelper(Transform tranform, string name)
    {
        if (tranform.GetComponent<Renderer>() != null)
        {
            RenderOrderModel model = RenderOrderModel.findByProperty("Name",  name + "_" + tranform.name);
            if (model != null)
            {
                tranform.GetComponent<Renderer>().sortingLayerName = model.LayerName;
                tranform.GetComponent<Renderer>().sortingOrder = model.OrderInLayer;
            }
        }
        for (int i = 0; i < tranform.childCount; i++)
        {
            renderOrderHelper(tranform.GetChild(i), name);
        }
    }
}
