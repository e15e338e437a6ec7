using com.beltelor.CalroRa.Functional;

namespace Assets.Code.Screens.Events {
  /// <summary>
  /// What a screen asks of the main controller, which picks the next screen.
  /// </summary>
  public abstract class ScreenEvent { }

  public class ScreenEventBackClicked : ScreenEvent {
    public static readonly ScreenEventBackClicked default_ = new ScreenEventBackClicked();
    ScreenEventBackClicked() { }
  }

  /// <summary>
  /// Opens the more-games screen, on one game when it names one.
  /// </summary>
  public class ScreenEventMoreGamesClicked : ScreenEvent {
    public ScreenEventMoreGamesClicked(IScreen from, Option<XPromoGameData> game) { }

    public class XPromoGameData { }
  }

  /// <summary>
  /// The finished-all-levels screen's continue.
  /// </summary>
  public class ScreenEventFinishedAllLevelsContinue : ScreenEvent {
    public static readonly ScreenEventFinishedAllLevelsContinue default_ = new ScreenEventFinishedAllLevelsContinue();
    ScreenEventFinishedAllLevelsContinue() { }
  }
}
