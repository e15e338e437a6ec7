namespace com.beltelor.CalroRa.Functional {
  public static partial class LazyValExts {
    /// <summary>
    /// get as a method, for forcing the value where it is not used.
    /// </summary>
    public static A getM<A>(this LazyVal<A> lazy) => lazy.get;
  }
}
