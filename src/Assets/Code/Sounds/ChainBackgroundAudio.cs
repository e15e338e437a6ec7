/*
 * Asset holding an ordered list of clips that ChainBackgroundPlayer plays back to back in a loop.
 */
using AdvancedInspector;
using UnityEngine;

namespace Assets.Code.Sounds
{
  [AdvancedInspector]
  public class ChainBackgroundAudio : ScriptableObject
  {
    [Expandable(drawTexture: true)]
    public AudioClip[] chain;
  }
}
