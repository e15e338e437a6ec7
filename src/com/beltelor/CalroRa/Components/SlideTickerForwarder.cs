using System;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.CalroRa.Components {
  /// <summary>
  /// Turns vertical drags on its object into ticks: every tickSize pixels of drag (up positive)
  /// is one tick. Each drag event pushes the whole ticks it crossed (0 when none) and the part of
  /// a tick left over, from -1 to 1.
  /// </summary>
  public class SlideTickerForwarder : MonoBehaviour, IBeginDragHandler, IDragHandler {
    [SerializeField] float tickSize = 40;

    readonly Subject<Tpl<int, float>> _onSlideTick = new Subject<Tpl<int, float>>();
    public Reactive.IObservable<Tpl<int, float>> onSlideTick => _onSlideTick;
    float offset;

    public void OnBeginDrag(PointerEventData eventData) => offset = 0;

    public void OnDrag(PointerEventData eventData) {
      offset += eventData.delta.y;
      var ticks = (int) (offset / tickSize);
      offset -= ticks * tickSize;
      _onSlideTick.push(F.t(ticks, offset / tickSize));
    }
  }
}
