using Assets.Code.Cars;
using Assets.Code.Models;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code {
  /// <summary>
  /// The world's car physics. The play screen inits it with the chosen car and gives it the held
  /// drive mode each fixed step.
  /// </summary>
  public class BaseCar : MonoBehaviour {
    public enum DriveMode { None, AccelerateForward, AccelerateBackward }

    [SerializeField] Rigidbody2D _body;
    [SerializeField] float acceleration = 20;

    public Rigidbody2D body => _body;
    public bool realPlayer { get; private set; }
    /// <summary>
    /// The chosen car's sprites, put on this car by init.
    /// </summary>
    public CarSprites carSprites { get; private set; }
    /// <summary>
    /// The car's health, in worlds that give players health.
    /// </summary>
    public Option<IRxRef<uint>> healthOpt { get; private set; }
    protected DriveMode lastDriveMode;

    public virtual void init(
      bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth,
      Option<System.Tpl<CarBinding, CarSprites, AudioMixerGroup>> carSpritesOpt, LevelNumber levelNumber
    ) {
      this.realPlayer = realPlayer;
      healthOpt = startingHealth.map(hp => RxRef.a(hp.hp));
      foreach (var t in carSpritesOpt) {
        carSprites = Instantiate(t._2, transform, false);
        foreach (var source in carSprites.GetComponentsInChildren<AudioSource>()) source.outputAudioMixerGroup = t._3;
      }
    }

    public void updatePhysics(DriveMode driveMode, float tilt) {
      updatePhysicsInner(driveMode, tilt);
      lastDriveMode = driveMode;
    }

    /// <summary>
    /// Pushes the body along its right when driving forward, against it backward.
    /// </summary>
    protected virtual void updatePhysicsInner(DriveMode driveMode, float tilt) {
      var dir = driveMode == DriveMode.AccelerateForward ? 1 : driveMode == DriveMode.AccelerateBackward ? -1 : 0;
      body.AddForce((Vector2) transform.right * (dir * acceleration));
    }
  }
}
