namespace com.beltelor.CalroRa.Functional {
  public static partial class OptionExts {
    extension<A>(Option<A> opt) {
      /// <summary>
      /// None of the same type, so a field can be cleared as field = field.none.
      /// </summary>
      public Option<A> none => Option<A>.None;
    }
  }
}
