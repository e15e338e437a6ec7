using Assets.MiniScripts.CodeEvents;
using com.beltelor.CalroRa.Functional;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.PlayScreen.Init {
  /// <summary>
  /// The camera follows the car at the world's offset and zoom, zooming out with speed; camera
  /// events chase another target, move the offset and turn the camera over time.
  /// </summary>
  public partial class LevelInit {
    readonly CameraChaseController chase = new CameraChaseController();
    CameraOffsetData _customCameraOffset;
    Vector3 offsetFrom, rotationOffset;
    float offsetStartTime;
    Tween rotationTween;

    public Vector3 currentCustomOffset => _customCameraOffset.duration <= 0 ? _customCameraOffset.offset
      : Vector3.Lerp(offsetFrom, _customCameraOffset.offset, (Time.time - offsetStartTime) / _customCameraOffset.duration);

    /// <summary>
    /// Moves the camera offset from where it is now to the new one over its duration.
    /// </summary>
    public CameraOffsetData customCameraOffset {
      get => _customCameraOffset;
      set {
        offsetFrom = currentCustomOffset;
        offsetStartTime = Time.time;
        _customCameraOffset = value;
      }
    }

    public void setChase(Transform target, float duration, float zoom) => chase.chase(target, duration, zoom);

    public void resetChase(float duration) {
      foreach (var cam in mainCamera) chase.resetChase(duration, cam.transform.position);
    }

    public void setRotationOffset(Vector3 rotation, float duration, Ease ease) {
      rotationTween?.Kill();
      rotationTween = DOTween.To(() => rotationOffset, v => rotationOffset = v, rotation, duration).SetEase(ease);
    }

    static Option<Camera> mainCamera => F.opt(Camera.main);

    void LateUpdate() {
      if (car.isSome) placeCamera(false);
    }

    /// <summary>
    /// Where the camera is while it follows the car, chased or not.
    /// </summary>
    Vector3 playerCamPos;

    void placeCamera(bool atOnce) {
      foreach (var cam in mainCamera) {
        var velocity = car.get.body.velocity;
        var speed = world.cameraSpeedZoomMode == WorldBinding.CameraSpeedZoomMode.OnlyX ? Mathf.Abs(velocity.x) : velocity.magnitude;
        var target = car.get.transform.position + world.cameraOffset + currentCustomOffset;
        var z = world.initialCameraZoom - speed * world.cameraSpeedZoom;
        var dt = Time.deltaTime;
        playerCamPos = atOnce ? new Vector3(target.x, target.y, z) : new Vector3(
          Mathf.MoveTowards(playerCamPos.x, target.x, world.cameraMoveChangeSpeed * dt),
          Mathf.MoveTowards(playerCamPos.y, target.y, world.cameraMoveChangeSpeed * dt),
          Mathf.MoveTowards(playerCamPos.z, z, world.cameraZoomChangeSpeed * dt)
        );
        var t = cam.transform;
        t.position = chase.state == CameraChaseController.ChaseState.None ? playerCamPos : chase.getCameraPos(t.position, playerCamPos);
        t.eulerAngles = rotationOffset;
      }
    }
  }
}
