/*
 * Fires one set of events when the object's renderers stop being drawn for the watched camera, and
 * another set when they start being drawn. Start hooks a render-callback forwarder onto every
 * child renderer, including inactive ones. Each callback for the watched camera marks the current
 * frame as seen, and Update shifts that flag through a three-frame history. Events fire only from
 * Update, and only when the two older flags differ, so a change is reported a frame or more after
 * it happens.
 */
using AdvancedInspector;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Logger;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.events {
  public class EventInOutOfCameraView : MonoBehaviour, IMB_Update, IMB_Start {
    /// <summary>
    /// When unset, Update fills this from Camera.main, retrying on every frame until a main camera
    /// exists.
    /// </summary>
    [SerializeField, Help("Optional. If not set uses main camera.")] new Camera camera;
    [FormerlySerializedAs("onOutOfCamera"), SerializeField, CreateDerived]
      CodeEvent[] outOfCameraView;
    [SerializeField, CreateDerived] CodeEvent[] inCameraView;
    [Group("Debug"), Inspect, ReadOnly] bool seenInSecondToLastFrame;
    [Group("Debug"), Inspect, ReadOnly] bool seenLastFrame;
    [Group("Debug"), Inspect, ReadOnly] bool seenThisFrame;

    public void Start() {
      var renderers = GetComponentsInChildren<Renderer>(includeInactive: true);

      foreach (var renderer in renderers) {
        renderer.gameObject
          .EnsureComponent<com.beltelor.CalroRa.Components.Forwarders.OnWillRenderObjectForwarder>()
          .onWillRenderObject.subscribeWhileAlive(gameObject, onWillRenderObject);
      }

      // Without any renderer nothing could mark the object as seen. The component removes itself
      // only when error logging is enabled.
      if (renderers.isEmpty() && Log.isError) {
        Log.error($"Can't find any renderers on {this} for {nameof(EventInOutOfCameraView)}!");
        Destroy(this);
      }
    }

    public void Update() {
      if (!camera) camera = Camera.main;

      // Seen then unseen fires outOfCameraView, and unseen then seen fires inCameraView. Equal
      // flags fire nothing.
      if (seenInSecondToLastFrame && !seenLastFrame) outOfCameraView.invoke();
      else if (!seenInSecondToLastFrame && seenLastFrame) inCameraView.invoke();

      seenInSecondToLastFrame = seenLastFrame;
      seenLastFrame = seenThisFrame;
      // Cleared so that the next render pass has to set it again.
      seenThisFrame = false;
    }

    void onWillRenderObject(Camera camera) {
      // Renders for any other camera are ignored. Several renderers may set the same flag in one
      // frame.
      if (camera != this.camera) return;
      seenThisFrame = true;
    }
  }
}
