// Stand-in for the Rocq analytics SDK: initialising it starts its session; nothing is sent.
public class RocqAnalytics {
  public static readonly RocqAnalytics instance = new RocqAnalytics();

  public bool initialized { get; private set; }
  public void initialize() => initialized = true;
}
