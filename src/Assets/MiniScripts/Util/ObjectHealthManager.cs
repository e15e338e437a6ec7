/*
 * Tracks hit points for an object and dispatches CodeEvent lists as health changes. AddHealth
 * ignores calls that arrive within delayBetweenHits of the last accepted one. Otherwise it applies
 * the delta, fires threshold events, then hit or death events, and finally scales the health bar's
 * X. Start fills the pool to maxHp, so a change made before Start acts on zero.
 */
using Code.events;
using com.beltelor.LORVARELGame.unity_serialization;
using com.beltelor.CalroRa.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using static com.beltelor.CalroRa.Extensions.VectorExts;
using static com.beltelor.CalroRa.Extensions.EnumerableExts;
using com.beltelor.CalroRa.Utilities;
using AdvancedInspector;

namespace Assets.MiniScripts.Util {

  public class ObjectHealthManager : MonoBehaviour, IMB_Start {
    [System.Serializable]
    class AtHealth {
      [SerializeField, CreateDerivedAttribute]
      public CodeEvent[] evt;
      public int atHealth;
      public bool onlyOnce;

      [HideInInspector]
      public bool invoked;
    }

    [SerializeField]
    private int maxHp;
    /// <summary>
    /// Used to prevent instaqueue damage.
    /// </summary>
    [SerializeField]
    private float delayBetweenHits;
    [SerializeField]
    private UnityOptionTransform healthBar;

    [CreateDerivedAttribute]
    [SerializeField]
    private CodeEvent[] onHit;
    [SerializeField, CreateDerivedAttribute]
    private CodeEvent[] onDeath;
    [SerializeField]
    private AtHealth[] atHealthEvents;

    private int curHp;
    private float savedTime;

    public void Start() {
      curHp = maxHp;
    }

    public void AddHealth(int hpToAdd) {
      // The cooldown applies to healing as well as damage, and only accepted calls reset the
      // timer.
      if (inHitCooldown()) return;
      savedTime = Time.time;
      curHp += hpToAdd;

      foreach (var atHealthEvent in atHealthEvents) {
        if (atHealthEvent.onlyOnce && atHealthEvent.invoked)
          continue;

        // A threshold fires whenever health is at or below it. A repeatable entry at 50 therefore
        // fires again on every later accepted call while health stays at or below 50, heals
        // included.
        if (curHp <= atHealthEvent.atHealth) {
          atHealthEvent.invoked = true;
          atHealthEvent.evt?.invoke();
        }
      }

      // Hit events fire only on damage that leaves health above 0; lethal damage goes to onDeath
      // instead.
      if (hpToAdd < 0 && curHp > 0) {
        onHit?.invoke();
      }

      // Fires on every accepted call while health is at or below 0, not only the first time.
      if (curHp <= 0) {
        onDeath?.invoke();
      }

      foreach (var healthRef in healthBar.value) {
        // Sets each bar's X scale to curHp remapped from the 0..maxHp range onto 0..1, keeping Y
        // and Z.
        healthRef.localScale = healthRef.localScale.withX(MathUtils.remap(curHp, 0, maxHp, 0, 1));
      }
    }

    private bool inHitCooldown() {
      return savedTime + delayBetweenHits > Time.time;
    }
  }
}
