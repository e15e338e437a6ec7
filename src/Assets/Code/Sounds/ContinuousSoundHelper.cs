/*
 * Keeps a looping sound alive on its own GameObject on behalf of a target object. Every LateUpdate
 * it recomputes the volume from the target's distance to the camera, a caller multiplier and the
 * sound setting. Once the target is gone, inactive or dropped through stop, it fades the volume
 * out and destroys its own GameObject.
 */
using com.beltelor.CalroRa.Extensions;
using UnityEngine;

namespace Assets.Code.Sounds
{
  public class ContinuousSoundHelper : MonoBehaviour
  {
    Transform target;
    ContinuousSoundInfo soundInfo;
    AudioSource audio;
    [System.NonSerialized] public float volumeMultiplier = 1;
    float settingsVolumeMultiplier = 1;

    public void init(GameObject go, ContinuousSoundInfo soundInfo, float volumeMultiplier)
    {
      target = go.transform;
      this.soundInfo = soundInfo;
      this.volumeMultiplier = volumeMultiplier;

      // The sound setting maps to a factor of 0 or 1, so toggling sounds mutes or restores the
      // loop without restarting the source.
      Settings.soundsEnabled.subscribeWhileAlive(
        gameObject, enabled => settingsVolumeMultiplier = enabled ? 1 : 0
      );

      audio = soundInfo.play(gameObject, calculateVolume());
      // With sounds off the source comes back stopped; it is started muted, so turning sounds on
      // is heard.
      if (!Settings.soundsEnabled.value) audio.Play();
    }

    float calculateVolume()
    {
      return soundInfo.calculateVolume(target.position) * volumeMultiplier * settingsVolumeMultiplier;
    }

    internal void LateUpdate()
    {
      if (target && target.gameObject.activeInHierarchy && audio)
      {
        audio.volume = calculateVolume();
      }
      else
      {
        // The fade moves at 10 volume units per second, so full volume 1 reaches zero in 0.1 s;
        // the object is destroyed on the first frame the volume is already below 1e-6.
        if (audio.volume < 1e-6f)
        {
          Destroy(gameObject);
        }
        audio.volume = Mathf.MoveTowards(audio.volume, 0, Time.deltaTime * 10);
      }
    }

    public void stop() {
      // Only clears the target; the next LateUpdate then starts the fade-out.
      target = null;
    }
  }
}
