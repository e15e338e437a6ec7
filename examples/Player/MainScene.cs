using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.LevelFinish;
using Assets.Code.Screens.MoreGames;
using Assets.Code.Screens.Unlock;
using Assets.Code.UI;
using Code.LevelBlocks;
using Code.Screens.Forwarded;
using com.beltelor.CalroRa.Components;
using com.beltelor.LORVARELGame.Components.AdditionalButtonsPanel;
using com.beltelor.LORVARELGame.Components.OfferwallButtonPositions;
using com.beltelor.LORVARELGame.Purchases;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player {
  public static partial class Scenes {
    static readonly Sprite blank = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);

    /// <summary>
    /// The main scene: its canvases and cameras, the screens, and the game data of the flavor with
    /// two worlds of one level each; each level's scene is one block from x 0 to 20.
    /// </summary>
    public static Main buildMain() {
      new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
      var canvas = ui("Canvas", null).AddComponent<Canvas>();
      var foreground = ui("Canvas Foreground", null).AddComponent<Canvas>();
      foreground.sortingOrder = 10;
      var t = canvas.transform;
      var data = gameData();
      foreach (var world in data.worlds)
      foreach (var level in world.getAllSceneNames()) SceneManager.Register(level, levelBlock);
      GameObject obj(string name) => new GameObject(name);
      AudioSource audio(string name) => obj(name).AddComponent<AudioSource>();
      var start = startScreen(t);
      var carSelect = data is DataForGameTypePony ? ui<CarSelectScreenPony>("Car Select", t, scrolling) : null;
      var carSelectPlay = button("Go", carSelect ? carSelect.transform : t);
      carSelectPlay.gameObject.SetActive(carSelect);
      if (carSelect) carSelect.gameObject.SetActive(false);
      return build<Main>(obj("Main"),
        ("gameData", data), ("canvas", canvas), ("canvasForeground", foreground),
        ("canvasCamera", obj("Canvas Camera").AddComponent<Camera>()),
        ("screens", new MainScreens {
          start = start, worldSelect = worldSelect(t), about = about(t),
          noAds = ui<NoAdsScreen>("No Ads", t, s => new (string, object)[] {
            ("buy", button("Buy No Ads", s)), ("close", button("Close No Ads", s)) }),
          carSelect = carSelect, aboutButton = button("About", start.transform), noAdsButton = button("No Ads", start.transform),
          carSelectPlay = carSelectPlay
        }),
        ("rateUs", ui<RateUs>("Rate Us", foreground.transform, s => new (string, object)[] {
          ("rate", button("Rate", s)), ("later", button("Later", s)), ("never", button("Never", s)) })),
        ("background", obj("Background")), ("menuTerrain", obj("Menu Terrain")), ("backgroundAudio", audio("Music")),
        ("gyroBackgroundParent", obj("Gyro Background").transform),
        ("additionalButtonsPanel", ui("Additional Buttons", t).AddComponent<AdditionalButtonsPanel>()),
        ("offerwallButtonPositions", obj("Offerwall Positions").AddComponent<OfferwallButtonPositions>()),
        ("coinCollectSound", clip("coin")), ("splashGo", Engine.NewPrefab("Splash")), ("smokeGo", Engine.NewPrefab("Smoke")),
        ("audioBinding", audio("Sounds")));
    }

    static AudioClip clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    /// <summary>
    /// A level's one block: start, end and spawn point.
    /// </summary>
    static void levelBlock() {
      var go = new GameObject("Level Block");
      Transform at(string name, float x, float y) {
        var p = new GameObject(name).transform;
        p.SetParent(go.transform, false);
        p.position = new Vector3(x, y);
        return p;
      }
      build<LevelBlockBinding>(go, ("startPos", at("Start", 0, 0)), ("endPos", at("End", 20, 0)), ("spawnPos", at("Spawn", 0, 1)));
    }

    /// <summary>
    /// The flavor's game data: GAME_FLAVOR picks it as the build would.
    /// </summary>
    static DataForGameType gameData() {
      var cars = Enumerable.Range(1, 2).Select(i => build<CarBinding>(Engine.NewPrefab($"Car {i}"),
        ("sprites", Engine.NewPrefab($"Car {i} Sprites").AddComponent<CarSprites>()),
        ("iapData", new IAP { androidSku = $"car_{i}" }))).ToArray();
      var worlds = new[] { "Desert", "Forest" }.Select((prefix, i) => {
        var physics = Engine.NewPrefab($"{prefix} Car");
        return build<WorldBinding>(new GameObject(prefix), ("_prefix", prefix), ("_numberOfLevels", 1),
          ("_cars", cars), ("carPhysics", build<BaseCar>(physics, ("_body", physics.AddComponent<Rigidbody2D>()))),
          ("finishScreenPrefab", finishScreen()), ("iapData", new IAP { androidSku = $"world_{i + 1}" }));
      }).ToArray();
      var more = Engine.NewPrefab("More Games Screen");
      var finished = Engine.NewPrefab("Finished All Levels");
      var fields = new List<(string, object)> {
        ("worlds", worlds), ("backgroundAudio", clip("music")),
        ("gamePrefabs", build<GamePrefabs>(new GameObject("Game Prefabs"), ("dialogPrefab", dialog()))),
        ("availableCarGroups", new[] { (CarsGroup) value(typeof(CarsGroup), ("_cars", cars)) }),
        ("tryMoreGamesLORVARELModule", value(typeof(TryMoreGamesLORVARELModule),
          ("moreGamesScreen", moreGamesScreen(more.transform)),
          ("finishedAllLevelsScreen", build<FinishedAllLevelsScreen>(finished, ("_continue", button("Continue", finished.transform))))))
      };
      var go = new GameObject("Game Data");
      switch (FKRsGeneratedBuildInfo.flavor) {
        case GameFlavor.Advanced:
          return build<DataForGameTypeAdvanced>(go, fields.Append(("refillFuel", new IAP { androidSku = "refill_fuel" })).ToArray());
        case GameFlavor.NonFkrs:
          return build<DataForGameTypePony>(go, fields.ToArray());
        default:
          var coins = (IAPWithAmountAndExtraAmount) value(typeof(IAPWithAmountAndExtraAmount), ("androidSku", "coins_1"));
          return build<DataForGameTypeFKR>(go, fields.Append(("_currencyModule",
            value(typeof(CurrencyModule), ("_buyCoins", new List<IAPWithAmountAndExtraAmount> { coins })))).ToArray());
      }
    }

    /// <summary>
    /// The dialog prefab: its text, an input field and two buttons with their labels.
    /// </summary>
    static DialogBinding dialog() {
      var t = Engine.NewPrefab("Dialog").transform;
      DialogButtonBinding dialogButton(string name) => ui<DialogButtonBinding>(name, t, b => new (string, object)[] {
        ("label", text($"{name} Label", b)), ("background", image($"{name} Background", b)) });
      return build<DialogBinding>(t.gameObject, ("text", text("Dialog Text", t)),
        ("input", ui("Dialog Input", t).AddComponent<InputField>()),
        ("buttons", new[] { dialogButton("Dialog Button 1"), dialogButton("Dialog Button 2") }));
    }

    static LevelFinishedScreenBase finishScreen() {
      var go = Engine.NewPrefab("Finish Screen");
      object trophy(int multiplier) => value(typeof(WinningBoxRc.TrophyData),
        ("_trophySprite", blank), ("_multiplierSprite", blank), ("_multiplier", multiplier));
      var box = ui<WinningBoxRc>("Winning Box", go.transform, b => new (string, object)[] {
        ("placeText", text("Place", b)), ("placeTrophy", image("Trophy", b)),
        ("_trophies", value(typeof(WinningBoxRc.Trophies), ("_first", trophy(3)), ("_second", trophy(2)), ("_third", trophy(1)))) });
      var winnings = ui("Winnings", go.transform).AddComponent<WinningsBox>();
      winnings.gameObject.SetActive(false);
      return build<LevelFinishedScreenBase>(go, ("winningBox", box), ("winningsBox", winnings));
    }

    static StartScreen startScreen(Transform parent) => ui<StartScreen>("Start Screen", parent, s => {
      var promo = ui("Promo Games", s).transform;
      return new (string, object)[] {
        ("_start", button("Play", s)), ("_startImage", image("Play Image", s)),
        ("lorvarelXPromo", button("More Games", s)),
        ("_settings", ui("Settings", s).transform), ("promoGamePlacesParent", promo), ("_socialPrefab", social()),
        ("promoGamePlaces", new List<GamePlaceBinding> { gamePlace(promo), gamePlace(promo) }),
        ("_xpromoBackgroundBanner", image("Promo Banner", s))
      };
    });

    static SocialBinding social() {
      var prefab = Engine.NewPrefab("Social");
      var t = prefab.transform;
      var panel = ui("Social Panel", t);
      return build<SocialBinding>(prefab, ("toggle", button("Social", t)), ("panel", panel),
        ("links", new[] { new SocialBinding.Link { button = button("Social Link", panel.transform), url = "https://social.example/kids-racing" } }));
    }

    static WorldSelectScreen worldSelect(Transform parent) => ui<WorldSelectScreen>("World Select", parent, s => new (string, object)[] {
      ("grid", ui("Worlds", s)), ("button", ui<WorldButton>("World", s, b => new (string, object)[] {
        ("label", text("World Number", b)), ("locked", ui("World Locked", b)) })),
      ("noAdsObjectsToDisable", new GameObject[0]), ("buyAll", button("Buy All", s))
    }.Concat(scrolling(s)).ToArray());

    static AboutScreen about(Transform parent) => ui<AboutScreen>("About", parent, s => new (string, object)[] {
      ("close", button("Close About", s)), ("termsOfService", button("Terms", s)), ("privacyPolicy", button("Privacy", s)),
      ("dataCollection", ui<DataCollectionToggle>("Data Collection", s, d => new (string, object)[] {
        ("toggle", button("Data Collection Toggle", d)), ("checkmark", ui("Data Collection Check", d)) }))
    });

    static LORVARELMoreGamesScreen moreGamesScreen(Transform s) => build<LORVARELMoreGamesScreen>(s.gameObject, new (string, object)[] {
      ("back", button("Back", s)), ("grid", ui("Games", s).transform),
      ("placeTemplate", gamePlace(s))
    }.Concat(scrolling(s)).ToArray());

    /// <summary>
    /// A place for a promoted game: its button, logo and new badge.
    /// </summary>
    static GamePlaceBinding gamePlace(Transform parent) =>
      ui<GamePlaceBinding>("Game", parent, p => new (string, object)[] {
        ("button", button("Game Button", p)), ("logo", image("Game Logo", p)), ("newBadge", ui("New", p)) });

    static (string, object)[] scrolling(Transform s) {
      var viewport = ui("Viewport", s);
      return new (string, object)[] {
        ("controllerScrolling", ui("Scrolling", s).AddComponent<ControllerScrollingGameObject>()),
        ("customScrollRect", build<CustomScrollRect>(ui("Scroll", s), ("content", ui("Content", viewport.transform).transform), ("viewport", viewport.transform)))
      };
    }

    /// <summary>
    /// A UI object with the component, its parts made under it.
    /// </summary>
    static T ui<T>(string name, Transform parent, System.Func<Transform, (string, object)[]> fields) where T : Component {
      var go = ui(name, parent);
      return build<T>(go, fields(go.transform));
    }
  }
}
