using UnityEngine;

/*
 * Generated code don't edit
 */

[System.Serializable]
public class RenderOrdeModel : BaseModel<RenderOrdeModel>
{
}
