/*
 * Exercises MessageDispatcher's delayed telegrams, the seeded random behind CriticalHitHelper, and
 * SaveSys's saved keys. Each test resets EngineLoop in its constructor and moves game time only by
 * stepping frames, so telegram delays are reached by the number of frames stepped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvtaDor.Messages;
using UnityEngine;
using Xunit;

// The shared core classes that the game rests on: the telegram queue, the battles' deterministic random, the saved keys.
public class CoreTests
{
    public CoreTests() { EngineLoop.Reset(); }

    static void frames(int n) { for (int i = 0; i < n; i++) EngineLoop.Step(); }

    // An entity registered as the game registers its entities; it notes the extra info of each telegram it gets.
    class Listener : BaseGameEntity
    {
        public readonly List<object> received = new List<object>();
        public override bool handleMessage(Telegram telegram) { received.Add(telegram.extraInfo); return true; }
    }

    /// <summary>
    /// The entity takes the next id from AdminID and is registered with the EntityManager, which is
    /// where the dispatcher looks up a receiver by its id.
    /// </summary>
    static Listener listener(string name)
    {
        Listener entity = new GameObject(name).AddComponent<Listener>();
        entity.init(AdminID.getNextValidID());
        Singleton<EntityManager>.Instance.registerEntity(entity);
        return entity;
    }

    [Fact]
    public void delayedTelegramsReachTheirEntityInDispatchTimeOrder()
    {
        Listener a = listener("a"), b = listener("b");
        MessageDispatcher dispatcher = SingletonMono<MessageDispatcher>.Instance;
        frames(1);
        dispatcher.DispatchMsg(0.5, 0, a.getID(), MessageType.Msg_CallBack, "late", false);
        dispatcher.DispatchMsg(0.2, 0, a.getID(), MessageType.Msg_CallBack, "early", false);
        var cancelled = dispatcher.DispatchMsg(0.3, 0, a.getID(), MessageType.Msg_CallBack, "cancelled", false);
        dispatcher.DispatchMsg(0.35, 0, b.getID(), MessageType.Msg_CallBack, "for b", false);
        // A zero delay is handled inside DispatchMsg, before any frame, while the others wait. The
        // telegram deleted below never arrives.
        dispatcher.DispatchMsg(0, 0, a.getID(), MessageType.Msg_CallBack, "now", false);
        dispatcher.DeleteMsg(cancelled, false);
        Assert.Equal(new object[] { "now" }, a.received);

        // 15 frames cover the 0.2 s delay but not 0.35 s, so only the early telegram has come. 30
        // more frames reach both 0.35 and 0.5.
        frames(15);
        Assert.Equal(new object[] { "now", "early" }, a.received);
        Assert.Empty(b.received);
        frames(30);
        Assert.Equal(new object[] { "now", "early", "late" }, a.received);
        Assert.Equal(new object[] { "for b" }, b.received);
    }

    static List<int> criticalHitDamages()
    {
        // Reseeding with 0 at each call is what makes two calls draw the same sequence. Each of
        // the 20 hits either keeps its 100 damage or becomes 150.
        Utils.initDeterministicRandom(0);
        List<int> damages = new List<int>();
        for (int i = 0; i < 20; i++)
        {
            int damage = 100;
            CriticalHitHelper.tryCriticalHit(50, 0.5f, ref damage);
            damages.Add(damage);
        }
        return damages;
    }

    [Fact]
    public void theSameSeedDrawsTheSameCriticalHits()
    {
        List<int> first = criticalHitDamages();
        Assert.Equal(first, criticalHitDamages());
        Assert.Contains(100, first);
        Assert.Contains(150, first);
    }

    [Fact]
    public void savedKeysAreReadBackAfterARestart()
    {
        const string KEY = "TIMES_FREE_FINISH_NOW_IN_BARRACK";
        string kept = Application.persistentDataPath;
        string dir = Path.Combine(Path.GetTempPath(), "savesys-" + Guid.NewGuid().ToString("N"));
        string elsewhere = dir + "-elsewhere";
        // a restart: the prefs are read again from the data folder
        Action restart = () => {
            Application.persistentDataPath = elsewhere;
            Assert.Equal("0", new SaveSys().getString(KEY, "0"));
            Application.persistentDataPath = dir;
        };
        try
        {
            Application.persistentDataPath = dir;
            new SaveSys().setString(KEY, "2", SaveSys.Mode.Local);
            restart();
            SaveSys save = new SaveSys();
            Assert.Equal("2", save.getString(KEY, "0", SaveSys.Mode.Local));
            Assert.True(save.existKey(KEY, string.Empty));

            // After deleteAll the key is gone even for a SaveSys made after the restart, which
            // falls back to the default.
            save.deleteAll();
            restart();
            Assert.Equal("0", new SaveSys().getString(KEY, "0"));
        }
        finally
        {
            // The shared data path is put back before both temporary folders are removed.
            Application.persistentDataPath = kept;
            Directory.Delete(dir, true);
            Directory.Delete(elsewhere, true);
        }
    }
}
