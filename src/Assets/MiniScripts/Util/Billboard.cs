/*
 * Turns the object to face the main camera every frame, then overwrites the selected local Euler
 * axes with fixed values from lockRotation. The camera is captured only after the play screen
 * reports that it has been initialized, so Update does nothing until then.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayScreen;
using Assets.Code.Screens.PlayScreen.Init;

namespace Assets.MiniScripts.Util {
  class Billboard : MonoBehaviour, IMB_Update, IMB_Start {
    [SerializeField]
    private Vector3 lockRotation = new Vector3();
    [SerializeField]
    private bool lockX;
    [SerializeField]
    private bool lockY;
    [SerializeField]
    private bool lockZ;

    private Camera mainCamera;

    public void Start() {
      PlayScreen.onPlayScreenInitialized((LevelInit _) => {
        mainCamera = Camera.main;
      });
    }

    public void Update() {
      if (!mainCamera) return;
      this.transform.LookAt(mainCamera.transform.position, Vector3.up);
      // Each locked axis takes lockRotation's value and each other axis keeps the angle LookAt
      // produced. For example, lockX with lockRotation.x = 0 removes any pitch toward the camera
      // while the object still turns around Y.
      this.transform.localRotation = Quaternion.Euler(
        lockX ? lockRotation.x : this.transform.localRotation.eulerAngles.x,
        lockY ? lockRotation.y : this.transform.localRotation.eulerAngles.y,
        lockZ ? lockRotation.z : this.transform.localRotation.eulerAngles.z
      );
    }
  }
}
