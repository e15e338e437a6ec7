/*
 * Reports a config loader step as a "config" event carrying the kind and the config name. Steps
 * range from fetch start, through initialisation from network, cache or defaults, to failure.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_Loader_Config : IAnalyticsEvent, ICrunchyEvent {
    public enum Kind : byte { FetchStart, FetchFailed, InitFromNet, InitFromCache, InitFromDefaults, InitFail }
    public readonly Kind kind;
    public readonly string name;

    public AE_Loader_Config(Kind kind, string name) {
      this.kind = kind;
      this.name = name;
    }

    public static class Kind_ {
      /// <summary>
      /// The reported strings, not the enum names, are what gets sent. InitFromNet, InitFromCache
      /// and InitFromDefaults go out as "InitNet", "InitCache" and "InitDefault". Renaming members
      /// therefore leaves the output unchanged, while editing these strings changes it.
      /// </summary>
      public static readonly Str<Kind> str = new Str.LambdaStr<Kind>(k => {
        switch (k) {
            case Kind.FetchStart: return "FetchStart";
            case Kind.FetchFailed: return "FetchFailed";
            case Kind.InitFromNet: return "InitNet";
            case Kind.InitFromCache: return "InitCache";
            case Kind.InitFromDefaults: return "InitDefault";
            case Kind.InitFail: return "InitFail";
          default: return F.matchErr<string>("Kind", k.ToString());
        }
      });
    }

    public CrunchyData crunchy {
      get {
        return new CrunchyData("config", new Dictionary<string, string> {
          { "kind", kind.s(Kind_.str) },
          { "name", name },
        });
      }
    }
  }
}
