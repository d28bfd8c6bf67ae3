/*
 * Tests, over stepped frames, that a fade, move and callback sequence runs in order and then ends,
 * and that a forever-repeating scale runs until it is removed by its tag.
 */
using Cocos2D;
using UnityEngine;
using Xunit;

// The action library over frame time, through the project's own fade and ease actions.
public class ActionTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a reset loop with the
    /// shared action manager scheduled.
    /// </summary>
    public ActionTests() { EngineLoop.Reset(); CCActionManager.Instance.scheduleUpdate(); }

    static void frames(int n) { for (int i = 0; i < n; i++) EngineLoop.Step(); }

    [Fact]
    public void aSequenceMovesFadesAndCallsBackOverFrames()
    {
        GameObject popup = new GameObject("popup");
        CanvasGroup group = popup.AddComponent<CanvasGroup>();
        group.alpha = 0f;
        bool called = false;
        CCActionManager.Instance.AddAction(new CCSequence(
            new CCActionFadeInCanvasGroup(0.25f),
            new CCMoveTo(0.5f, new Vector2(3f, 2f)),
            new CCCallFunc(() => called = true)), group);

        // The numbers assume about 1/60 s per step: 15 steps end the 0.25 s fade before the move
        // has changed x.
        frames(15);
        Assert.Equal(1f, group.alpha, 3);
        Assert.Equal(0f, popup.transform.position.x, 3);
        // 15 more steps are halfway through the 0.5 s move, so x is near 1.5 of 3.
        frames(15);
        Assert.InRange(popup.transform.position.x, 1.4f, 1.6f);
        Assert.False(called);
        // 16 more steps pass the move's end, so the callback has run and the finished sequence no
        // longer counts as running.
        frames(16);
        Assert.Equal(new Vector3(3f, 2f, 0f), popup.transform.position);
        Assert.True(called);
        Assert.Equal(0, CCActionManager.Instance.NumberOfRunningActionsInTarget(group));
    }

    [Fact]
    public void aRepeatedScaleRunsUntilItsTagIsRemoved()
    {
        GameObject button = new GameObject("button");
        CCAction pulse = new CCRepeatForever(new CCSequence(new CCScaleTo(0.1f, 1.2f), new CCScaleTo(0.1f, 1f)));
        pulse.Tag = 7;
        CCActionManager.Instance.AddAction(pulse, button.transform);
        // 6 steps are about 0.1 s, the length of the first scale.
        frames(6);
        Assert.Equal(1.2f, button.transform.localScale.x, 3);
        frames(60);
        Assert.Equal(1, CCActionManager.Instance.NumberOfRunningActionsInTarget(button.transform));
        CCActionManager.Instance.RemoveActionByTag(7, button.transform);
        frames(3);
        Assert.Equal(0, CCActionManager.Instance.NumberOfRunningActionsInTarget(button.transform));
    }
}
