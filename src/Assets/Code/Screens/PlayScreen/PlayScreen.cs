using Assets.Code.Screens.PlayScreen.Init;
using com.beltelor.CalroRa.Functional;

namespace Assets.Code.Screens.PlayScreen {
  public class PlayScreen {
    /// <summary>The running level, while the play screen is shown; None otherwise.</summary>
    public static Option<LevelInit> instance { get; private set; }
  }
}
