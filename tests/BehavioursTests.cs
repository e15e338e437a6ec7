using System;
using System.Linq;
using System.Reflection;
using Assets.Code.Screens.PlayScreen.Init;
using Assets.MiniScripts.BikerSpriteChange;
using Assets.MiniScripts.MadMax;
using Assets.MiniScripts.Util;
using Assets.Textures.Props.Prehistoric.miniScripts;
using Code.events;
using com.beltelor.CalroRa.Functional;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;
using PlayScreen = Assets.Code.Screens.PlayScreen.PlayScreen;

namespace Game.Tests {
  public class BehavioursTests : EngineTest {
    class Count : CodeEvent {
      public int n;
      public override void onEvent() => n++;
    }

    /// <summary>
    /// An array of a private nested serializable type, each element's fields set.
    /// </summary>
    static Array nested(Type owner, string type, params (string, object)[][] elements) {
      // Activator is told to accept a non-public constructor. GetField(string) finds only public
      // fields, so each field named must be public.
      var t = owner.GetNestedType(type, BindingFlags.NonPublic);
      var arr = Array.CreateInstance(t, elements.Length);
      for (var i = 0; i < elements.Length; i++) {
        var o = Activator.CreateInstance(t, true);
        foreach (var (f, v) in elements[i]) t.GetField(f).SetValue(o, v);
        arr.SetValue(o, i);
      }
      return arr;
    }

    /// <summary>
    /// The sprite covers the whole texture, with its pivot at the corner.
    /// </summary>
    static Sprite sprite(int w, int h) => Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), Vector2.zero);

    [Fact]
    public void billboardFacesTheCameraOnceThePlayScreenIsUpAndKeepsLockedAxes() {
      var cam = new GameObject("cam") { tag = "MainCamera" };
      cam.AddComponent<Camera>();
      cam.transform.position = new Vector3(0, 0, -10);
      var sign = new GameObject("sign");
      sign.transform.position = new Vector3(10, 0, 0);
      add<Billboard>(sign, ("lockZ", true), ("lockRotation", new Vector3(0, 0, 30)));
      frames(2);
      // The billboard does nothing until a PlayScreen instance exists.
      Assert.Equal(Quaternion.identity, sign.transform.rotation);
      try {
        PlayScreen.setInstance(F.some(new GameObject("level").AddComponent<LevelInit>()));
        frames(1);
        // The forward vector runs from the sign at (10,0,0) to the camera at (0,0,-10), giving
        // (-10,0,-10) normalised. The locked z keeps 30°.
        Assert.Equal(new Vector3(-10, 0, -10).normalized, sign.transform.forward);
        Assert.Equal(30, sign.transform.localEulerAngles.z, 3);
      }
      finally { PlayScreen.setInstance(F.none<LevelInit>()); }
    }

    [Fact]
    public void dragonFliesByTheArrowsAndFiresTheChosenBulletRepeatedly() {
      var car = new GameObject("dragon");
      var muzzle = new GameObject("muzzle");
      muzzle.transform.SetParent(car.transform);
      muzzle.transform.localPosition = new Vector3(2, 1);
      var fx = muzzle.AddComponent<ParticleSystem>();
      add<DragonCarPrototypeBindings>(muzzle, ("prefireParticles", fx));
      var dragon = add<DragonCarPrototype>(car, ("carBody", car.AddComponent<Rigidbody2D>()), ("forceVertical", 3f),
        ("forceRight", 5f), ("bullets", new[] { Engine.NewPrefab("small"), Engine.NewPrefab("big") }), ("bulletShootDelay", 0.5f));
      Input.held.Clear();
      Input.held.UnionWith(new[] { KeyCode.UpArrow, KeyCode.DownArrow });
      try { frames(1); }
      finally { Input.held.Clear(); }
      // Holding up and down together gives -3 vertically. forceRight gives the 5.
      Assert.Equal(new Vector2(5, -3), car.GetComponent<Rigidbody2D>().velocity);
      Assert.True(fx.isPlaying);
      // The first bullet starts at the muzzle's world position, (2,1), since the car sits at the
      // origin.
      Assert.Equal(new Vector3(2, 1), GameObject.Find("small(Clone)").transform.position);
      dragon.AddBulletUpgrade(2);
      // Each half-second run spans one 0.5-second shot delay, so the two runs spawn one small
      // bullet and then one big one.
      Engine.Run(0.5f, 0.1f);
      dragon.AddBulletUpgrade(1);
      Engine.Run(0.5f, 0.1f);
      var names = UnityEngine.Object.FindObjectsOfType<GameObject>().Select(g => g.name).Where(n => n.EndsWith("(Clone)"));
      Assert.Equal(new[] { "small(Clone)", "small(Clone)", "big(Clone)" }, names);
    }

    [Fact]
    public void ferrTerrainTakesTheSpriteColourEachFrameAndRestoresItsOwn() {
      var sr = new GameObject("sky").AddComponent<SpriteRenderer>();
      sr.color = Color.red;
      var go = new GameObject("ground");
      // The object stays inactive until the fields are set, so its first colouring sees
      // colorFromSprite.
      go.SetActive(false);
      go.AddComponent<Ferr2D_Path>().pathVerts.AddRange(new[] { Vector2.zero, Vector2.up, Vector2.one });
      go.AddComponent<Ferr2DT_PathTerrain>().vertexColor = Color.blue;
      var c = add<FerTerrainColorFromSprite>(go, ("colorFromSprite", sr), ("update", FerTerrainColorFromSprite.UpdateType.Update));
      go.SetActive(true);
      Color[] colors() => go.GetComponent<MeshFilter>().mesh.colors;
      Assert.Equal(new[] { Color.red, Color.red, Color.red }, colors());
      sr.color = Color.green;
      frames(1);
      Assert.Equal(Color.green, colors()[0]);
      c.RestoreColor();
      // RestoreColor brings back the terrain's own vertexColor, not the sprite's.
      Assert.Equal(Color.blue, colors()[0]);
    }

    [Fact]
    public void numericEventFiresOnItsNumbersFromTheStartingOneOn() {
      var go = new GameObject("counter");
      var two = go.AddComponent<Count>();
      var zero = go.AddComponent<Count>();
      var n = add<NumericEvent>(go, ("startingNumber", 2), ("onNumberEvents", nested(typeof(NumericEvent), "OnNumber",
        new (string, object)[] { ("number", 2), ("codeEvents", new CodeEvent[] { two }) },
        new (string, object)[] { ("number", 0), ("codeEvents", new CodeEvent[] { zero }) })));
      // Starting at 2 fires the events for 2 once, during setup.
      Assert.Equal(1, two.n);
      n.addNumber(-1);
      n.addNumber(-1);
      // 2 → 1 → 0 fires the events for 0; changing back to 2 fires the events for 2 again.
      n.changeNumber(2);
      Assert.Equal((2, 1), (two.n, zero.n));
      UnityEngine.Object.Destroy(go);
      frames(1);
      n.changeNumber(0);
      // Once the object is destroyed, reaching 0 no longer fires anything.
      Assert.Equal(1, zero.n);
    }

    [Fact]
    public void ignoredPairsStopColliding() {
      // The wall and car overlap at the origin, so they would touch unless the rule holds.
      var wall = body("wall", 0, 0, rigidbody: false);
      var car = body("car", 0, 0);
      add<IgnoreCollision>(new GameObject("rule"), ("colliders", nested(typeof(IgnoreCollision), "Colliders",
        new (string, object)[] { ("collider1", wall.GetComponent<Collider2D>()), ("collider2", car.GetComponent<Collider2D>()), ("ignore", true) })));
      frames(1);
      Assert.False(car.GetComponent<Collider2D>().IsTouching(wall.GetComponent<Collider2D>()));
    }

    [Fact]
    public void particleTriggersRecolourStopAndPullTheParticlesInside() {
      var zone = body("zone", 0, 0, trigger: true, rigidbody: false);
      ParticleSystem system<T>(float x, params (string, object)[] fields) where T : OnParticleTriggerBase {
        var go = new GameObject(typeof(T).Name);
        var ps = go.AddComponent<ParticleSystem>();
        ps.trigger.SetCollider(0, zone.GetComponent<Collider2D>());
        ps.trigger.enter = ParticleSystemOverlapAction.Callback;
        add<T>(go, fields.Append(("eventType", ParticleSystemTriggerEventType.Enter)).ToArray());
        // Each particle starts below the zone, moving up through it, with a lifetime long enough
        // to outlast the 12 frames.
        ps.Emit(new ParticleSystem.EmitParams { position = new Vector3(x, -2), velocity = new Vector3(0, 10), startLifetime = 9 }, 1);
        return ps;
      }
      var target = new GameObject("target");
      target.transform.localPosition = new Vector3(0.3f, 5);
      var tint = system<OnParticleTriggerChangeColor>(0.1f, ("color", Color.red));
      var kill = system<OnParticleTriggerChangeLifetime>(0.2f, ("remainingLifetime", 0f));
      var pull = system<OnParticleTriggerMoveTo>(0.3f, ("moveTo", target.transform), ("speed", 60f));
      frames(12);
      var p = new ParticleSystem.Particle[1];
      tint.GetParticles(p);
      Assert.Equal(Color.red, (Color) p[0].startColor);
      Assert.Equal(0, kill.particleCount);
      pull.GetParticles(p);
      Assert.Equal(1, p[0].position.y, 3);
    }

    [Fact]
    public void paralaxSpawnerSpacesScenesAlongEachLongEnoughSegment() {
      var go = new GameObject("paralax");
      go.transform.position = new Vector3(1, 1, 5);
      var path = new GameObject("path").AddComponent<Ferr2D_Path>();
      // The first segment is 20 long. The second, 2 long, is shorter than distanceMin, so only the
      // first gets objects.
      path.pathVerts.AddRange(new[] { Vector2.zero, new Vector2(20, 0), new Vector2(20, 2) });
      add<ParalaxGOSpawner>(go, ("pathToSpawnOn", path), ("objectPool", new[] { Engine.NewPrefab("tree") }),
        ("distanceMin", 3f), ("distanceMax", 4f), ("randomZoffsetTo", 0f));
      var spawned = go.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.position).ToArray();
      // Spacings of 3 to 4 along about 20 units give roughly 5 objects, so 4 to 6 are allowed.
      Assert.InRange(spawned.Length, 4, 6);
      var xs = new[] { 1f }.Concat(spawned.Select(p => p.x)).ToArray();
      Assert.All(xs.Zip(xs.Skip(1), (a, b) => b - a), d => Assert.InRange(d, 3, 4));
      Assert.All(spawned, p => Assert.Equal(new Vector2(p.x, 1), (Vector2) p));
      Assert.All(go.GetComponentsInChildren<Transform>().Skip(1),
        t => Assert.Equal(5 + (t.localScale.x - 1) * 0.01f, t.position.z, 4));
    }

    [Fact]
    public void tweensGetRandomDurationsBeforeTheyStart() {
      var go = new GameObject("bob");
      // Kept inactive so the durations are drawn on activation, before any tween starts.
      go.SetActive(false);
      var anims = Enumerable.Range(0, 3).Select(_ => {
        var a = new GameObject("leaf").AddComponent<DOTweenAnimation>();
        a.animationType = DOTweenAnimationType.Scale;
        a.endValueV3 = Vector3.one * 2;
        a.easeType = Ease.Linear;
        return a;
      }).ToArray();
      add<RandomDoTweenDuration>(go, ("animations", anims), ("from", 2f), ("to", 4f));
      go.SetActive(true);
      Assert.All(anims, a => Assert.InRange(a.duration, 2, 4));
      Assert.Equal(3, anims.Select(a => a.duration).Distinct().Count());
      var shortest = anims.OrderBy(a => a.duration).First();
      Engine.Run(shortest.duration / 2 + 0.05f, 0.05f);
      // Half of a linear 1→2 scale tween gives 1.5.
      Assert.Equal(1.5f, shortest.transform.localScale.x, 1);
      // The shortest duration is at most 4, so the 2 extra seconds pass its end.
      Engine.Run(2, 0.05f);
      Assert.Equal(Vector3.one * 2, shortest.transform.localScale);
    }

    [Fact]
    public void randomPicksKeepPacksMatchedAndRebuildWhatTheyChange() {
      var heads = new[] { sprite(10, 10), sprite(20, 20), sprite(30, 30) };
      // The null body means that pick leaves the body sprite as it was.
      var bodies = new[] { sprite(1, 1), null, sprite(3, 3) };
      var go = new GameObject("rider");
      SpriteRenderer head = go.AddComponent<SpriteRenderer>(), bodyR = new GameObject("b").AddComponent<SpriteRenderer>();
      bodyR.sprite = sprite(9, 9);
      var packs = new[] {
        new RandomSpriteMultiple.SpritePack { spriteRenderer = head, spriteToAssign = heads },
        new RandomSpriteMultiple.SpritePack { spriteRenderer = bodyR, spriteToAssign = bodies }
      };
      var windy = new GameObject("grass");
      add<RandomWindySprite>(windy, ("sprites", heads));
      var size = windy.GetComponent<WindySprite>().sprite.bounds.size.x;
      Assert.Equal(size, windy.GetComponent<MeshFilter>().mesh.bounds.size.x, 4);
      var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
      data.skeletonData = new SkeletonData { name = "other" };
      var spine = new GameObject("spine");
      // Kept inactive so the data asset is swapped before the skeleton is built.
      spine.SetActive(false);
      spine.AddComponent<SkeletonAnimation>().skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
      add<RandomSkeletonData>(spine, ("dataAsset", new[] { data }));
      spine.SetActive(true);
      for (var i = 0; i < 8; i++) {
        var before = bodyR.sprite;
        add<RandomSpriteMultiple>(new GameObject("pick"), ("spritePacks", packs));
        frames(1);
        // Both packs take the same index each time. Eight rounds are meant to reach more than one
        // index.
        Assert.Same(bodies[Array.IndexOf(heads, head.sprite)] ?? before, bodyR.sprite);
      }
      Assert.Equal("other", spine.GetComponent<SkeletonAnimation>().Skeleton.data.name);
    }

    [Fact]
    public void bikerPartSwapsAndRestoresTheStartSprite() {
      var bike = new GameObject("bike");
      var torso = new GameObject("torso").AddComponent<SpriteRenderer>();
      var start = torso.sprite = sprite(5, 5);
      add<SwapBikerSprites>(bike, ("bodySprite", torso));
      var arm = new GameObject("arm");
      arm.transform.SetParent(bike.transform);
      var s = add<BikerSpriteSwapAnimation>(arm, ("spriteType", BikerSpriteSwapAnimation.SpriteType.Torso), ("spriteToChange", sprite(6, 6)));
      frames(1);
      s.SwapToNewSprite();
      s.SwapToNewSprite();
      // Swapping twice and then SwapBack must still give the sprite from the start, not the first
      // swap.
      Assert.NotSame(start, torso.sprite);
      s.SwapBack();
      Assert.Same(start, torso.sprite);
    }

    [Fact]
    public void fogTakesItsColourOnEntryAndTweensToItsSettings() {
      RenderSettings.fogColor = Color.black;
      RenderSettings.fogDensity = 0;
      var zone = body("fog", 0, 0, trigger: true, rigidbody: false);
      var fog = add<EditFogColor>(zone, ("color", Color.white), ("fogDensity", 1f), ("startFog", 10f), ("endFog", 20f));
      fog.ColorTween(1);
      fog.FogModeTween(1);
      Engine.Run(0.25f, 0.05f);
      // Half a second into the one-second linear tweens from black and 0 towards white and 1, both
      // read about 0.25.
      Assert.Equal(0.25f, RenderSettings.fogColor.r, 1);
      Assert.Equal(0.25f, RenderSettings.fogDensity, 1);
      Engine.Run(1, 0.05f);
      Assert.Equal((1f, 10f, 20f), (RenderSettings.fogDensity, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
      RenderSettings.fogColor = Color.black;
      body("car", (int) SRLayers.Body, 0);
      frames(1);
      // A car body entering the zone sets the colour at once, with no tween.
      Assert.Equal(Color.white, RenderSettings.fogColor);
    }

    [Fact]
    public void toggleFlipsByRotatingWhenTheDrawIsWithinThePercentage() {
      // A percentage of 1 always flips and -1 never does.
      var always = add<ToggleAnimation>(new GameObject("a"), ("randomFlipType", ToggleAnimation.FlipType.FlipX), ("percentage", 1f));
      var never = add<ToggleAnimation>(new GameObject("b"), ("randomFlipType", ToggleAnimation.FlipType.FlipY), ("percentage", -1f));
      frames(1);
      Assert.Equal(Quaternion.Euler(0, 180, 0), always.transform.rotation);
      // The flip is a 180° turn about Y; the scale is left alone.
      Assert.Equal(Vector3.one, always.transform.localScale);
      Assert.Equal(Quaternion.identity, never.transform.rotation);
    }
  }
}
