using System.Collections.Generic;
using com.beltelor.GoogleAnalytics;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// A screen the player saw: a screen view in GA.
  /// </summary>
  public class AE_ScreenView : IConvertableToGAAppView, ICrunchyEvent {
    public readonly string screenName;

    public AE_ScreenView(string screenName) { this.screenName = screenName; }

    public GAAppView toGA() => new GAAppView(screenName);

    public CrunchyData crunchy => new CrunchyData("screen-view", new Dictionary<string, string> {
      { "name", screenName }
    });
  }
}
