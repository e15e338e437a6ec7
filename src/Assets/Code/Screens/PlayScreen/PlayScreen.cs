using System.Collections.Generic;
using Assets.Code.Cars;
using Assets.Code.Models;
using Assets.Code.Screens.PlayScreen.Init;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.PlayScreen {
  public class PlayScreen {
    /// <summary>
    /// The running level, while the play screen is shown; None otherwise.
    /// </summary>
    public static Option<LevelInit> instance { get; private set; }

    static readonly List<Act<LevelInit>> waiting = new List<Act<LevelInit>>();

    /// <summary>
    /// Runs act with the level once the play screen has initialised it: at once if it has,
    /// else when it does.
    /// </summary>
    public static void onPlayScreenInitialized(Act<LevelInit> act) {
      if (instance.isSome) act(instance.get);
      else waiting.Add(act);
    }

    /// <summary>
    /// The play screen tells its level here when it is initialised, and None when it leaves.
    /// </summary>
    internal static void setInstance(Option<LevelInit> level) {
      instance = level;
      if (level.isNone) return;
      var acts = waiting.ToArray();
      waiting.Clear();
      foreach (var act in acts) act(level.get);
    }

    static readonly IRxRef<Option<BaseCar>> _rxCarInstance = RxRef.a(Option<BaseCar>.None);
    /// <summary>
    /// The car of the running level.
    /// </summary>
    public static IRxVal<Option<BaseCar>> rxCarInstance => _rxCarInstance;
    internal static void setCar(Option<BaseCar> car) => _rxCarInstance.value = car;

    /// <summary>
    /// Starts the play screen on a level of a world with the chosen car. The level tells when the
    /// car reaches the end (onFinished) and when the player goes back (onBack); leave ends it.
    /// </summary>
    public static LevelInit init(WorldBinding world, LevelNumber level, CarBinding car) {
      var levelInit = new GameObject("Play Screen").AddComponent<LevelInit>();
      levelInit.init(world, level, car);
      return levelInit;
    }
  }
}
