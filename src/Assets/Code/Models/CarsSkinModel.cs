using Assets.Code.Cars;
using com.beltelor.LORVARELGame.Purchases;

namespace Assets.Code.Models {
  /// <summary>
  /// A car the player can own: its prefab and the purchase that unlocks it.
  /// </summary>
  public class CarsSkinModel {
    public readonly CarBinding prefab;
    public CarsSkinModel(CarBinding prefab) { this.prefab = prefab; }
    public IAP iapData => prefab.iapData;
  }
}
