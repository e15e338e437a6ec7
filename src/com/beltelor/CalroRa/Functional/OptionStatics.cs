namespace com.beltelor.CalroRa.Functional {
  /// <summary>
  /// Option helpers called as Option.x(opt, ...).
  /// </summary>
  public static partial class Option {
    public static A getOrElse<A>(Option<A> opt, A orElse) => opt.getOrElse(orElse);
    public static Option<A> flatten<A>(Option<Option<A>> opt) => opt.flatten();
  }

  public static partial class OptionExts {
    /// <summary>
    /// Some of what f makes when true (f runs only then), None when false.
    /// </summary>
    public static Option<A> opt<A>(this bool b, Fn<A> f) => b ? F.some(f()) : Option<A>.None;
  }
}
