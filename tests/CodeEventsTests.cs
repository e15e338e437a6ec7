using System.Linq;
using Assets.Code.Utils;
using Assets.MiniScripts.CodeEvents;
using Assets.MiniScripts.CodeEventsGO;
using Assets.MiniScripts.Util;
using Code.events;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.LORVARELGame.unity_serialization;
using com.beltelor.CalroRa.Functional;
using UnityEngine;
using Xunit;
using SpawnEvent = Assets.MiniScripts.CodeEvents.Spawn;
using SpawnOnObject = Assets.MiniScripts.CodeEventsGO.Spawn;

namespace Game.Tests {
  /// <summary>
  /// Each test builds its components through add and drives time with Engine.Run or frames, so
  /// every count below is tied to the simulated clock and not to wall time.
  /// </summary>
  public class CodeEventsTests : EngineTest {
    /// <summary>
    /// The returned func reads how many times the added CodeEventToUnityEvent has fired, so a test
    /// can assert on it after driving the engine.
    /// </summary>
    static CodeEventToUnityEvent counter(GameObject go, out System.Func<int> count) =>
      add<CodeEventToUnityEvent>(go, ("unityEvent", counting(out count)));

    [Fact]
    public void delayedEventRunsAfterItsDelayAndDiesWithItsObject() {
      var go = new GameObject("delayed");
      var delayed = add<CodeEventDelayed>(go, ("delaySeconds", 1f),
        ("codeEvents", new CodeEvent[] { counter(new GameObject("target"), out var fired) }));
      delayed.onEvent();
      // 0.9 s in 0.1 s steps stays clear of the 1 s delay, so nothing may have fired yet.
      Engine.Run(0.9f, 0.1f);
      Assert.Equal(0, fired());
      // Another 0.2 s brings the total to 1.1 s, past the delay, so the event fires exactly once.
      Engine.Run(0.2f, 0.1f);
      Assert.Equal(1, fired());

      // The second wait is started and its object destroyed at once. The pending delay dies with
      // it, so even 2 s later the count stays at 1.
      delayed.onEvent();
      Object.Destroy(go);
      Engine.Run(2, 0.1f);
      Assert.Equal(1, fired());
    }

    [Fact]
    public void delayedEventNotOnSelfOutlivesItsObject() {
      var go = new GameObject("delayed");
      // With runOnSelf false the wait is not tied to the delayed object, so destroying that object
      // does not cancel it.
      var delayed = add<CodeEventRandomDelayed>(go, ("delaySecondsFrom", 1f), ("delaySecondsTo", 2f),
        ("runOnSelf", false), ("codeEvents", new CodeEvent[] { counter(new GameObject("target"), out var fired) }));
      delayed.onEvent();
      Object.Destroy(go);
      // 0.95 s is below the lower bound of 1 s, so the event cannot have fired yet.
      Engine.Run(0.95f, 0.1f);
      Assert.Equal(0, fired());
      // 0.95 + 1.1 = 2.05 s passes the upper bound of 2 s, so it has fired exactly once whatever
      // delay was drawn.
      Engine.Run(1.1f, 0.1f);
      Assert.Equal(1, fired());
    }

    [Fact]
    public void spawnCountExcludesTheUpperBound() {
      var prefab = Engine.NewPrefab("coin");
      var spawner = new GameObject("spawner");
      spawner.transform.position = new Vector3(3, 4);
      // From 1 to 3 with the upper bound excluded gives 1 or 2 clones per event. inObject parents
      // them under the spawner.
      var spawn = add<SpawnEvent>(spawner, ("toSpawn", prefab), ("counToSpawnFrom", 1), ("counToSpawnTo", 3),
        ("inObject", true));
      // Thirty events, each measured by the change in child count, are enough for both possible
      // counts to show up.
      var counts = Enumerable.Range(0, 30).Select(_ => {
        var before = spawner.transform.childCount;
        spawn.onEvent();
        return spawner.transform.childCount - before;
      }).Distinct().OrderBy(n => n).ToArray();
      Assert.Equal(new[] { 1, 2 }, counts);
      // Clones take the spawner's position (3, 4) and the engine's "(Clone)" name suffix.
      Assert.Equal(new Vector3(3, 4), spawner.transform.GetChild(0).position);
      Assert.Equal("coin(Clone)", spawner.transform.GetChild(0).name);
    }

    [Fact]
    public void randomSpawnOnlyOnceUsesTheWholePoolBeforeRepeating() {
      var pool = new[] { "a", "b", "c" }.Select(Engine.NewPrefab).ToArray();
      var go = new GameObject("spawner");
      var point = new GameObject("point").transform;
      // SpawnInfo is a non-public nested type, so the test can only build and fill it through
      // reflection.
      var infoType = typeof(RandomSpawnOnlyOnce).GetNestedType("SpawnInfo", System.Reflection.BindingFlags.NonPublic);
      var info = System.Activator.CreateInstance(infoType);
      infoType.GetField("position").SetValue(info, point);
      infoType.GetField("inObject").SetValue(info, true);
      var infos = System.Array.CreateInstance(infoType, 1);
      infos.SetValue(info, 0);
      var spawn = add<RandomSpawnOnlyOnce>(go, ("objectPool", pool), ("spawnTimes", infos));
      // Six events over a pool of three: each run of three must hold three different prefabs, so
      // no prefab repeats until the whole pool has been used.
      for (var i = 0; i < 6; i++) spawn.onEvent();
      var names = Enumerable.Range(0, 6).Select(i => go.transform.GetChild(i).name).ToArray();
      Assert.Equal(3, names.Take(3).Distinct().Count());
      Assert.Equal(3, names.Skip(3).Distinct().Count());
    }

    [Fact]
    public void spawnOnObjectPlacesInsideTheCollidingObjectsBounds() {
      var prefab = Engine.NewPrefab("spark");
      var spawner = new GameObject("spawner");
      var spawn = add<SpawnOnObject>(spawner, ("toSpawn", prefab), ("inCollidingObject", true));
      // The rock sits at x 10. The asserts below expect the spark within half a unit of (10, 0).
      var rock = body("rock", 0, 10);
      spawn.onEvent(rock);
      var spark = Object.FindObjectsOfType<GameObject>().Single(g => g.name == "spark(Clone)");
      Assert.InRange(spark.transform.position.x, 9.5f, 10.5f);
      Assert.InRange(spark.transform.position.y, -0.5f, 0.5f);
    }

    [Fact]
    public void healthManagerTakesDamageFromATriggerWithHitCooldownThresholdsAndDeath() {
      var bar = new GameObject("bar").transform;
      var enemy = body("enemy", (int) SRLayers.Enemy, 0);
      var onHit = counter(enemy, out var hits);
      var onDeath = counter(enemy, out var deaths);
      var onLow = counter(enemy, out var lows);
      var atType = typeof(ObjectHealthManager).GetNestedType("AtHealth", System.Reflection.BindingFlags.NonPublic);
      var at = System.Activator.CreateInstance(atType);
      atType.GetField("evt").SetValue(at, new CodeEvent[] { onLow });
      atType.GetField("atHealth").SetValue(at, 1);
      atType.GetField("onlyOnce").SetValue(at, true);
      var events = System.Array.CreateInstance(atType, 1);
      events.SetValue(at, 0);
      // 4 hp with a 0.5 s cooldown between hits. The at-health event fires once when hp reaches 1.
      add<ObjectHealthManager>(enemy, ("maxHp", 4), ("delayBetweenHits", 0.5f),
        ("healthBar", new UnityOptionTransform(F.some(bar))),
        ("onHit", new CodeEvent[] { onHit }), ("onDeath", new CodeEvent[] { onDeath }), ("atHealthEvents", events));

      // The spikes are a trigger without a body, placed at x 5 so they do not touch the enemy
      // until moved onto it.
      var spikes = body("spikes", 0, 5, trigger: true, rigidbody: false);
      var damage = add<DealDamageObjectHealthManager>(spikes, ("damageToDeal", 3));
      add<UnityEventOnTriggerLayer>(spikes, ("layerMask", (LayerMask) (1 << (int) SRLayers.Enemy)), ("onlyOnce", false),
        ("codeEventCollision", new CodeEventGameObject[] { damage }));
      frames(1);
      Engine.Run(1, 0.25f);
      // Moving the spikes onto the enemy makes the trigger deal 3 damage: 4 → 1 hp. That counts as
      // one hit, no death, and the at-1 event fires.
      spikes.transform.position = Vector3.zero;
      frames(1);
      Assert.Equal((1, 0, 1), (hits(), deaths(), lows()));
      // The bar is scaled by hp / maxHp: 1 / 4 = 0.25.
      Assert.Equal(0.25f, bar.localScale.x, 3);

      damage.onEvent(enemy); // within the hit cooldown: dropped
      Assert.Equal((1, 0), (hits(), deaths()));
      // After the 0.5 s cooldown the next 3 damage kills. The killing hit fires onDeath but not
      // onHit, and the once-only low-health event stays at 1.
      Engine.Run(0.5f, 0.25f);
      damage.onEvent(enemy);
      Assert.Equal((1, 1, 1), (hits(), deaths(), lows()));

      // A second enemy with its own manager takes the same 3 damage independently: 1 / 4 again, so
      // the cooldown is not shared between targets.
      var other = body("other", (int) SRLayers.Enemy, 50);
      var otherBar = new GameObject("other bar").transform;
      add<ObjectHealthManager>(other, ("maxHp", 4), ("healthBar", new UnityOptionTransform(F.some(otherBar))));
      frames(1);
      damage.onEvent(other);
      Assert.Equal(0.25f, otherBar.localScale.x, 3);
    }

    [Fact]
    public void inOutOfCameraViewFiresOnEdgesOfTheMainCamerasView() {
      // The MainCamera tag is what makes this the main camera. The thing starts at x 50, outside
      // its view.
      var cam = new GameObject("cam") { tag = "MainCamera" };
      cam.AddComponent<Camera>();
      var thing = new GameObject("thing");
      thing.transform.position = new Vector3(50, 0);
      // A renderer is needed; without one the component removes itself (see the next test).
      thing.AddComponent<SpriteRenderer>();
      var inView = counter(thing, out var cameIn);
      var outView = counter(thing, out var wentOut);
      add<EventInOutOfCameraView>(thing, ("inCameraView", new CodeEvent[] { inView }),
        ("outOfCameraView", new CodeEvent[] { outView }));
      // Starting out of view fires neither event, because only a change of visibility fires one.
      frames(3);
      Assert.Equal((0, 0), (cameIn(), wentOut()));
      thing.transform.position = Vector3.zero;
      frames(3);
      Assert.Equal((1, 0), (cameIn(), wentOut()));
      thing.transform.position = new Vector3(50, 0);
      frames(3);
      Assert.Equal((1, 1), (cameIn(), wentOut()));
    }

    [Fact]
    public void inOutOfCameraViewWithoutRenderersRemovesItself() {
      var thing = new GameObject("thing");
      var c = thing.AddComponent<EventInOutOfCameraView>();
      frames(1);
      // A destroyed engine object compares as false.
      Assert.False(c);
    }

    [Fact]
    public void ifObjectsAliveChecksAllOrAny() {
      var go = new GameObject("check");
      var a = new GameObject("a");
      var b = new GameObject("b");
      var all = add<CodeEventIfObjectsAlive>(go, ("objectsToCheck", new Object[] { a, b }),
        ("codeEvents", new CodeEvent[] { counter(go, out var allFired) }));
      // The second checker is switched to mode 1, which these asserts show to mean "any object
      // alive".
      var any = add<CodeEventIfObjectsAlive>(go, ("objectsToCheck", new Object[] { a, b }),
        ("codeEvents", new CodeEvent[] { counter(go, out var anyFired) }));
      set(any, "mode", System.Enum.ToObject(get(any, "mode").GetType(), 1));
      var one = add<CodeEventIfObjectAlive>(go, ("objectToCheck", a),
        ("codeEvents", new CodeEvent[] { counter(go, out var oneFired) }));
      Object.Destroy(a);
      // Destroy takes effect at the end of the frame, so a frame must pass before checking.
      frames(1);
      all.onEvent(); any.onEvent(); one.onEvent();
      // With a gone and b alive, only the any-mode check fires.
      Assert.Equal((0, 1, 0), (allFired(), anyFired(), oneFired()));
    }

    [Fact]
    public void onDestroyEventFiresOnDestroyOnly() {
      var go = new GameObject("bomb");
      var target = new GameObject("target");
      var e = add<OnDestroyEvent>(go, ("codeEvents", new CodeEvent[] { counter(target, out var fired) }));
      // Calling onEvent directly does nothing; only destroying the object fires the events.
      e.onEvent();
      Assert.Equal(0, fired());
      Object.Destroy(go);
      frames(1);
      Assert.Equal(1, fired());
    }

    [Fact]
    public void referenceEventFiresEveryActiveMatchingId() {
      var a = new GameObject("a");
      add<ReferenceEvent>(a, ("ID", 7), ("codeEvent", new CodeEvent[] { counter(a, out var aFired) }));
      var b = new GameObject("b");
      add<ReferenceEvent>(b, ("ID", 8), ("codeEvent", new CodeEvent[] { counter(b, out var bFired) }));
      // Only the listener with the matching ID 7 fires; ID 8 is left alone.
      add<DoReferenceEvent>(new GameObject("do"), ("ID", 7)).onEvent();
      Assert.Equal((1, 0), (aFired(), bFired()));
    }

    [Fact]
    public void bodyEventsActOnTheirBodies() {
      var go = body("car", 0, 0);
      var rb = go.GetComponent<Rigidbody2D>();
      var other = body("truck", 0, 9).GetComponent<Rigidbody2D>();
      other.velocity = new Vector2(2, 0);
      rb.velocity = new Vector2(1, 1);
      add<InheritVelocityFromOtherRigidbody2D>(go, ("bodyToInheritFrom", other), ("bodyToInheritFor", rb)).onEvent();
      // The other body's velocity is added: (1, 1) + (2, 0) = (3, 1).
      Assert.Equal(new Vector2(3, 1), rb.velocity);

      // From and to are equal, so the random force is always (1, 1).
      add<RandomForce>(go, ("from", new Vector2(1, 1)), ("to", new Vector2(1, 1))).onEvent();
      add<RotateRigidBody2D>(go, ("body", rb), ("rotation", 2f), ("mode", ForceMode2D.Impulse)).onEvent();
      frames(1);
      // One physics step of 1/60 s adds 1/60 to the x speed. Only x is checked because gravity
      // also acts on y.
      Assert.Equal(3 + 1f / 60, rb.velocity.x, 4);
      Assert.True(rb.angularVelocity > 0);

      add<CodeEventBodyType>(go, ("body", rb), ("type", RigidbodyType2D.Static)).onEvent();
      Assert.Equal(RigidbodyType2D.Static, rb.bodyType);
      add<CodeEventSetLocalPosition>(go, ("target", go.transform), ("localPosition", new Vector3(1, 2))).onEvent();
      Assert.Equal(new Vector3(1, 2), go.transform.localPosition);
    }

    [Fact]
    public void randomForceWithoutABodyLogsTheObjectsPath() {
      var parent = new GameObject("Level");
      var child = new GameObject("Wheel");
      child.transform.parent = parent.transform;
      string logged = null;
      Application.logMessageReceived += (m, _, type) => { if (type == LogType.Error) logged = m; };
      child.AddComponent<RandomForce>().onEvent();
      // The path is listed from the object up through its parents, joined by " <- ".
      Assert.Equal("No RigidBody2D found on object: \nWheel <- Level.", logged);
    }

    [Fact]
    public void spawnInheritingSpriteGivesEveryChildRendererTheSprite() {
      var prefab = Engine.NewPrefab("piece");
      prefab.AddComponent<SpriteRenderer>();
      new GameObject("child").transform.SetParent(prefab.transform);
      // The prefab's own renderer and its child's renderer must both receive the source's sprite.
      prefab.transform.GetChild(0).gameObject.AddComponent<SpriteRenderer>();
      var go = new GameObject("source");
      var sprite = Sprite.Create(new Texture2D(10, 10), new Rect(0, 0, 10, 10), Vector2.zero);
      go.AddComponent<SpriteRenderer>().sprite = sprite;
      var spawn = add<SpawnInheriteSprite>(go, ("toSpawn", prefab));
      frames(1);
      spawn.onEvent();
      var clone = Object.FindObjectsOfType<GameObject>().Single(g => g.name == "piece(Clone)");
      Assert.All(clone.GetComponentsInChildren<SpriteRenderer>(), sr => Assert.Same(sprite, sr.sprite));
    }
  }
}
