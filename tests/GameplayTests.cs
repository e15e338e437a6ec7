using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.GamePlugins;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.LevelFinish;
using Assets.Code.Screens.PlayScreen;
using Assets.Code.Screens.PlayScreen.Init;
using Assets.Code.Utils;
using Assets.MiniScripts;
using Assets.MiniScripts.CodeEvents;
using Code.AssetSwappers;
using Code.Cars.events;
using Code.events;
using Code.LevelBlocks;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.unity_serialization;
using com.beltelor.LORVARELGame.Purchases;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  public class GameplayTests : EngineTest {
    /// <summary>
    /// Held keys persist between tests, so they are cleared on both setup and Dispose.
    /// </summary>
    public GameplayTests() => Input.held.Clear();

    public override void Dispose() {
      // PlayScreen holds the level and car statically; clearing them keeps one test's level out of
      // the next.
      PlayScreen.setInstance(Option<LevelInit>.None);
      PlayScreen.setCar(Option<BaseCar>.None);
      Input.held.Clear();
      base.Dispose();
    }

    /// <summary>
    /// Shared so the finish screen test can compare first place's trophy by identity.
    /// </summary>
    static readonly Sprite gold = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);

    static Transform child(GameObject parent, string name, float x, float y = 0) {
      var t = new GameObject(name).transform;
      t.SetParent(parent.transform, false);
      t.position = new Vector3(x, y);
      return t;
    }

    /// <summary>
    /// A level block from x to x + 20, spawning at its start.
    /// </summary>
    static LevelBlockBinding block(float x) {
      var go = new GameObject("block");
      return add<LevelBlockBinding>(go, ("startPos", child(go, "start", x)), ("endPos", child(go, "end", x + 20)),
        ("spawnPos", child(go, "spawn", x, 1)));
    }

    static CarBinding carBinding(out CarSprites sprites) {
      sprites = add<CarSprites>(Engine.NewPrefab("sprites"));
      return add<CarBinding>(Engine.NewPrefab("car binding"), ("sprites", sprites));
    }

    static T carPhysics<T>(params (string, object)[] fields) where T : BaseCar {
      var go = Engine.NewPrefab("car");
      // Every car gets its own Rigidbody2D as "_body", after any fields passed in.
      return add<T>(go, fields.Append(("_body", go.AddComponent<Rigidbody2D>())).ToArray());
    }

    static object trophy(int multiplier) {
      // Held as object so the reflective sets change the same instance that is returned; a value
      // type passed by value would be copied.
      object t = new WinningBoxRc.TrophyData();
      set(t, "_trophySprite", multiplier == 3 ? gold : Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
      set(t, "_multiplier", multiplier);
      return t;
    }

    static WinningBoxRc.Trophies trophies() {
      object ts = new WinningBoxRc.Trophies();
      set(ts, "_first", trophy(3)); set(ts, "_second", trophy(2)); set(ts, "_third", trophy(1));
      return (WinningBoxRc.Trophies) ts;
    }

    static LevelFinishedScreenBase finishScreen() {
      var go = Engine.NewPrefab("finish");
      var box = add<WinningBoxRc>(go, ("placeText", go.AddComponent<Text>()),
        ("placeTrophy", new GameObject("trophy").AddComponent<Image>()), ("_trophies", trophies()));
      box.placeTrophy.transform.SetParent(go.transform);
      var winnings = add<WinningsBox>(new GameObject("winnings"));
      winnings.transform.SetParent(go.transform);
      // Starts inactive; the finish test expects it to be switched on.
      winnings.gameObject.SetActive(false);
      return add<LevelFinishedScreenBase>(go, ("winningBox", box), ("winningsBox", winnings));
    }

    static WorldBinding world(string prefix, params (string, object)[] fields) =>
      add<WorldBinding>(new GameObject(prefix), fields.Prepend(("_prefix", prefix)).ToArray());

    static Camera camera() {
      // Camera.main finds a camera by the MainCamera tag.
      var go = new GameObject("camera") { tag = "MainCamera" };
      return go.AddComponent<Camera>();
    }

    /// <summary>
    /// Desert level 1: one block from 0 to 20, in the part whose "rock" is the given prefab.
    /// </summary>
    LevelInit startDesert(out WorldBinding desert, out CarSprites sprites, GameObject rock = null) {
      var part = ScriptableObject.CreateInstance<WorldBindingLevelPart>();
      part.name = "desert part";
      // The "rock" key must match the PrefabSwap key below for the swap to pick this prefab.
      part.assetSwapPrefabs["rock"] = new WorldBindingLevelPart.PrefabArray { array = new[] { rock ?? Engine.NewPrefab("rock") } };
      var dirt = set(ScriptableObject.CreateInstance<ScreenDirtData>(), "dirtPrefabs",
        new[] { Engine.NewPrefab("mud on screen") });
      var dirtOpt = set(new WorldBindingLevelPart.ScreenDirtOption(), "_isSome", true);
      set(part, "_screenDirtOpt", set(dirtOpt, "_value", dirt));
      SceneManager.Register("Desert Level 1", () => {
        block(0);
        add<LevelPartBinding>(new GameObject("part"), ("levelPart", part));
        add<PrefabSwap>(new GameObject("swap"), ("key", "rock"));
        // A mud trigger at x = 5 lies inside the 0..20 block, so a car driving to the finish
        // passes it and screen dirt appears.
        var mud = body("mud", 0, 5, trigger: true, rigidbody: false);
        mud.tag = "mud";
        mud.transform.position = new Vector3(5, 1);
      });
      var physics = carPhysics<BaseCar>();
      var wheel = child(physics.gameObject, "float", 0).gameObject;
      wheel.AddComponent<BoxCollider2D>();
      wheel.AddComponent<WaterFloatSimple>();
      desert = world("Desert", ("carPhysics", physics), ("finishScreenPrefab", finishScreen()));
      var level = PlayScreen.init(desert, new LevelNumber(1), carBinding(out sprites));
      // Gives the registered scene time to load and the car to spawn.
      frames(10);
      return level;
    }

    [Fact]
    public void iapListsFollowTheGameType() {
      IAP iap(string sku) => new IAPWithAmountAndExtraAmount { androidSku = sku };
      var worlds = new[] { world("Desert") };
      var coins = ScriptableObject.CreateInstance<CurrencyModule>();
      set(coins, "_buyCoins", new List<IAPWithAmountAndExtraAmount> { (IAPWithAmountAndExtraAmount) iap("c1"), (IAPWithAmountAndExtraAmount) iap("c2") });
      var fkr = add<DataForGameTypeFKR>(new GameObject("fkr"), ("worlds", worlds), ("_currencyModule", coins));
      var advanced = add<DataForGameTypeAdvanced>(new GameObject("advanced"), ("worlds", worlds), ("refillFuel", iap("fuel")));
      var pony = add<DataForGameTypePony>(new GameObject("pony"), ("worlds", worlds));

      string[] skus(DataForGameType data) => data.allIAPs().Select(u => u.iap.skuForCurrentPlatform).ToArray();
      Assert.Equal(new[] { "no_ads", "all_content" }, skus(pony));
      // Every game type lists no_ads and all_content first. FKR adds its coin packs in order and
      // Advanced adds the fuel refill.
      Assert.Equal(new[] { "no_ads", "all_content", "c1", "c2" }, skus(fkr));
      Assert.Equal(new[] { "no_ads", "all_content", "fuel" }, skus(advanced));
      // The second coin pack's name ends in buyCoin2, so the numbering starts at 1.
      Assert.EndsWith("buyCoin2", fkr.allIAPs().Last().name);
    }

    [Fact]
    public void levelRunsWithTheChosenCarToTheFinishScreenAndBack() {
      var cam = camera();
      var rock = Engine.NewPrefab("rock");
      var level = startDesert(out var desert, out var sprites, rock);
      var finished = new List<FinishPlace>();
      var back = 0;
      level.onFinished.subscribe(finished.Add);
      level.onBack.subscribe(_ => back++);

      Assert.Equal(level, PlayScreen.instance.get);
      var car = PlayScreen.rxCarInstance.value.get;
      // The car spawns at the block's spawn point (0, 1), at the world's car z.
      Assert.Equal(new Vector3(0, 1, desert.carZ), car.transform.position);
      Assert.Equal("sprites(Clone)", car.carSprites.name);
      Assert.Equal("rock(Clone)", GameObject.Find("swap").transform.GetChild(0).name);
      // The camera starts at the car plus the world offset, with the initial zoom added on z.
      Assert.Equal(car.transform.position + desert.cameraOffset + new Vector3(0, 0, desert.initialCameraZoom), cam.transform.position);

      Input.held.Add(KeyCode.RightArrow);
      frames(30);
      // 30 frames of driving must not reach the finish at x = 20.
      Assert.Empty(finished);
      Assert.True(car.transform.position.x > 0);
      Engine.Run(5);
      // Alone in the race, the car finishes first; that shows "1" and the gold trophy.
      Assert.Equal(1, Assert.Single(finished).place);
      var screen = level.finishScreen.get;
      Assert.Equal("1", screen.winningBox.placeText.text);
      Assert.Equal(gold, screen.winningBox.placeTrophy.sprite);
      Assert.True(screen.winningsBox.gameObject.activeSelf);
      Assert.NotNull(GameObject.Find("mud on screen(Clone)"));
      var end = car.transform.position;
      frames(30);
      // Once finished, the car must no longer move while the key is still held.
      Assert.Equal(end, car.transform.position);

      // Escape leaves the level, clears the static level and car, destroys the car and unloads the
      // scene.
      Input.held.Add(KeyCode.Escape);
      frames(3);
      Assert.Equal(1, back);
      Assert.True(PlayScreen.instance.isNone);
      Assert.True(PlayScreen.rxCarInstance.value.isNone);
      Assert.False(car);
      Assert.False(SceneManager.GetSceneByName("Desert Level 1").isLoaded);
    }

    [Fact]
    public void levelBlocksJoinEndToStartAfterTheWorldDataScene() {
      SceneManager.Register("data", () => new GameObject("world data"));
      SceneManager.Register("a", () => block(0));
      SceneManager.Register("b", () => block(100));
      var blocks = new WorldBinding.LevelsFromBlocks {
        worldDataScene = new RuntimeSceneRef("data"),
        levels = new[] { new WorldBinding.LevelFromBlocks(new[] {
          new WorldBinding.LevelFromBlocks.BlockData(new RuntimeSceneRef("a")),
          new WorldBinding.LevelFromBlocks.BlockData(new RuntimeSceneRef("b"), new Vector2(0, 5))
        }) }
      };
      var opt = new WorldBinding.LevelsFromBlocksOpt();
      set(opt, "_isSome", true); set(opt, "_value", blocks);
      var w = world("Sky", ("carPhysics", carPhysics<BaseCar>()), ("levelsFromBlocks", opt));
      PlayScreen.init(w, new LevelNumber(1), carBinding(out _));
      frames(20);

      Assert.NotNull(GameObject.Find("world data"));
      var starts = Object.FindObjectsOfType<LevelBlockBinding>().Select(b => b.startPos.position).OrderBy(p => p.x).ToArray();
      // Block b was built at x = 100 but is moved to start where block a ends (0 + 20 = 20), plus
      // its (0, 5) offset, giving (20, 5).
      Assert.Equal(new Vector3(20, 5), starts[1]);
      // The car spawns at the first block's spawn point, not the moved one.
      Assert.Equal(new Vector3(0, 1), (Vector3) PlayScreen.rxCarInstance.value.get.transform.position);
      Assert.Equal(new[] { "a", "b", "data" }, w.getAllSceneNames().OrderBy(s => s));
    }

    [Fact]
    public void levelLabelsAndSceneNamesFollowThePrefix() {
      var w = world("Moon", ("levelIndexOffset", 12), ("_numberOfLevels", 2));
      // Level 1 with offset 12 gives label 13; level 2 gives 14.
      Assert.Equal("Moon Level 13", w.getLevelLabel(new LevelNumber(1)));
      Assert.Equal(new[] { "Moon Level 13", "Moon Level 14" }, w.getAllSceneNames());
      set(w, "useCustomSceneName", true); set(w, "_sceneName", "Mars");
      // A custom scene name replaces the label text but leaves prefix unchanged.
      Assert.Equal("Mars Level 14", w.getLevelLabel(new LevelNumber(2)));
      Assert.Equal("Moon", w.prefix);
    }

    [Fact]
    public void cameraChaseAndResetRunOverTheirDurations() {
      var cam = camera();
      startDesert(out var desert, out _);
      var playerCam = cam.transform.position;
      var target = new GameObject("target").transform;
      target.position = new Vector3(50, 10);

      add<CameraChaseEvent>(new GameObject("chase"), ("transformToChase", target), ("zoom", -40f), ("duration", 0.3f)).onEvent();
      Engine.Run(3);
      // The zoom of -40 becomes the camera's z at the chased target.
      Assert.True((cam.transform.position - new Vector3(50, 10, -40)).magnitude < 0.01f);

      add<CameraResetChaseEvent>(new GameObject("reset"), ("duration", 1f)).onEvent();
      var from = cam.transform.position;
      Engine.Run(0.5f, 0.05f);
      // Halfway through the 1 s reset, the camera must be halfway from where the chase left it
      // back to the player view.
      Assert.True((cam.transform.position - Vector3.Lerp(from, playerCam, 0.5f)).magnitude < 0.01f);
      Engine.Run(0.6f, 0.05f);
      Assert.Equal(playerCam, cam.transform.position);
    }

    [Fact]
    public void cameraRotationAndOffsetMoveOverTheirDurations() {
      var cam = camera();
      startDesert(out _, out _);
      var start = cam.transform.position;
      add<CameraRotationOffsetOverTime>(new GameObject("turn"), ("rotation", new Vector3(0, 0, 30)), ("easeType", Ease.Linear)).onEvent();
      add<MoveCameraOffsetOverTime>(new GameObject("move"), ("offset", new Vector3(0, 4, 0))).onEvent();
      Engine.Run(0.5f, 0.05f);
      // Linear ease over 30 degrees gives about 15 at the halfway point. The offset of 4 gives
      // about 2 in y.
      Assert.InRange(cam.transform.eulerAngles.z, 14, 16);
      Assert.InRange(cam.transform.position.y - start.y, 1.8f, 2.2f);
      Engine.Run(0.6f, 0.05f);
      Assert.Equal(30, cam.transform.eulerAngles.z, 3);
      Assert.Equal(start + new Vector3(0, 4), cam.transform.position);
    }

    DragonCar dragon(int levelNumber, out GameObject[] shields, out System.Func<int> fullUpgrades) {
      shields = new[] { new GameObject("shield 1"), new GameObject("shield 2") };
      var shot = Engine.NewPrefab("shot");
      var projectile = new CarProjectileBinding {
        shotPosition = new GameObject("gun").transform,
        projectilePrefab = add<CarProjectile>(shot, ("body", shot.AddComponent<Rigidbody2D>()))
      };
      // The same projectile binding three times gives three weapon levels. The shields switch on
      // from bullet levels 2 and 3.
      var car = Object.Instantiate(carPhysics<DragonCar>(
        ("projectiles", new[] { projectile, projectile, projectile }),
        ("shields", new[] { new DragonCar.Shield { shield = shields[0], enableFromBulletLevel = 2 },
                            new DragonCar.Shield { shield = shields[1], enableFromBulletLevel = 3 } }),
        ("evtAfterFullUpgrade", new CodeEvent[] { add<CodeEventToUnityEvent>(new GameObject("full"), ("unityEvent", counting(out fullUpgrades))) })));
      var binding = carBinding(out var sprites);
      car.init(true, F.some(new WorldBinding.PlayerHp(3, Option<uint>.None)),
        F.some(new System.Tpl<CarBinding, CarSprites, UnityEngine.Audio.AudioMixerGroup>(binding, sprites, null)),
        new LevelNumber(levelNumber));
      frames(1);
      return car;
    }

    /// <summary>
    /// The weapon index persists in PlayerPrefs, which is how it can carry across levels.
    /// </summary>
    static int weapon => PlayerPrefs.GetInt("currentProjectileIndex");

    [Fact]
    public void dragonCarriesHealthAndWeaponOnlyFromTheLevelDirectlyBefore() {
      var first = dragon(1, out _, out _);
      first.healthOpt.get.value = 1;
      first.upgradeDragon();
      Assert.Equal(1, weapon);

      // Level 2 directly follows level 1, so hp 1 and weapon index 1 carry over.
      Assert.Equal(1u, dragon(2, out _, out _).healthOpt.get.value);
      Assert.Equal(1, weapon);

      // Level 4 does not follow level 2, so hp resets to the world's 3 and the weapon to index 0.
      Assert.Equal(3u, dragon(4, out _, out _).healthOpt.get.value);
      Assert.Equal(0, weapon);
    }

    [Fact]
    public void dragonUpgradesUnlockShieldsAndDowngradesLoseShieldsFirst() {
      var car = dragon(1, out var shields, out var fullUpgrades);
      car.upgradeDragon();
      Assert.Equal(new[] { true, false }, shields.Select(s => s.activeSelf));
      car.upgradeDragon();
      car.upgradeDragon();
      Assert.Equal(new[] { true, true }, shields.Select(s => s.activeSelf));
      Assert.Equal(2, weapon);
      // The third upgrade finds the weapon already at its top index 2 and fires the full-upgrade
      // event once.
      Assert.Equal(1, fullUpgrades());

      // A downgrade drops the second shield before the weapon index.
      car.downgradeDragon();
      Assert.Equal(new[] { true, false }, shields.Select(s => s.activeSelf));
      Assert.Equal(2, weapon);
      car.upgradeDragon();
      Assert.Equal(new[] { true, false }, shields.Select(s => s.activeSelf));
      car.downgradeDragon();
      Assert.Equal(1, weapon);
    }

    [Fact]
    public void dragonFiresOnlyWhileAutoShooting() {
      var car = dragon(1, out _, out _);
      int shots() => Object.FindObjectsOfType<CarProjectile>().Count(p => p.name == "shot(Clone)");
      car.setShootingActive(false);
      // With shooting off, no number of physics steps fires; one step with it on fires exactly one
      // shot.
      for (var i = 0; i < 3; i++) car.updatePhysics(BaseCar.DriveMode.None, 0);
      Assert.Equal(0, shots());
      car.setShootingActive(true);
      car.updatePhysics(BaseCar.DriveMode.None, 0);
      Assert.Equal(1, shots());
    }

    class HpRecorder : CarEventOnHpChange {
      public readonly List<uint> seen = new List<uint>();
      public override void onHpChanged(uint newHp) => seen.Add(newHp);
    }

    BaseCar carWithHp(uint hp) {
      var car = Object.Instantiate(carPhysics<BaseCar>());
      car.init(true, F.some(new WorldBinding.PlayerHp(hp, Option<uint>.None)), Option<System.Tpl<CarBinding, CarSprites, UnityEngine.Audio.AudioMixerGroup>>.None, new LevelNumber(1));
      PlayScreen.setCar(F.some(car));
      return car;
    }

    [Fact]
    public void hitEventFiresOnceACooldownExceptOnItsListedHp() {
      var car = carWithHp(4);
      // The car's hp of 4 is not listed, so the event may fire; hp 1 to 3 suppress it.
      var hit = add<UnityEventWithCooldownAndHp>(new GameObject("hit"), ("notOnHp", new[] { 1, 2, 3 }), ("evt", counting(out var n)));
      Engine.Run(2);
      hit.onEvent();
      Assert.Equal(1, n());
      Engine.Run(1);
      hit.onEvent();
      // One second later is still inside the cooldown.
      Assert.Equal(1, n());
      Engine.Run(0.6f);
      car.healthOpt.get.value = 2;
      hit.onEvent();
      Assert.Equal(1, n());
    }

    [Fact]
    public void carEventsFollowTheCarsHealthThroughTheirDelay() {
      var car = carWithHp(3);
      var go = new GameObject("events");
      var now = add<HpRecorder>(go);
      var later = add<HpRecorder>(go);
      var delayed = add<CarEventOnHpChangeDelayed>(go, ("events", new CarEventOnHpChange[] { later }), ("delaySeconds", 1f));
      add<CarEvents>(go, ("onHpChanged", new CarEventOnHpChange[] { now, delayed }));
      car.healthOpt.get.value = 2;
      // The recorder first sees the current hp of 3, then the change to 2.
      Assert.Equal(new uint[] { 3, 2 }, now.seen);
      Assert.Empty(later.seen);
      Engine.Run(1.1f);
      Assert.Equal(new uint[] { 3, 2 }, later.seen);

      // With no car on the play screen, hp changes no longer reach the events.
      PlayScreen.setCar(Option<BaseCar>.None);
      car.healthOpt.get.value = 1;
      Assert.Equal(new uint[] { 3, 2 }, now.seen);
    }

    [Fact]
    public void carUnlockPanelCountsDownWithItsPriceThenIsReady() {
      T part<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();
      var panel = add<CarUnlockBinding>(new GameObject("unlock"), ("carCooldownText", part<Text>("cooldown")),
        ("coinUnlockText", part<Text>("price")), ("newCarInTextField", part<Text>("new car in")),
        ("_watchVideo", part<UIClickForwarder>("video")), ("_buyWithCoins", part<UIClickForwarder>("coins")),
        ("_tapToUnlock", part<UIClickForwarder>("tap")), ("_nextUnlockableCar", part<CarSpritesDisplay>("next")),
        ("fingerPointer", new GameObject("finger").transform));
      var binding = carBinding(out _);
      binding.iapData.defaultLanguageListing.title = "Monster truck";
      var unlockedOn = RxRef.a(F.some(System.DateTime.Now.AddHours(2)));
      var ads = RxRef.a(true);
      new CarUnlockBinding.Init(panel, RxRef.a(F.some(new CarsSkinModel(binding))), unlockedOn, ads, d => (int) (d.seconds / 60));

      // Slightly under two hours remain when this is computed, so the time rounds down to 1 h 59
      // min. The price is 7199-odd seconds / 60 = 119.
      Assert.Equal("1 h 59 min", ((Text) get(panel, "carCooldownText")).text);
      Assert.Equal("119", ((Text) get(panel, "coinUnlockText")).text);
      // While counting down, coins and video are offered and tap-to-unlock is hidden. Once ready,
      // this flips.
      Assert.Equal(new[] { true, true, false }, new[] { "_buyWithCoins", "_watchVideo", "_tapToUnlock" }
        .Select(f => ((Component) get(panel, f)).gameObject.activeSelf));
      Assert.Equal("sprites(Clone)", ((Component) get(panel, "_nextUnlockableCar")).transform.GetChild(0).name);

      unlockedOn.value = F.some(System.DateTime.Now.AddSeconds(-1));
      Assert.Equal("READY!", ((Text) get(panel, "newCarInTextField")).text);
      Assert.Equal("Monster truck", ((Text) get(panel, "carCooldownText")).text);
      Assert.Equal(new[] { false, false, true }, new[] { "_buyWithCoins", "_watchVideo", "_tapToUnlock" }
        .Select(f => ((Component) get(panel, f)).gameObject.activeSelf));
    }

    [Fact]
    public void winningBoxGivesATrophyForTheTopThreeOnly() {
      var ts = trophies();
      // Places 1 to 3 get multipliers 3, 2 and 1. Place 4 and the out-of-range place 0 get
      // nothing.
      Assert.Equal(new[] { 3, 2, 1 }, new[] { 1, 2, 3 }.Select(p => ts.trophyByPlace(new FinishPlace(p)).get.multiplier));
      Assert.True(ts.trophyByPlace(new FinishPlace(4)).isNone);
      Assert.True(ts.trophyByPlace(new FinishPlace(0)).isNone);
    }
  }
}
