namespace com.beltelor.CalroRa.Utilities {
  public static class MathUtils {
    /// <summary>
    /// Maps value from [from1, to1] to [from2, to2], linearly and without clamping.
    /// </summary>
    public static float remap(float value, float from1, float to1, float from2, float to2) =>
      (value - from1) / (to1 - from1) * (to2 - from2) + from2;
  }
}
