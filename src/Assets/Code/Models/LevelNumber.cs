namespace Assets.Code.Models {
  /// <summary>
  /// A level's number within its world, counted from 1.
  /// </summary>
  public struct LevelNumber {
    public readonly int value;
    public LevelNumber(int value) { this.value = value; }

    public static bool operator ==(LevelNumber a, LevelNumber b) => a.value == b.value;
    public static bool operator !=(LevelNumber a, LevelNumber b) => a.value != b.value;
    public override bool Equals(object o) => o is LevelNumber n && n.value == value;
    public override int GetHashCode() => value;
    public override string ToString() => value.ToString();
  }

  /// <summary>
  /// A level of a world: the world's prefix and the level's number.
  /// </summary>
  public struct LevelId {
    public readonly string worldPrefix;
    public readonly LevelNumber levelNumber;

    public static explicit operator LevelNumber(LevelId id) => id.levelNumber;
    public override string ToString() => $"{worldPrefix} {levelNumber}";
  }
}
