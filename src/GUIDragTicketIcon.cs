/*
 * Shows a floating icon that follows the pointer while an equip choice is dragged. GetInstance
 * loads the prefab from Resources and calls Init, which reparents the icon and copies the source
 * element's model, building id and parent into the base element. OnDrag moves it to the pointer
 * and OnEndDrag removes it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GUIDragTicketIcon : AttackInfoElement
{
    [HideInInspector]
    public Transform Transform;


    AttackInfoElement myInfo;
    DragOutAttackInfoElment dragOutElem;
    DragInAttackInfoElment dragInElem;

    private void Awake()
    {
        Transform = transform;
    }

    public void Init(DragOutAttackInfoElment dragOutElem)
    {
        // The icon goes two levels above the dragged choice, outside the row that holds that
        // choice.
        transform.SetParent(dragOutElem.transform.parent.parent);
        this.dragOutElem = dragOutElem;
        base.Init(dragOutElem.AttackInfo.Model, dragOutElem.AttackInfo.BuildingID, dragOutElem.AttackInfo.Parent);
    }

    public void OnBeginDrag(PointerEventData data)
    {
    }

    public void OnDrag(PointerEventData data)
    {
        Transform.position = data.position;
    }

    public void OnEndDrag(PointerEventData data)
    {
        Destroy();
    }

    public void Destroy()
    {
        // DestroyImmediate removes the object within this call rather than at the end of the
        // frame.
        DestroyImmediate(gameObject);        
    }

    public static GUIDragTicketIcon GetInstance(DragOutAttackInfoElment dragOut)
    {
        GameObject prefab = Resources.Load<GameObject>("gui/SummaryDialog/AttackInfoDragElement");
        GameObject newObject = Instantiate(prefab);
        GUIDragTicketIcon newElement = newObject.GetComponent<GUIDragTicketIcon>();
        newObject.transform.localScale = new Vector3(1f, 1f, 1f);
        newElement.Init(dragOut);
        return newElement;
    }
}
