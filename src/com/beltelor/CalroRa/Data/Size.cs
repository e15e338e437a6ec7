namespace com.beltelor.CalroRa.Data {
  /// <summary>
  /// A width and a height in whole units (pixels).
  /// </summary>
  public struct Size {
    public readonly int width, height;

    public Size(int width, int height) {
      this.width = width;
      this.height = height;
    }

    public override string ToString() => $"{width}x{height}";
  }
}
