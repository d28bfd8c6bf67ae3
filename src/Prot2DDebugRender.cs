/*
 * Extends the base debug renderer so that each frame it also prints the client's average latency
 * in milliseconds, but only while the debug settings exist and enable it.
 */
using UnityEngine;
using Prot2D.Game;

public class Prot2DDebugRender : DebugRender
{

    public Prot2DDebugRender()
        : base()
    {
    }

    protected override void Update()
    {
        base.Update();
        if (SingletonMono<DebugConstants>.Instance != null && SingletonMono<DebugConstants>.Instance.showLatency)
        {
            this.renderText("lat: " + Prot2D.Game.Client.getLatencyAvg() + " ms", -1);
        }
    }
}
