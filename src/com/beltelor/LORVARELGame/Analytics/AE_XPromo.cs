/*
 * Holds the two cross-promotion analytics events. AE_XPromo_ListingOpened records the screen the
 * listing was opened from and whether it was opened normally or through a link, reported as
 * "xpromo-listing". AE_XPromo_Game records opening a promoted game or pressing its install button,
 * reported as "xpromo-game" with the game's package name.
 */
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_XPromo_ListingOpened : IAnalyticsEvent, ICrunchyEvent {
    public enum Kind : byte { Normal, Link }
    public readonly string openedFromScreenName;
    public readonly Kind kind;

    public AE_XPromo_ListingOpened(string openedFromScreenName, Kind kind) {
      this.openedFromScreenName = openedFromScreenName;
      this.kind = kind;
    }

    public static class Kind_ {
      public static readonly Str<Kind> str = new Str.LambdaStr<Kind>(k => {
        switch (k) {
          case Kind.Normal: return "Normal";
          case Kind.Link: return "Link";
          default: return F.matchErr<string>("Kind", k.ToString());
        }
      });
    }

    public CrunchyData crunchy {
      get {
        // Parameters are an ordered array of pairs rather than a dictionary, with "from" before
        // "kind".
        return new CrunchyData("xpromo-listing", ImmutableArray.Create(
          F.kv("from", openedFromScreenName), F.kv("kind", kind.s(Kind_.str))
        ));
      }
    }
  }

  public class AE_XPromo_Game : IAnalyticsEvent, ICrunchyEvent {
    public enum Kind : byte { Opened, ClickedInstall }
    public readonly Kind kind;

    public readonly string gamePackageName;

    public AE_XPromo_Game(Kind kind, string gamePackageName) {
      this.kind = kind;
      this.gamePackageName = gamePackageName;
    }

    public static class Kind_ {
      /// <summary>
      /// ClickedInstall is reported as "InstallBtn" rather than its member name. Unknown values go
      /// to F.matchErr.
      /// </summary>
      public static readonly Str<Kind> str = new Str.LambdaStr<Kind>(k => {
        switch (k) {
          case Kind.Opened: return "Opened";
          case Kind.ClickedInstall: return "InstallBtn";
          default: return F.matchErr<string>("Kind", k.ToString());
        }
      });
    }

    public CrunchyData crunchy {
      get {
        return new CrunchyData("xpromo-game", ImmutableArray.Create(
          F.kv("kind", kind.s(Kind_.str)), F.kv("game", gamePackageName)
        ));
      }
    }
  }
}
