using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class AnyExts {
    /// <summary>
    /// Runs the block; gives a value from statements where an expression is needed.
    /// </summary>
    public static A locally<A>(Fn<A> block) => block();

    /// <summary>
    /// Drops the value: it was got for what getting it does.
    /// </summary>
    public static void forSideEffects<A>(this A a) { }
  }

  public static partial class StringExts {
    public static Either<string, int> parseInt(this string s) =>
      int.TryParse(s, out var i) ? Either<string, int>.Right(i) : Either<string, int>.Left($"'{s}' is not an int");
  }

  public static class NumberExts {
    public static int toIntClamped(this uint u) => u > int.MaxValue ? int.MaxValue : (int) u;
  }
}

namespace com.beltelor.CalroRa.Utilities {
  public static partial class EnumUtils {
    public static A[] GetValues<A>() where A : struct, System.Enum => System.Enum.GetValues<A>();
  }
}

namespace com.beltelor.CalroRa.Logger {
  public static partial class Log {
    public static void error(object o, System.Exception e) => log(Level.ERROR, $"{o}\n{e}");
  }
}
