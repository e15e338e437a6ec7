using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace com.beltelor.CalroRa.Components.Forwarders {
  /// <summary>
  /// Forwards the engine's OnWillRenderObject with the camera that renders.
  /// </summary>
  public class OnWillRenderObjectForwarder : MonoBehaviour {
    /// <summary>
    /// Camera.current is read inside the engine's callback, where it is the camera rendering this
    /// object.
    /// </summary>
    readonly Subject<Camera> _onWillRenderObject = new Subject<Camera>();
    public IObservable<Camera> onWillRenderObject => _onWillRenderObject;
    void OnWillRenderObject() => _onWillRenderObject.push(Camera.current);
  }

  public class OnDestroyForwarder : MonoBehaviour {
    readonly Subject<Unit> _onEvent = new Subject<Unit>();
    public IObservable<Unit> onEvent => _onEvent;
    /// <summary>
    /// Pushes once, when the engine destroys the component.
    /// </summary>
    void OnDestroy() => _onEvent.push(F.unit);
  }
}
