/*
 * Tests EventManager alone, without booting the game: each test resets the engine and builds a
 * fresh manager plus two listener objects whose handlers record each delivery as "type:param", so
 * assertions compare exact delivery lists. The cases are delivery by type, removal,
 * RemoveAllExceptEvent, a handler that clears listeners mid-post, and a listener whose object was
 * destroyed. The assembly attribute turns off xUnit's parallel runs for every test class here,
 * since Engine and Console.Out are shared by all of them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZennoVia;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EventManagerTests {
    class Listener : MonoBehaviour {
        public List<string> heard = new List<string>();
        public EventManager manager;
        public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
            // A null param adds nothing after the colon, giving "PAUSE:"; a bool prints as True.
            heard.Add(eventType + ":" + param);
        }
        /// <summary>
        /// Removes itself, then every listener except the INIT event's, while the post is still
        /// being delivered.
        /// </summary>
        public void ClearAll(EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
            manager.RemoveListener(eventType, ClearAll);
            manager.RemoveAllExceptEvent(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER);
            heard.Add("cleared");
        }
    }

    EventManager manager;
    Listener a, b;

    public EventManagerTests() {
        // Clears objects left by earlier tests, so no listener carries over.
        Engine.Reset();
        manager = new GameObject("events").AddComponent<EventManager>();
        a = new GameObject("a").AddComponent<Listener>();
        b = new GameObject("b").AddComponent<Listener>();
        // Only a needs the manager, for ClearAll.
        a.manager = manager;
    }

    [Fact]
    public void PostReachesEveryListenerOfThatTypeOnly() {
        manager.AddListener(EnumList.EVENT_TYPE.PAUSE, a.OnEvent);
        manager.AddListener(EnumList.EVENT_TYPE.PAUSE, b.OnEvent);
        // b's INIT_GAME registration must stay silent when PAUSE is posted.
        manager.AddListener(EnumList.EVENT_TYPE.INIT_GAME, b.OnEvent);
        manager.PostNotification(EnumList.EVENT_TYPE.PAUSE, null, true);
        Assert.Equal(new[] { "PAUSE:True" }, a.heard);
        Assert.Equal(new[] { "PAUSE:True" }, b.heard);
    }

    [Fact]
    public void RemovedListenerHearsNothing() {
        manager.AddListener(EnumList.EVENT_TYPE.PAUSE, a.OnEvent);
        manager.AddListener(EnumList.EVENT_TYPE.PAUSE, b.OnEvent);
        manager.RemoveListener(EnumList.EVENT_TYPE.PAUSE, a.OnEvent);
        manager.PostNotification(EnumList.EVENT_TYPE.PAUSE, null, 1);
        Assert.Empty(a.heard);
        Assert.Single(b.heard);
    }

    [Fact]
    public void RemoveAllExceptEventKeepsOnlyThatEvent() {
        manager.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, a.OnEvent);
        manager.AddListener(EnumList.EVENT_TYPE.PAUSE, a.OnEvent);
        manager.RemoveAllExceptEvent(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER);
        manager.PostNotification(EnumList.EVENT_TYPE.PAUSE, null);
        manager.PostNotification(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, null);
        Assert.Equal(new[] { "INIT_EVENT_LISTENER_IN_MANAGER:" }, a.heard);
    }

    [Fact]
    public void ListenerMayClearListenersWhileAPostIsDelivered() {
        manager.AddListener(EnumList.EVENT_TYPE.CHANGE_SCENE, a.ClearAll);
        manager.AddListener(EnumList.EVENT_TYPE.CHANGE_SCENE, b.OnEvent);
        // b still hears the first post although a cleared the listeners mid-delivery; the second
        // post finds no CHANGE_SCENE listener left, so neither listener hears it.
        manager.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, null, 0);
        manager.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, null, 0);
        Assert.Equal(new[] { "cleared" }, a.heard);
        Assert.Equal(new[] { "CHANGE_SCENE:0" }, b.heard);
    }

    [Fact]
    public void ListenerOfADestroyedObjectIsSkipped() {
        manager.AddListener(EnumList.EVENT_TYPE.PAUSE, a.OnEvent);
        manager.AddListener(EnumList.EVENT_TYPE.PAUSE, b.OnEvent);
        // a's handler stays registered; the post has to skip it because its object is gone.
        Object.DestroyImmediate(a.gameObject);
        manager.PostNotification(EnumList.EVENT_TYPE.PAUSE, null, 2);
        Assert.Empty(a.heard);
        Assert.Single(b.heard);
    }
}
