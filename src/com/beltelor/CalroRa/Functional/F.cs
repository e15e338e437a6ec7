namespace com.beltelor.CalroRa.Functional {
  public delegate R Fn<out R>();
  public delegate R Fn<in A, out R>(A a);
  public delegate R Fn<in A1, in A2, out R>(A1 a1, A2 a2);
  public delegate void Act<in A>(A a);
  public delegate void Act<in A1, in A2>(A1 a1, A2 a2);
  public delegate void Act<in A1, in A2, in A3>(A1 a1, A2 a2, A3 a3);

  public static partial class F {
    public static readonly Unit unit = new Unit();

    /// <summary>
    /// Wraps even null: some(null) is Some, unlike opt.
    /// </summary>
    public static Option<A> some<A>(A value) => new Option<A>(value);
    public static Option<A> none<A>() => Option<A>.None;
    /// <summary>
    /// None for null, Some otherwise.
    /// </summary>
    public static Option<A> opt<A>(A value) where A : class => value == null ? Option<A>.None : some(value);
  }
}
