/*
 * Queues SoundInfo plays so they sound one after another. play enqueues and starts the chain only
 * when nothing is current, and each finished sound, noticed by polling every frame, starts the
 * next.
 */
using System;
using System.Collections.Generic;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Extensions;
using UnityEngine;

namespace Assets.Code.Sounds
{
  public class SoundSequence
  {
    readonly Queue<SoundInfo> queue = new Queue<SoundInfo>();
    Option<AudioSource> current;

    void playSequence()
    {
      if (queue.Count <= 0) return;

      var sound = queue.Dequeue();
      var source = sound.play();
      current = source.some();
      ASync.EveryFrame(() =>
      {
        // If sounds are off, the source never starts, so it reads as finished on the first check
        // and the queue moves on.
        var playing = source.isPlaying;
        if (!playing)
        {
          current = current.none;
          playSequence();
        }
        return playing;
      });
    }

    public void play(SoundInfo sound)
    {
      queue.Enqueue(sound);
      if (current.isNone) playSequence();
    }
  }
}
