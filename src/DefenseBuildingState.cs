/*
 * Base for DefenseBuilding states: subclasses implement the four lifecycle hooks, and renderAtPos
 * gives a default debug label that names the concrete state type.
 */
using UnityEngine;

public abstract class DefenseBuildingState
{
    public abstract void enter(DefenseBuilding entity);

    //this method call will be used to update the agent's logic;
    public abstract void execute(DefenseBuilding entity, float dt);

    public abstract void exit(DefenseBuilding entity);

    //when the agent receives a telegram, the FSM will call this method;
    public abstract bool onMessage(DefenseBuilding entity, Telegram msg);

    /// <summary>
    /// Moves pos 10 down through the ref, then flips y because GUI rects count from the top. For
    /// example, pos.y 200 on a 600-high screen draws at y 410.
    /// </summary>
    public virtual void renderAtPos(ref Vector2 pos)
    {
        pos.y -= 10;
        GUIStyle style = new GUIStyle(GUI.skin.label);
        style.fontSize = 17;
        style.fontStyle = FontStyle.Bold;
        GUI.Label(new Rect(pos.x, Screen.height - pos.y, 100 + pos.x, 22), GetType().ToString(), style);
    }
}
