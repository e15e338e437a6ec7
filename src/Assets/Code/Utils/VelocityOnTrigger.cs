/*
 * Sets a fixed velocity on a rigidbody entering this 2D trigger, at most once per cooldown. When a
 * car body or wheel gets the push, it also tells the current play screen's level.
 */
using Assets.Code.Screens.PlayScreen;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Logger;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Utils {
  internal class VelocityOnTrigger : MonoBehaviour {
    public bool onlyCarBody = true;
    public Vector2 velocity = new Vector2(0, 10);
    public float cooldown = 1;
    float lastTrigger = float.MinValue;

    internal void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      // lastTrigger starts at float.MinValue, so the first hit always passes. With cooldown 1, a
      // hit at 5.0 s pushes, one at 5.6 s is ignored and one at 6.1 s pushes again.
      if (Time.time - lastTrigger < cooldown) return;
      var itsBody = collision.gameObject.layer == (int) SRLayers.Body;
      if (!onlyCarBody | itsBody) {
        if (itsBody || collision.gameObject.layer == (int) SRLayers.Wheel) {
          var playScreen = PlayScreen.instance;
          foreach (var levelInit in playScreen) levelInit.gotForce();
          if (playScreen.isNone && Log.isWarn) 
            Log.warn($"{nameof(VelocityOnTrigger)}#{nameof(OnTriggerEnter2D)}({collision}): play screen is empty!");
        }
        lastTrigger = Time.time;
        collision.attachedRigidbody.velocity = velocity;
      }
    }
  }
}
