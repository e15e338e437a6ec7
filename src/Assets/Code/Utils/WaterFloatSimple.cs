using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// A float of a car: it splashes into whatever trigger it enters.
  /// </summary>
  public class WaterFloatSimple : MonoBehaviour {
    readonly Subject<GameObject> _splash = new Subject<GameObject>();
    /// <summary>
    /// The object splashed into.
    /// </summary>
    public IObservable<GameObject> splash => _splash;

    void OnTriggerEnter2D(Collider2D other) => _splash.push(other.gameObject);
  }
}
