using Assets.Code.Triggers;
using Assets.Code.Utils;
using Assets.MiniScripts;
using Code.events;
using com.beltelor.CalroRa.Concurrent;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests {
  public class TriggersTests : EngineTest {
    [Fact]
    public void triggerLayerFiresOnceForTheMaskedLayerOnly() {
      var zone = body("zone", 0, 0, trigger: true, rigidbody: false);
      var c = zone.AddComponent<UnityEventOnTriggerLayer>();
      set(c, "layerMask", (LayerMask) (1 << (int) SRLayers.Body));
      set(c, "unityEvent", counting(out var fired));
      var wheel = body("wheel", (int) SRLayers.Wheel, 5);
      var car = body("car", (int) SRLayers.Body, 5);
      // A frame with the bodies apart comes first, so moving them in is a fresh entry.
      frames(1);
      wheel.transform.position = Vector3.zero;
      frames(2);
      Assert.Equal(0, fired());
      car.transform.position = Vector3.zero;
      frames(1);
      Assert.Equal(1, fired());
      // Leaving and coming back must not fire again.
      car.transform.position = new Vector3(5, 0);
      frames(1);
      car.transform.position = Vector3.zero;
      frames(1);
      Assert.Equal(1, fired());
    }

    [Fact]
    public void triggerTagFiresForTheTagAndCodeEventsGetTheObject() {
      var zone = body("zone", 0, 0, trigger: true, rigidbody: false);
      var c = zone.AddComponent<UnityEventOnTriggerTag>();
      set(c, "tag", "Player");
      set(c, "onlyOnce", false);
      var log = zone.AddComponent<Assets.MiniScripts.CodeEventsGO.LogCollidingObjectName>();
      set(c, "codeEventCollision", new CodeEventGameObject[] { log });
      var logged = new System.Collections.Generic.List<string>();
      Application.logMessageReceived += (m, _, __) => logged.Add(m);
      // An untagged body overlapping the zone at the same time must not be logged.
      var other = body("rock", 0, 0);
      var player = body("player", 0, 0);
      player.tag = "Player";
      frames(1);
      Assert.Equal(new[] { "player" }, logged);
    }

    [Fact]
    public void collisionCounterFiresOnTheCollisionThatReachesZeroAndThenStays() {
      var wall = body("wall", 0, 0, rigidbody: false);
      var c = wall.AddComponent<UnityEventOnCollisionLayerWithCounter>();
      set(c, "layerMask", (LayerMask) (1 << (int) SRLayers.Body));
      set(c, "counter", 2);
      set(c, "unityEvent", counting(out var fired));
      var car = body("car", (int) SRLayers.Body, 5);
      // With counter 2, the first hit only counts down and the second reaches zero and fires. The
      // third must not fire again.
      for (var i = 0; i < 3; i++) {
        car.transform.position = Vector3.zero; frames(1);
        car.transform.position = new Vector3(5, 0); frames(1);
        Assert.Equal(i == 0 ? 0 : 1, fired());
      }
    }

    [Fact]
    public void collisionCounterStartingAtZeroNeverFires() {
      var wall = body("wall", 0, 0, rigidbody: false);
      var c = wall.AddComponent<UnityEventOnCollisionLayerWithCounter>();
      set(c, "layerMask", (LayerMask) ~0);
      set(c, "counter", 0);
      set(c, "unityEvent", counting(out var fired));
      body("car", (int) SRLayers.Body, 0);
      frames(2);
      Assert.Equal(0, fired());
    }

    [Fact]
    public void collisionExitFiresWhenContactEnds() {
      var wall = body("wall", 0, 0, rigidbody: false);
      var c = wall.AddComponent<UnityEventOnCollisionExit>();
      set(c, "layerMask", (LayerMask) (1 << (int) SRLayers.Body));
      set(c, "unityEvent", counting(out var fired));
      var car = body("car", (int) SRLayers.Body, 0);
      frames(2);
      Assert.Equal(0, fired());
      car.transform.position = new Vector3(5, 0);
      frames(1);
      Assert.Equal(1, fired());
    }

    [Fact]
    public void whileCollidingKeepsContactForTheGraceFrames() {
      var car = body("car", (int) SRLayers.Body, 0);
      var c = add<UnityEventWhileColliding>(car,
        ("layerMask", (LayerMask) (1 << (int) SRLayers.Terrain)), ("durationInFrames", 3));
      var log = new System.Collections.Generic.List<string>();
      foreach (var name in new[] { "start", "while", "end" }) {
        var evt = new UnityEvent();
        evt.AddListener(() => log.Add(name + "@" + Time.frameCount));
        set(c, name + "CollidingUnityEvent", evt);
      }
      frames(2);
      Assert.Empty(log);
      var ground = body("ground", (int) SRLayers.Terrain, 0, rigidbody: false);
      frames(1); // frame 3: the physics step finds the contact after FixedUpdate
      frames(1); // frame 4: FixedUpdate sees it
      // The start event and the first "while" come in the same frame.
      Assert.Equal(new[] { "start@4", "while@4" }, log);
      log.Clear();
      ground.transform.position = new Vector3(10, 0);
      frames(1); // frame 5: contact lost in this step
      frames(4); // frames 6..9 not colliding: 6, 7, 8 within grace, 9 ends
      Assert.Equal(new[] { "while@5", "while@6", "while@7", "while@8", "end@9" }, log);
    }

    [Fact]
    public void repeatedlyFiresAfterEachIntervalAndLoops() {
      var go = new GameObject("timer");
      var c = add<UnityEventRepeatedly>(go, ("intervals", new[] { 1f, 2f }));
      var times = new System.Collections.Generic.List<float>();
      var evt = new UnityEvent();
      evt.AddListener(() => times.Add(Mathf.Round(Time.time * 10) / 10));
      set(c, "unityEvent", evt);
      c.start();
      Engine.Run(6.1f, 0.25f);
      // With intervals 1 and 2 looping, it fires at 1, 1 + 2 = 3, 3 + 1 = 4 and 4 + 2 = 6. Times
      // are rounded to 0.1 because steps are 0.25 s.
      Assert.Equal(new[] { 1f, 3f, 4f, 6f }, times);
    }

    [Fact]
    public void repeatedlyWithoutLoopStopsAfterTheLastInterval() {
      var go = new GameObject("timer");
      var c = add<UnityEventRepeatedly>(go, ("intervals", new[] { 1f, 2f }), ("loop", false));
      set(c, "unityEvent", counting(out var fired));
      c.start();
      Engine.Run(10, 0.1f);
      // Without looping, ten seconds still yield only the two intervals.
      Assert.Equal(2, fired());
    }

    [Fact]
    public void enterExitCountsBodyCollidersAsOne() {
      var zone = body("zone", 0, 0, trigger: true, rigidbody: false);
      var c = zone.AddComponent<UnityEventOnTriggerEnterExit>();
      set(c, "onEnterUnityEvent", counting(out var entered));
      set(c, "onExitUnityEvent", counting(out var exited));
      set(c, "onlyOnce", false);
      var a = body("a", (int) SRLayers.Body, 0);
      var b = body("b", (int) SRLayers.Body, 0);
      frames(1);
      // Two bodies entering together count as one entry.
      Assert.Equal(1, entered());
      a.transform.position = new Vector3(9, 0);
      frames(1);
      // The exit waits until the last body has left.
      Assert.Equal(0, exited());
      b.transform.position = new Vector3(9, 0);
      frames(1);
      Assert.Equal(1, exited());
    }

    [Fact]
    public void velocityOnTriggerSetsVelocityOncePerCooldownWithNoPlayScreen() {
      var pad = body("pad", 0, 0, trigger: true, rigidbody: false);
      var c = pad.AddComponent<VelocityOnTrigger>();
      var car = body("car", (int) SRLayers.Body, 0);
      frames(1);
      // With default settings, the pad sets an upward velocity of 10.
      Assert.Equal(new Vector2(0, 10), car.GetComponent<Rigidbody2D>().velocity);
      car.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
      car.transform.position = new Vector3(9, 0); frames(1);
      car.transform.position = Vector3.zero; frames(1);
      // Coming back within the cooldown leaves the velocity alone.
      Assert.Equal(Vector2.zero, car.GetComponent<Rigidbody2D>().velocity);
      Engine.Run(1.1f, 0.1f);
      car.transform.position = new Vector3(9, 0); frames(1);
      car.transform.position = Vector3.zero; frames(1);
      // After 1.1 s more, the cooldown has run out and the velocity is set again.
      Assert.Equal(new Vector2(0, 10), car.GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void velocityOnTriggerOnlyForTheCarBody() {
      var pad = body("pad", 0, 0, trigger: true, rigidbody: false);
      pad.AddComponent<VelocityOnTrigger>();
      var rock = body("rock", (int) SRLayers.Enemy, 0);
      frames(1);
      // Only the car body is pushed; a body on the Enemy layer keeps zero velocity.
      Assert.Equal(Vector2.zero, rock.GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void cooldownEventWaitsForTheCooldownFromTheStart() {
      var go = new GameObject("cd");
      var c = go.AddComponent<UnityEventWithCooldown>();
      set(c, "evt", counting(out var fired));
      set(c, "timeScale", TimeScale.Time);
      // The cooldown runs from the start, so a call at time 0 does not fire.
      c.onEvent();
      Assert.Equal(0, fired());
      Engine.Run(1.5f, 0.25f);
      c.onEvent();
      // The call straight after a firing falls inside the new cooldown.
      c.onEvent();
      Assert.Equal(1, fired());
      Engine.Run(1.5f, 0.25f);
      c.onEvent();
      Assert.Equal(2, fired());
    }
  }
}
