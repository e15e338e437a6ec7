/*
 * Tracks whether the left pointer button is held on this UI element, counting presses against
 * releases and publishing the result as a reactive boolean.
 */
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.CalroRa.Components {
  // Circumvents a weird bug where the UIButton press down / up state
  // can get stuck because events are not delivered.
  public class UIDownUp : UIBehaviour, IPointerDownHandler, IPointerUpHandler {
    int downs;

    readonly IRxRef<bool> _isDownRx = RxRef.a(false);
    public IRxVal<bool> isDownRx { get { return _isDownRx; } }
    public bool isDown { get { return _isDownRx.value; } }

    public void OnPointerDown(PointerEventData eventData) {
      if (eventData.button == PointerEventData.InputButton.Left) {
        downs++;
        _isDownRx.value = true;
      }
    }
    public void OnPointerUp(PointerEventData eventData) {
      if (eventData.button == PointerEventData.InputButton.Left) {
        downs--;
        // With two presses and one release the count is 1 and the flag stays true; clamping to
        // zero keeps extra releases from making it negative.
        if (downs <= 0) {
          downs = 0;
          _isDownRx.value = false;
        }
      }
    }
    protected override void OnDisable() {
      _isDownRx.value = false;
      downs = 0;
      base.OnDisable();
    }
  }
}
