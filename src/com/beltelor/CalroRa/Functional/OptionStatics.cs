namespace com.beltelor.CalroRa.Functional {
  /// <summary>Option helpers called as Option.x(opt, ...).</summary>
  public static partial class Option {
    public static A getOrElse<A>(Option<A> opt, A orElse) => opt.getOrElse(orElse);
    public static Option<A> flatten<A>(Option<Option<A>> opt) => opt.flatten();
  }
}
