/*
 * Asset describing a distance-attenuated looping sound with an optional intro clip. play starts
 * both clips on a given object, and calculateVolume maps camera distance through a curve to a
 * volume factor.
 */
using AdvancedInspector;
using Assets.Code.Utils;
using UnityEngine;

namespace Assets.Code.Sounds
{
  [AdvancedInspector, CreateAssetMenu]
  public class ContinuousSoundInfo : SoundInfoBase
  {
    public float maxDistance = 50;
    public AudioClip optionalPreloop;
    public AudioClip loop;
    public AnimationCurve curve;

    public AudioSource play(GameObject go, float volume)
    {
      float preloopDelay = 0;
      if (optionalPreloop)
      {
        preloopDelay = optionalPreloop.length;
        // The intro starts at once and the loop is scheduled to begin at the intro's length, so
        // the loop follows it; only the loop's source is returned.
        internalPlay(optionalPreloop, go, 1, volume, false);
      }
      return internalPlay(loop, go, 1, volume, true, preloopDelay);
    }

    public float calculateVolume(Vector3 position)
    {
      return calculateVolume(position, curve, maxDistance);
    }

    public static float calculateVolume(Vector3 position, AnimationCurve curve, float maxDistance)
    {
      var cameraPosition = CameraFinder.mainCameraPos;
      // Casting to Vector2 drops z, so only the distance in the XY plane counts. Example: 30 units
      // away with maxDistance 50 evaluates the curve at 0.6.
      var dist = ((Vector2)(cameraPosition - position)).magnitude;
      var volumeMulti = curve.Evaluate(dist / maxDistance);
      // Factors under 0.02 are cut to silence.
      if (volumeMulti < 0.02) volumeMulti = 0;
      return volumeMulti;
    }
  }
}
