/*
 * Keeps a drag icon hidden until a drag starts, then moves it to the mouse pointer every frame
 * until the drag finishes.
 */
using UnityEngine;

public class GUIBarrackAvailableUnitDrag : MonoBehaviour {


    public void Start()
    {
        gameObject.SetActive(false);
    }
    public void startDragging(Vector3 position)
    {
        transform.position = position;
        // The pointer position replaces the given position, so the icon appears under the cursor.
        transform.position = Input.mousePosition;
        gameObject.SetActive(true);

    }
    public void finishDragging()
    {
        gameObject.SetActive(false);
    }
    public void setPosition(Vector3 position)
    {
        transform.position = position;
    }
    void Update()
    {
        transform.position = Input.mousePosition;
    }

}
