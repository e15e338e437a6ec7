using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.MoreGames;
using Code.LevelBlocks;
using Code.Screens.Forwarded;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Utilities;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using Server;
using Sdk;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests {
  public class ControllersTests : EngineTest {
    readonly Reports analytics = new Reports();
    bool has(string subsystem) { lock (analytics.events) return analytics.events.OfType<AE_Subsystem>().Any(e => e.name == subsystem); }
    /// <summary>
    /// The served configs are copied to a temp directory so adsIn can rewrite them without touching
    /// the shipped files.
    /// </summary>
    readonly string configs = Directory.CreateTempSubdirectory().FullName;
    Main main;

    public ControllersTests() {
      Application.platform = RuntimePlatform.Android;
      Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
      AdSdk.showSeconds = 1;
      foreach (var f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Server", "configs")))
        File.Copy(f, Path.Combine(configs, Path.GetFileName(f)));
    }

    public override void Dispose() {
      // Static engine and game state is reset so the next test starts from a clean main scene.
      Environment.SetEnvironmentVariable("GAME_FLAVOR", null);
      _server?.Dispose();
      Application.platform = RuntimePlatform.LinuxPlayer;
      Input.held.Clear();
      AudioListener.volume = 1;
      Assets.Code.Screens.PlayScreen.PlayScreen.setInstance(Option<Assets.Code.Screens.PlayScreen.Init.LevelInit>.None);
      Assets.Code.Screens.PlayScreen.PlayScreen.setCar(Option<BaseCar>.None);
      base.Dispose();
    }

    /// <summary>
    /// A component whose object fields are filled with new children, as a scene would hold them.
    /// </summary>
    static Component auto(Type t, string name, Transform parent, params (string, object)[] given) {
      // Each object gets a RectTransform, as UI objects in a scene have.
      var go = new GameObject(name, typeof(RectTransform));
      go.transform.SetParent(parent, false);
      var fields = given.ToList();
      // Base types are walked up to the engine's own assembly, so only the game's fields are
      // filled.
      for (var ty = t; ty.Assembly != typeof(Component).Assembly; ty = ty.BaseType)
        foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
          var ft = f.FieldType;
          // Given values win. Only fields the engine would serialize (public or marked
          // SerializeField) are filled.
          if (fields.Any(g => g.Item1 == f.Name) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
          if (ft == typeof(GameObject) || ft == typeof(Transform) || ft == typeof(RectTransform)) {
            var c = new GameObject(f.Name, typeof(RectTransform));
            c.transform.SetParent(go.transform, false);
            fields.Add((f.Name, ft == typeof(GameObject) ? (object) c : c.transform));
          }
          else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && parent?.name != ft.Name)
            fields.Add((f.Name, auto(ft, f.Name, go.transform)));
        }
      // The generic add helper is called through reflection because the type is only known at run
      // time.
      var add = typeof(EngineTest).GetMethod("add", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(t);
      return (Component) add.Invoke(null, new object[] { go, fields.ToArray() });
    }
    static T auto<T>(string name, Transform parent = null, params (string, object)[] given) where T : Component =>
      (T) auto(typeof(T), name, parent, given);

    /// <summary>
    /// Several objects can share a name, so the last active one is taken.
    /// </summary>
    static GameObject find(string name) =>
      Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Last(g => g.name == name && g.activeInHierarchy);
    static void click(string name) => click(find(name));
    static bool shown(Component screen) => screen.gameObject.activeInHierarchy;

    static void runUntil(Func<bool> done) {
      // Up to 500 frames with 5 ms sleeps, giving the background fetches real time to finish.
      for (var i = 0; i < 500 && !done(); i++) { frames(1); Thread.Sleep(5); }
      Assert.True(done());
    }

    /// <summary>
    /// The main scene of a flavor with one world of one level, and the loader's part up to InitializationController.
    /// </summary>
    void start(GameFlavor flavor) {
      Environment.SetEnvironmentVariable("GAME_FLAVOR", flavor.ToString());
      var blockUI = Engine.NewPrefab("LORVARELGame BlockUI");
      var ui = add<LORVARELGameBlockUI>(blockUI, ("spinner", new GameObject("spinner")));
      Resources.register("LORVARELGame BlockUI", () => ui);
      // Loading the level builds one block that starts at x 0 and ends at x 20.
      SceneManager.Register("Desert Level 1", () => {
        var go = new GameObject("block");
        Transform at(string n, float x) { var t = new GameObject(n).transform; t.SetParent(go.transform); t.position = new Vector3(x, 1); return t; }
        add<LevelBlockBinding>(go, ("startPos", at("start", 0)), ("endPos", at("end", 20)), ("spawnPos", at("spawn", 0)));
      });
      var carGo = Engine.NewPrefab("car");
      var car = add<CarBinding>(Engine.NewPrefab("car binding"), ("sprites", add<CarSprites>(Engine.NewPrefab("sprites"))));
      var world = add<WorldBinding>(new GameObject("Desert"), ("_prefix", "Desert"), ("_cars", new[] { car }),
        ("carPhysics", add<BaseCar>(carGo, ("_body", carGo.AddComponent<Rigidbody2D>()))),
        ("_numberOfLevels", 1), ("finishScreenPrefab", auto<LevelFinishedScreenBase>("finish", Engine.NewPrefab("f").transform)));

      var root = new GameObject("main", typeof(Canvas)).transform;
      var more = ScriptableObject.CreateInstance<TryMoreGamesLORVARELModule>();
      set(more, "moreGamesScreen", auto<LORVARELMoreGamesScreen>("more", Engine.NewPrefab("m").transform));
      set(more, "finishedAllLevelsScreen", auto<FinishedAllLevelsScreen>("all done", Engine.NewPrefab("a").transform));
      var d = Engine.NewPrefab("dialog");
      var dialog = add<DialogBinding>(d, ("text", auto<Text>("text", d.transform)), ("input", auto<InputField>("input", d.transform)),
        ("buttons", new[] { auto<DialogButtonBinding>("first", d.transform), auto<DialogButtonBinding>("second", d.transform) }));
      var prefabs = new GamePrefabs { dialogPrefab = dialog };
      (string, object)[] common = { ("worlds", new[] { world }), ("gamePrefabs", prefabs), ("tryMoreGamesLORVARELModule", more),
        ("backgroundAudio", AudioClip.Create("music", 100, 1, 100, false)) };
      // Only the Fkrs flavor's data also takes a currency module.
      var data = flavor == GameFlavor.Fkrs ? add<DataForGameTypeFKR>(new GameObject("data"),
          common.Append(("_currencyModule", ScriptableObject.CreateInstance<CurrencyModule>())).ToArray())
        : flavor == GameFlavor.Advanced ? (DataForGameType) add<DataForGameTypeAdvanced>(new GameObject("data"), common)
        : add<DataForGameTypePony>(new GameObject("data"), common);

      var noAdsButton = auto<UIClickForwarder>("No Ads", root);
      var screens = new MainScreens {
        start = auto<StartScreen>("start", root), about = auto<AboutScreen>("about", root), noAds = auto<NoAdsScreen>("noAds", root),
        worldSelect = auto<WorldSelectScreen>("worldSelect", root, ("noAdsObjectsToDisable", new[] { noAdsButton.gameObject })),
        carSelect = auto<CarSelectScreenPony>("carSelect", root), aboutButton = auto<UIClickForwarder>("About", root),
        noAdsButton = noAdsButton
      };
      // Parented under the car select screen, so it can only be made once that screen exists.
      screens.carSelectPlay = auto<UIClickForwarder>("Go", screens.carSelect.transform);
      main = add<Main>(new GameObject("Main"), ("gameData", data), ("screens", screens), ("canvas", root.GetComponent<Canvas>()),
        ("canvasForeground", root.GetComponent<Canvas>()), ("rateUs", auto<RateUs>("rate", root)),
        ("background", new GameObject("bg")), ("menuTerrain", new GameObject("terrain")),
        ("backgroundAudio", new GameObject("music").AddComponent<AudioSource>()));

      var log = new UnityLog();
      Option<LORVARELConfigFetcherUrls> url(string file) =>
        F.some(new LORVARELConfigFetcherUrls(ImmutableArray.Create(new Url(server.url + file)), false));
      var fetch = LORVARELGameLoader.startFetchConfigs(Duration.fromSeconds(5), F.none<GeocodeResult>(), new Age(7),
        new ImmediateConfigsData<ImmediateConfigData>(
          F.some(new ImmediateConfigData("game-common", url("game-common.json").get, new CfgVer("game-common-1"))),
          F.none<ImmediateConfigData>()),
        url("lorvarel-game.json").get, url("xpromo.json"), analytics, log);
      // The common config must be fetched before the configs can be parsed.
      runUntil(() => fetch.gameCommon.get.fetched.value.isSome);
      var game = flavor == GameFlavor.Fkrs ? DefaultGameConfigs.fkrs(F.none<float>(), F.none<ImmutableArray<uint>>())
        : flavor == GameFlavor.Advanced ? DefaultGameConfigs.advanced : (IImmediateConfig) NoGameSpecificConfig.instance;
      var stage = fetch.parseConfigs<GameConfigCommon, IImmediateConfig>(
        "no_ads", Config.configPathedParser("game", GameConfigCommon.parser), DefaultGameConfigs.common,
        Config.constantParser(game), game,
        "com.example.game", analytics, log, F.none<com.beltelor.LORVARELGame.FallbackAds.FallbackAdsCfg>(), new Timing(_ => { }));
      stage.lorvarelCfgSubsystem.tryInit();
      var done = false;
      // Any logged exception is rethrown so it fails the test.
      Application.logMessageReceived += (m, st, type) => { if (type == LogType.Exception) throw new Exception(m); };
      // Sets done once initialization has run to its end.
      System.Collections.IEnumerator run(System.Collections.IEnumerator init) { yield return init; done = true; }
      ASync.StartCoroutine(run(InitializationController.init(
        new StageReporting<InitStageName>(_ => { }, _ => { }), main, stage, analytics, LORVARELAnalyticsSettings.instance,
        F.lazy(() => (Assets.Code.Ads.GreedyGame.GreedyGameInstance) null), new Timing(_ => { }), log, null,
        new ControllerMouseCursor.Init(auto<ControllerMouseCursor>("cursor"), RxRef.a(root.GetComponent<Canvas>()), 0),
        RxRef.a(false), new Age(7), Gender.Boy, () => false)));
      runUntil(() => done);
    }

    StandInServer _server;
    /// <summary>
    /// Created on first use, from the directory of configs copied for this test.
    /// </summary>
    StandInServer server => _server ??= new StandInServer(configs);

    [Fact]
    public void eachFlavorsControllerReachesItsStartScreenWithTheMenuMusic() {
      foreach (var flavor in new[] { GameFlavor.Fkrs, GameFlavor.NonFkrs, GameFlavor.Advanced }) {
        // Each flavor starts from a freshly reset engine.
        Engine.Reset();
        start(flavor);
        Assert.True(shown(main.screens.start));
        Assert.False(shown(main.screens.worldSelect));
        Assert.True(main.backgroundAudio.isPlaying);
      }
    }
  
    /// <summary>
    /// The served ads config with only these networks, for interstitials only.
    /// </summary>
    void adsIn(params string[] networks) {
      var cfg = JsonNode.Parse(File.ReadAllText(Path.Combine(configs, "lorvarel-game.json")));
      foreach (var (key, _) in cfg["ads"].AsObject().ToList())
        if (cfg["ads"][key] is JsonArray) cfg["ads"][key] = new JsonArray();
      cfg["ads"]["interstitial"] = new JsonArray(networks.Select(n => (JsonNode) n).ToArray());
      File.WriteAllText(Path.Combine(configs, "lorvarel-game.json"), cfg.ToJsonString());
    }

    [Fact]
    public void startWorldSelectPlayFinishShowsAnInterstitialThatMutesAndBlocksThenBackShowsAllLevelsFinished() {
      adsIn("test-network");
      start(GameFlavor.Fkrs);
      click("_start");
      Assert.True(shown(main.screens.worldSelect));
      // The ads subsystem is not reported yet at world select; it starts after a level begins.
      Assert.False(has("LORVARELAds"));

      click("button(Clone)");
      runUntil(() => Assets.Code.Screens.PlayScreen.PlayScreen.instance.isSome);
      // Starting the level hides world select and stops the menu music.
      Assert.False(shown(main.screens.worldSelect) || main.backgroundAudio.isPlaying);
      runUntil(() => has("LORVARELAds"));
      Engine.Run(1);

      // Holding the right arrow drives the car to the level's end at x 20.
      Input.held.Add(KeyCode.RightArrow);
      runUntil(() => Assets.Code.Screens.PlayScreen.PlayScreen.instance.get.finishScreen.isSome);
      frames(3);
      // A shown interstitial lowers the volume and puts up the block UI. After 1.5 s, past the
      // ad's 1 s, both are undone.
      Assert.True(AudioListener.volume < 1);
      Assert.NotNull(GameObject.Find("LORVARELGame BlockUI(Clone)"));
      Engine.Run(1.5f);
      Assert.Equal(1f, AudioListener.volume);
      Assert.Null(GameObject.Find("LORVARELGame BlockUI(Clone)"));

      Input.held.Add(KeyCode.Escape);
      frames(2);
      Input.held.Clear();
      // The game's one level was its last unfinished one.
      Assert.True(find("all done(Clone)").activeInHierarchy && main.backgroundAudio.isPlaying);
      click("_continue");
      Assert.True(shown(main.screens.worldSelect));
      frames(2);
      click("About");
      Assert.True(shown(main.screens.about));
      click("close");
      Assert.True(shown(main.screens.worldSelect));
      Input.held.Add(KeyCode.Escape);
      frames(1);
      Assert.True(shown(main.screens.start));
    }

    [Fact]
    public void aWorldOpensOnceTheOneBeforeIsFinishedOrWhileTheFullGameIsBought() {
      WorldBinding world(string prefix) =>
        add<WorldBinding>(new GameObject(prefix), ("_prefix", prefix), ("_numberOfLevels", 1));
      var worldsData = new[] { world("A"), world("B"), world("C") };
      var data = add<DataForGameTypePony>(new GameObject("data"), ("worlds", worldsData));
      var mi = new ModelsInitPart(data, null, RxRef.a(false), null, null);
      var bought = RxRef.a(false);
      var worlds = mi.worlds(bought);
      bool[] open() => worlds.Select(w => w.unlocked.value).ToArray();
      // Only the first world is open at first. Buying the full game opens all of them, and that is
      // undone when the purchase goes.
      Assert.Equal(new[] { true, false, false }, open());
      bought.value = true;
      Assert.Equal(new[] { true, true, true }, open());
      bought.value = false;
      // Finishing A's only level opens B but not C, and C's level is still unfinished.
      mi.levelFinished(worlds[0], new Assets.Code.Models.LevelNumber(1));
      Assert.Equal(new[] { true, true, false }, open());
      Assert.False(mi.allLevelsFinished);
    }

    [Fact]
    public void withNoAdNetworkTheAdsSuicideAndTheNoAdsButtonGoes() {
      adsIn();
      start(GameFlavor.Fkrs);
      click("No Ads");
      click("buy");
      Assert.True(shown(main.screens.noAds));
      click("close");
      // Closing the no-ads screen leaves the No Ads button in place.
      Assert.True(find("No Ads").activeSelf);
      click("_start");
      click("button(Clone)");
      // With no network configured, the ads give up once a level starts, and the No Ads button is
      // hidden.
      runUntil(() => !main.screens.noAdsButton.gameObject.activeSelf);
    }

    [Fact]
    public void theConsolesChainedDialogRunsThroughItsFiveStepsByClicks() {
      start(GameFlavor.NonFkrs);
      DConsole.instance.show();
      // Earlier tests' games registered theirs too; this game's came last.
      DConsole.instance.commands.Last(c => c.ToString() == "DialogFactory/Chained dialog").invoke();
      DialogBinding open() => Object.FindObjectsOfType<DialogBinding>().Single(d => d.gameObject.activeInHierarchy);
      // Each of steps 1 to 4 is advanced by the second button. Step 5 shows the text typed before
      // it.
      foreach (var step in new[] { "Step 1", "Step 2", "Step 3", "Step 4" }) {
        Assert.Equal(step, open().text.text);
        open().input.text = "typed";
        click(open().buttons[1].gameObject);
      }
      Assert.Equal("Step 5\n\ntyped", open().text.text);
    }
  }
}
