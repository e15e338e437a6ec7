/*
 * Drives a 2D body at a constant rightward speed, with the arrow keys setting its vertical speed,
 * and fires bullets on a repeating coroutine. Start finds the child bindings component, which
 * supplies both the shot position and the prefire particles, and then starts the loop.
 * AddBulletUpgrade shifts which bullet prefab index the loop spawns.
 */
using System.Collections;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class DragonCarPrototype : MonoBehaviour {
    [SerializeField]
    private Rigidbody2D carBody;
    [SerializeField]
    private float forceVertical;
    [SerializeField]
    private float forceRight;

    [SerializeField]
    private GameObject[] bullets;
    [SerializeField]
    private float bulletShootDelay;
    private Transform shootPostion;
    private DragonCarPrototypeBindings shootingBindings;
    private int currentBullet = 0;

    void Start() {
      shootingBindings = GetComponentInChildren<DragonCarPrototypeBindings>();
      shootPostion = shootingBindings.transform;
      StartCoroutine(nameof(FireBullet));
    }

    public void AddBulletUpgrade(int amount) {
      // The shift is applied only if the resulting index stays inside bullets. For example, at
      // index 2 of 3 prefabs a +1 is ignored rather than clamped.
      if (currentBullet + amount >= 0 && currentBullet + amount < bullets.Length) {
        currentBullet += amount;
      }
    }

    void FixedUpdate() {
      var up = 0f;
      if (Input.GetKey(KeyCode.UpArrow))
        up = forceVertical;
      // Down is checked second, so holding both keys moves the body down.
      if (Input.GetKey(KeyCode.DownArrow))
        up = -forceVertical;
      carBody.velocity = new Vector2(forceRight, up);
    }

    IEnumerator FireBullet() {
      Instantiate(bullets[currentBullet], shootPostion.position, Quaternion.identity);
      shootingBindings.prefireParticles.Play();
      yield return new WaitForSeconds(bulletShootDelay);
      // Each run restarts itself by name after the delay, so firing continues until the coroutines
      // on this component are stopped.
      StartCoroutine(nameof(FireBullet));
    }
  }
}
