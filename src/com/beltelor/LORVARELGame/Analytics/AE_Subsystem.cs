/*
 * Reports the outcome of a named subsystem (success, no source, error or mapper-none) as a
 * "subsystem" event with kind and name parameters.
 */
using System.Collections.Immutable;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_Subsystem : IAnalyticsEvent, ICrunchyEvent {
    public enum Kind : byte { Success, NoSource, Error, MapperNone }
    public readonly string name;
    public readonly Kind kind;

    public AE_Subsystem(string name, Kind kind) {
      this.name = name;
      this.kind = kind;
    }

    public static class Kind_ {
      /// <summary>
      /// Each kind is written with exactly its member name. A value outside the four falls through
      /// to F.matchErr.
      /// </summary>
      public static readonly Str<Kind> str = new Str.LambdaStr<Kind>(k => {
        switch (k) {
          case Kind.Success: return "Success";
          case Kind.NoSource: return "NoSource";
          case Kind.Error: return "Error";
          case Kind.MapperNone: return "MapperNone";
          default: return F.matchErr<string>("Kind", k.ToString());
        }
      });
    }

    public CrunchyData crunchy {
      get {
        return new CrunchyData("subsystem", ImmutableArray.Create(
          F.kv("kind", kind.s(Kind_.str)), F.kv("name", name)
        ));
      }
    }
  }
}
