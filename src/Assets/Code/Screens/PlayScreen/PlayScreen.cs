using System.Collections.Generic;
using Assets.Code.Screens.PlayScreen.Init;
using com.beltelor.CalroRa.Functional;

namespace Assets.Code.Screens.PlayScreen {
  public class PlayScreen {
    /// <summary>The running level, while the play screen is shown; None otherwise.</summary>
    public static Option<LevelInit> instance { get; private set; }

    static readonly List<Act<LevelInit>> waiting = new List<Act<LevelInit>>();

    /// <summary>Runs act with the level once the play screen has initialised it: at once if it has,
    /// else when it does.</summary>
    public static void onPlayScreenInitialized(Act<LevelInit> act) {
      if (instance.isSome) act(instance.get);
      else waiting.Add(act);
    }

    /// <summary>The play screen tells its level here when it is initialised, and None when it leaves.</summary>
    internal static void setInstance(Option<LevelInit> level) {
      instance = level;
      if (level.isNone) return;
      var acts = waiting.ToArray();
      waiting.Clear();
      foreach (var act in acts) act(level.get);
    }
  }
}
