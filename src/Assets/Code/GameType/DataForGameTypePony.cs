/*
 * Game-type configuration that also references a pony customize screen prefab.
 */
using Assets.Code.Screens;

namespace Assets.Code.GameType {
  public class DataForGameTypePony : DataForGameType {
    public PonyCustomizeScreen ponyScreenPrefab;
  }
}
