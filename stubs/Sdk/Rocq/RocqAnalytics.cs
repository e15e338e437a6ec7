// Stand-in for the Rocq analytics SDK: nothing is sent.
public class RocqAnalytics {
  public static readonly RocqAnalytics instance = new RocqAnalytics();

  public void initialize() { }
}
