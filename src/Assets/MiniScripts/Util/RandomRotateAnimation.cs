/*
 * Spins the object at a constant angular velocity picked once at Start. Each axis is drawn between
 * startRotation and endRotation, in degrees per second, and applied in self or world space.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class RandomRotateAnimation : MonoBehaviour, IMB_Update, IMB_Start {
    [SerializeField]
    private Vector3 startRotation;
    [SerializeField]
    private Vector3 endRotation;
    [SerializeField]
    private Space space = Space.Self;

    private Vector3 rotation;

    // Start is called before the first frame update
    public void Start() {
      rotation = new Vector3(Random.Range(startRotation.x, endRotation.x),
                              Random.Range(startRotation.y, endRotation.y),
                              Random.Range(startRotation.z, endRotation.z));
    }

    // Update is called once per frame
    public void Update() {
      // Scaling by deltaTime ties the turn rate to seconds, not frames. For example, rotation.y =
      // 90 turns a quarter circle per second.
      transform.Rotate(rotation * Time.deltaTime, space);
    }
  }
}
