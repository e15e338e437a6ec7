namespace com.beltelor.CalroRa.Functional {
  /// <summary>A value computed on first access, once.</summary>
  public class LazyVal<A> {
    Fn<A> initializer;
    A obj;

    public LazyVal(Fn<A> initializer) { this.initializer = initializer; }

    public bool isCompleted => initializer == null;

    public A get {
      get {
        if (initializer != null) {
          var init = initializer;
          initializer = null;
          obj = init();
        }
        return obj;
      }
    }

    /// <summary>get as a method, for forcing the value where it is not used.</summary>
    public A getM() => get;
  }

  public static partial class F {
    public static LazyVal<A> lazy<A>(Fn<A> initializer) => new LazyVal<A>(initializer);
  }

  public static partial class OptionExts {
    extension<A>(Option<A> opt) {
      /// <summary>None of the same type, so a field can be cleared as field = field.none.</summary>
      public Option<A> none => Option<A>.None;
    }
  }
}
