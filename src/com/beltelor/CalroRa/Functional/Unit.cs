namespace com.beltelor.CalroRa.Functional {
  public struct Unit {
    public override string ToString() => "Unit";
  }
}
