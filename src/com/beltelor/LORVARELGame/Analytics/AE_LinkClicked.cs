using System.Collections.Immutable;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// The player opened an outside link (a store page, a social page).
  /// </summary>
  public class AE_LinkClicked : IAnalyticsEvent, ICrunchyEvent {
    public readonly string url;
    public AE_LinkClicked(string url) { this.url = url; }
    public CrunchyData crunchy => new CrunchyData("link-clicked", ImmutableArray.Create(F.kv("url", url)));
  }
}
