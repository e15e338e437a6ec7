using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.GamePlugins;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using Code.LevelBlocks;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Code.Screens.PlayScreen.Init {
  public partial class LevelInit {
    public WorldBinding world { get; private set; }
    public LevelNumber levelNumber { get; private set; }
    public Option<BaseCar> car { get; private set; }
    /// <summary>
    /// The world part the loaded level names, if it names one.
    /// </summary>
    public Option<WorldBindingLevelPart> levelPart { get; private set; }
    public Option<LevelFinishedScreenBase> finishScreen { get; private set; }
    /// <summary>
    /// The mud on the screen, while the level's part has screen dirt.
    /// </summary>
    Option<ScreenDirtData.Init> screenDirt;

    readonly Subject<FinishPlace> _onFinished = new Subject<FinishPlace>();
    readonly Subject<Unit> _onBack = new Subject<Unit>();
    /// <summary>
    /// The car reached the level's end; the finish screen shows the place.
    /// </summary>
    public IObservable<FinishPlace> onFinished => _onFinished;
    /// <summary>
    /// The player went back; the level has left.
    /// </summary>
    public IObservable<Unit> onBack => _onBack;

    readonly List<string> scenes = new List<string>();
    float endX = float.PositiveInfinity;
    bool running;

    /// <summary>
    /// Loads the level's scene, or its blocks one after another, then starts the car.
    /// </summary>
    public void init(WorldBinding world, LevelNumber levelNumber, CarBinding carBinding) {
      this.world = world;
      this.levelNumber = levelNumber;
      StartCoroutine(load(carBinding));
    }

    IEnumerator load(CarBinding carBinding) {
      var blocks = new List<LevelBlockBinding>();
      foreach (var lb in world.levelsFromBlocks.value) {
        yield return loadScene(lb.worldDataScene.sceneName);
        foreach (var block in lb.levels[levelNumber.value - 1].blocks) {
          yield return loadScene(block.scene.sceneName);
          var binding = rootsOf(scenes.Last()).Select(go => go.GetComponentInChildren<LevelBlockBinding>()).FirstOrDefault(b => b);
          if (!binding) continue;
          // Each block starts where the one before ends.
          var shift = (blocks.Count > 0 ? blocks.Last().endPos.position - binding.startPos.position : Vector3.zero)
            + (Vector3) block.offset;
          foreach (var go in rootsOf(scenes.Last())) go.transform.position += shift;
          blocks.Add(binding);
        }
      }
      if (world.levelsFromBlocks.value.isNone) {
        yield return loadScene(world.getLevelLabel(levelNumber));
        blocks.AddRange(scenes.SelectMany(rootsOf).SelectMany(go => go.GetComponentsInChildren<LevelBlockBinding>()));
      }

      var partBinding = FindObjectOfType<LevelPartBinding>();
      levelPart = partBinding ? F.some(partBinding.levelPart) : Option<WorldBindingLevelPart>.None;
      if (blocks.Count > 0) endX = blocks.Max(b => b.endPos.position.x);

      var spawn = blocks.Count > 0 ? blocks[0].spawnPos.position : Vector3.zero;
      var newCar = Instantiate(world.carPhysics, new Vector3(spawn.x, spawn.y, world.carZ), Quaternion.identity);
      newCar.init(
        true, world.playerStartingHp,
        F.some(new System.Tpl<CarBinding, CarSprites, UnityEngine.Audio.AudioMixerGroup>(
          carBinding, carBinding.sprites, levelPart.fold((UnityEngine.Audio.AudioMixerGroup) null, lp => lp.carAudioGroup)
        )),
        levelNumber
      );
      car = F.some(newCar);
      screenDirt = levelPart.flatMap(lp => lp.screenDirtOpt.value).map(dirt => new ScreenDirtData.Init(dirt, newCar));
      placeCamera(true);
      running = true;
      PlayScreen.setCar(car);
      PlayScreen.setInstance(F.some(this));
    }

    IEnumerator loadScene(string name) {
      yield return SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
      scenes.Add(name);
    }

    static GameObject[] rootsOf(string scene) => SceneManager.GetSceneByName(scene).GetRootGameObjects();

    void FixedUpdate() {
      if (!running) return;
      var carBody = car.get;
      // A car at the end finishes without being driven, so no force of this step moves it on.
      if (carBody.transform.position.x >= endX) finish();
      else carBody.updatePhysics(heldDriveMode(), 0);
    }

    /// <summary>
    /// Right or up drives forward, left or down backward.
    /// </summary>
    static BaseCar.DriveMode heldDriveMode() =>
      Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.UpArrow) ? BaseCar.DriveMode.AccelerateForward
      : Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.DownArrow) ? BaseCar.DriveMode.AccelerateBackward
      : BaseCar.DriveMode.None;

    void Update() {
      if (Input.GetKey(KeyCode.Escape) && car.isSome) {
        leave();
        _onBack.push(F.unit);
      }
    }

    /// <summary>
    /// With no one to race against, the player finishes first.
    /// </summary>
    void finish() {
      running = false;
      car.get.body.velocity = Vector2.zero;
      var place = new FinishPlace(1);
      if (world.finishScreenPrefab) {
        var screen = Instantiate(world.finishScreenPrefab);
        screen.show(place);
        finishScreen = F.some(screen);
      }
      _onFinished.push(place);
    }

    /// <summary>
    /// Unloads the level and ends the play screen.
    /// </summary>
    public void leave() {
      running = false;
      foreach (var s in scenes) SceneManager.UnloadSceneAsync(s);
      scenes.Clear();
      foreach (var c in car) Destroy(c.gameObject);
      foreach (var dirt in screenDirt) dirt.Dispose();
      foreach (var s in finishScreen) Destroy(s.gameObject);
      car = Option<BaseCar>.None;
      finishScreen = Option<LevelFinishedScreenBase>.None;
      PlayScreen.setCar(car);
      PlayScreen.setInstance(Option<LevelInit>.None);
      Destroy(gameObject);
    }
  }
}
