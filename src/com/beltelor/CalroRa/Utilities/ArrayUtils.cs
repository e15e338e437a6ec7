namespace com.beltelor.CalroRa.Utilities {
  public static class ArrayUtils {
    /// <summary>
    /// The array, or an empty one for null.
    /// </summary>
    public static A[] ensureNotNull<A>(this A[] arr) => arr ?? System.Array.Empty<A>();
  }
}
