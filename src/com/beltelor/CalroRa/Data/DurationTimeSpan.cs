namespace com.beltelor.CalroRa.Data {
  public partial struct Duration {
    /// <summary>
    /// Whole milliseconds: 1500 gives 1.5 seconds.
    /// </summary>
    public System.TimeSpan toTimeSpan => System.TimeSpan.FromMilliseconds(_millis);
  }
}
