/*
 * Checks that the message queue's singleton component is found on a game object named after it and
 * handed out as the same instance, and that its queues return messages in the order they were
 * added. Once its object is destroyed and the loop steps once, the old reference compares equal to
 * null and a new instance is handed out.
 */
using System.Collections.Generic;
using EvtaDor.Messages;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine stand-in driven through the game's own components.
public class EngineTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so the loop is reset before every test.
    /// Parallel runs are turned off for the assembly because the tests share this static loop.
    /// </summary>
    public EngineTests() { EngineLoop.Reset(); }

    [Fact]
    public void singletonMonoFindsOrCreatesItsObjectAndAwakesIt()
    {
        MessageQueue queue = MessageQueue.Instance;
        queue.createMessageQueue("units");
        queue.enqueueMessage("units", MessageType.Msg_YouKillMe);
        queue.enqueueMessage("units", MessageType.Msg_Sleep);
        Assert.Same(queue, MessageQueue.Instance);
        Assert.Same(queue, GameObject.Find("MessageQueue").GetComponent<MessageQueue>());
        Assert.Equal(MessageType.Msg_YouKillMe, queue.dequeueMessage("units").msg);
        Assert.Equal(MessageType.Msg_Sleep, queue.dequeueMessage("units").msg);

        Object.Destroy(queue.gameObject);
        EngineLoop.Step();
        // Destroy takes effect on the next step, and Unity's overloaded == then reports the
        // destroyed component as null.
        Assert.True(queue == null);
        Assert.NotSame(queue, MessageQueue.Instance);
    }
}
