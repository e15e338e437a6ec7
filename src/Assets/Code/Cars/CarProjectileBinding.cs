using System;
using UnityEngine;

namespace Assets.Code.Cars {
  /// <summary>
  /// One weapon level of a shooting car: what it fires, from where, how hard and how often.
  /// </summary>
  [Serializable]
  public class CarProjectileBinding {
    public CarProjectile projectilePrefab;
    public Transform shotPosition;
    public ParticleSystem particles;
    public float fireForce, pushBackForce, fireCooldown = 1;
    public bool inheritCarVelocity;
  }

  /// <summary>
  /// A fired projectile, moved by its body.
  /// </summary>
  public class CarProjectile : MonoBehaviour {
    public Rigidbody2D body;
  }
}
