using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Data.typeclasses {
  /// <summary>
  /// A value that knows its own text form.
  /// </summary>
  public interface IStr {
    string asString();
  }

  /// <summary>
  /// How values of a type are shown as text.
  /// </summary>
  public interface Str<in A> {
    string asString(A a);
  }

  public static partial class Str {
    public static string s<A>(A a, Str<A> str) => str.asString(a);

    public class LambdaStr<A> : Str<A> {
      readonly Fn<A, string> toString;
      public LambdaStr(Fn<A, string> toString) { this.toString = toString; }
      public string asString(A a) => toString(a);
    }
  }

  public static class StrExts {
    public static string s<A>(this A a) => Str.s(a);
    public static string s<A>(this A a, Str<A> str) => str.asString(a);
  }
}
