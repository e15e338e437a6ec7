using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace Assets.Code.Cars {
  /// <summary>
  /// Shows a car's sprites under this object, outside of play (unlock panels).
  /// </summary>
  public class CarSpritesDisplay : MonoBehaviour {
    /// <summary>
    /// The sorting layer and the order offset the shown sprites take.
    /// </summary>
    public struct LayerOffset {
      public readonly SRSortingLayers layer;
      public readonly int offset;
      public LayerOffset(SRSortingLayers layer, int offset) { this.layer = layer; this.offset = offset; }
    }

    public readonly IRxRef<bool> showCarSprite = RxRef.a(false);
    public readonly IRxRef<LayerOffset> layerOffsetRef = RxRef.a(new LayerOffset(SRSortingLayers.Default, 0));
    Option<CarSprites> shown;

    void Awake() {
      showCarSprite.subscribeWhileAlive(gameObject, show => { foreach (var s in shown) s.gameObject.SetActive(show); });
    }

    public void setCar(CarBinding car) {
      foreach (var s in shown) Destroy(s.gameObject);
      var sprites = Instantiate(car.sprites, transform, false);
      sprites.gameObject.SetActive(showCarSprite.value);
      shown = F.some(sprites);
    }
  }
}
