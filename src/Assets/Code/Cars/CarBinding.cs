using com.beltelor.LORVARELGame.Purchases;
using UnityEngine;

namespace Assets.Code.Cars {
  /// <summary>
  /// A car the player picks: the sprites put on the world's car physics, and its purchase.
  /// </summary>
  public class CarBinding : MonoBehaviour {
    public CarSprites sprites;
    public IAP iapData;
  }
}
