using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.CalroRa.Components {
  /// <summary>
  /// Forwards pointer clicks on its object as an observable.
  /// </summary>
  public class UIClickForwarder : MonoBehaviour, IPointerClickHandler {
    readonly Subject<Unit> _onClick = new Subject<Unit>();
    public IObservable<Unit> onClick => _onClick;
    public void OnPointerClick(PointerEventData eventData) => _onClick.push(F.unit);
  }
}
