/*
 * Queues positioned debug texts and redraws each one on every gizmo pass until its remaining time
 * falls below zero. Callers add entries with draw, and OnDrawGizmos hands them to TextGizmo.Draw
 * and counts their time down.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class is the one who draw the texts an only this one once per frame
/// </summary>
public class TextGizmoMo : SingletonMono<TextGizmoMo>
{
  
    public struct PosText
    {
        public Vector3 pos;
        public string text;
        public float time;
        public PosText(Vector3 pos, string text, float time)
        {
            this.pos = pos;
            this.text = text;
            this.time = time;
        }
    }

    List<PosText> posTextList = new List<PosText>(5);
    public TextGizmoMo()
    {
    }

    public void draw(Vector3 pos, string text, float time= 0)
    {
        posTextList.Add(new PosText(pos,text,time));
    }
 

    public void OnDrawGizmos()
    {
        int count = posTextList.Count;
        // The loop walks backwards so RemoveAt only shifts entries that were already visited.
        // PosText is a struct, so the reduced time has to be written back into the list. With the
        // default time of 0, an entry is drawn once and then removed, as long as deltaTime is
        // positive.
        while (count-- > 0)
        {
            PosText pst = posTextList[count];
            TextGizmo.Draw(pst.pos,pst.text);
            pst.time -= Time.deltaTime;
            posTextList[count] = pst;
            if (pst.time < 0)
                posTextList.RemoveAt(count);
        }
    }

}
