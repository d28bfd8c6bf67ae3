/*
 * Page shown for a tab. Active and Inactive toggle its GameObject, and subclasses extend both.
 */
using UnityEngine;

public class GUITabContent : MonoBehaviour
{
    public virtual void Active()
    {
        gameObject.SetActive(true);
    }

    public virtual void Inactive()
    {
        gameObject.SetActive(false);
    }
}
