namespace com.beltelor.CalroRa.Data {
  /// <summary>A person's age in whole years.</summary>
  public partial struct Age {
    public readonly uint value;

    public Age(uint value) { this.value = value; }

    public override string ToString() => value.ToString();
  }
}
