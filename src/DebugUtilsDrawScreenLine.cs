/*
 * Queues world-space lines as screen-space DebugLine entries in a shared static list. During
 * Awake, a scene object named DebugUtilsDrawScreenLine copies its inspector drawOnScreen value
 * into the static drawOnScreenStatic flag. Until then, or while that flag is false,
 * drawLineOnScreen adds nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugUtilsDrawScreenLine : MonoBehaviour
{

    public static IList<DebugLine> screenDebugLines = new List<DebugLine>();
    public bool drawOnScreen;
    public struct DebugLine
    {
        public Vector2 screenStartPos;
        public Vector2 screenEndPos;
        public Color color;
        public float duration;
    }

    public static bool drawOnScreenStatic = false;

    void Awake()
    {
        // Reads the flag from whichever object carries that exact name, not necessarily this
        // instance.
        if(GameObject.Find( "DebugUtilsDrawScreenLine" ) != null)
            drawOnScreenStatic = GameObject.Find( "DebugUtilsDrawScreenLine" ).GetComponent<DebugUtilsDrawScreenLine>().drawOnScreen;
    }

    public static void drawLineOnScreen( Vector3 startWorldPos, Vector3 endWorldPos, Color color, float duration = 0 )
    {
        if(drawOnScreenStatic) {

            if(startWorldPos == endWorldPos)
                return;

            Debug.LogError( "adding a line with !DEBUG_ON" );
            //Debug info
            Vector3 screenStartPos = Camera.main.WorldToScreenPoint( startWorldPos );
            Vector3 screenEndPos = Camera.main.WorldToScreenPoint( endWorldPos );

            // WorldToScreenPoint puts the origin at the bottom left, so y is flipped for top-left
            // GUI coordinates.
            screenStartPos.y = Screen.height - screenStartPos.y;
            screenEndPos.y = Screen.height - screenEndPos.y;

            DebugLine dline = new DebugLine();
            dline.screenStartPos = screenStartPos;
            dline.screenEndPos = screenEndPos;
            dline.color = color;
            dline.duration = duration;
            screenDebugLines.Add( dline );
        }
    }
}
