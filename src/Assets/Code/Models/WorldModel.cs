using com.beltelor.CalroRa.Reactive;

namespace Assets.Code.Models {
  /// <summary>
  /// A world of the game as the menus see it: its place in the list and whether it is open.
  /// </summary>
  public class WorldModel {
    public readonly int index;
    public readonly IRxVal<bool> unlocked;

    public WorldModel(int index, IRxVal<bool> unlocked) {
      this.index = index;
      this.unlocked = unlocked;
    }

    public override string ToString() => $"World({index}, unlocked: {unlocked.value})";
  }
}
