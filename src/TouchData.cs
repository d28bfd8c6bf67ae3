/*
 * Platform-neutral record of one touch or mouse press with its own three-phase model, filled by
 * the touch controller and passed to handlers.
 */
using UnityEngine;

public class TouchData
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Release = 2,
        /// <summary>
        /// Returned for Unity phases that have no mapping.
        /// </summary>
        Size = 3
    }

    public int buttonId;
    public Vector2 position;
    public TouchPhase phase;

    public TouchData(int newButtonId, Vector2 newPosition, TouchPhase newPhase)
    {
        this.buttonId = newButtonId;
        this.position = newPosition;
        this.phase = newPhase;
    }

    public TouchData(Touch touch)
    {
        this.buttonId = touch.fingerId;
        this.position = touch.position;
        this.phase = fromPhaseUnityToPhase(touch.phase);
    }

    /// <summary>
    /// Empty instance for the controller's reusable buffer, filled field by field.
    /// </summary>
    public TouchData()
    {
    }

    /// <summary>
    /// Stationary counts as Moved so a held finger keeps producing move events; Ended and Canceled
    /// both count as Release.
    /// </summary>
    public static TouchPhase fromPhaseUnityToPhase(UnityEngine.TouchPhase phase)
    {
        switch (phase)
        {
            case UnityEngine.TouchPhase.Began:
                return TouchPhase.Began;
            case UnityEngine.TouchPhase.Moved:
            case UnityEngine.TouchPhase.Stationary:
                return TouchPhase.Moved;
            case UnityEngine.TouchPhase.Ended:
            case UnityEngine.TouchPhase.Canceled:
                return TouchPhase.Release;
            default:
                return TouchPhase.Size;
        }
    }

    public override string ToString()
    {
        return "Touch: id " + buttonId + " Pos: " + position + " Phase " + phase;
    }
}
