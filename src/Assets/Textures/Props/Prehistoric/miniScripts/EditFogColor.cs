/*
 * Changes Unity's global fog, either at once or by tweening from the current settings to the
 * serialized targets. Entering a 2D trigger or calling SetFogColor sets the color, and
 * SetGlobalFog applies mode, density and start/end distances together. ColorTween and FogModeTween
 * run coroutines that interpolate over the given seconds and read their starting values when they
 * begin. The tweens leave the fog mode itself untouched.
 */
using System.Collections;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using UnityEngine;

namespace Assets.Textures.Props.Prehistoric.miniScripts {
  public class EditFogColor : MonoBehaviour, IMB_OnTriggerEnter2D {
    [SerializeField] private Color color;
    [SerializeField] private FogMode fogMode;
    [SerializeField] private float fogDensity;
    [SerializeField] private float startFog;
    [SerializeField] private float endFog;

    public void OnTriggerEnter2D(Collider2D other) {
      RenderSettings.fogColor = color;
    }

    public void SetGlobalFog() {
      RenderSettings.fogMode = fogMode;
      RenderSettings.fogDensity = fogDensity;
      RenderSettings.fogStartDistance = startFog;
      RenderSettings.fogEndDistance = endFog;
    }

    public void SetFogColor() {
      RenderSettings.fogColor = color;
    }

    public void ColorTween(float seconds) {
      StartCoroutine(TweenColor(seconds));
    }

    public void FogModeTween(float seconds) {
      StartCoroutine(TweenFogMode(seconds));
    }

    private IEnumerator TweenColor(float seconds) {
      // Captured when the coroutine begins, so a tween started midway through another one blends
      // from the in-between color.
      var originalColor = RenderSettings.fogColor;
      foreach(var p in new CoroutineInterval(seconds.seconds(), TimeScale.Time)) {
        // Uses t = 1 − p.value: p.value 0 gives the original color, 1 gives the target, and 0.5
        // gives an even mix.
        RenderSettings.fogColor = Color.Lerp(color, originalColor, 1 - p.value);
        yield return null;
      }
    }

    private IEnumerator TweenFogMode(float seconds) {
      var startingStartFog = RenderSettings.fogStartDistance;
      var startingEndFog = RenderSettings.fogEndDistance;
      var startingDensity = RenderSettings.fogDensity;
      foreach(var p in new CoroutineInterval(seconds.seconds(), TimeScale.Time)) {
        RenderSettings.fogStartDistance = Mathf.Lerp(startFog, startingStartFog, 1 - p.value);
        RenderSettings.fogEndDistance = Mathf.Lerp(endFog, startingEndFog, 1 - p.value);
        RenderSettings.fogDensity = Mathf.Lerp(fogDensity, startingDensity, 1 - p.value);
        yield return null;
      }
      // The targets are set again after the loop so the fog ends exactly on them, whatever value
      // the last step reached.
      RenderSettings.fogStartDistance = startFog;
      RenderSettings.fogEndDistance = endFog;
      RenderSettings.fogDensity = fogDensity;
    }
  }
}
