/*
 * Serializable either-value that holds a world background as a single Sprite or as a GameObject,
 * with an overridden description for the inspector.
 */
using System;
using AdvancedInspector;
using com.beltelor.LORVARELGame.unity_serialization;
using UnityEngine;

namespace Assets.Code {
  [Serializable]
  public class WorldBackgroundBinding : 
  UnityEither<Sprite, GameObject> {
    protected override Description isADescription { get; } = new Description("Single Sprite");
  }
}
