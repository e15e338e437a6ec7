using Assets.MiniScripts.Util;
using Code.events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEventsGO
{
    class DealDamageObjectHealthManager : CodeEventGameObject
    {
        [SerializeField] int damageToDeal;
        ObjectHealthManager healthManager;

        public override void onEvent(GameObject go)
        {
            // The health manager is looked up on the object each event brings.
            healthManager = go.GetComponent<ObjectHealthManager>();
            // A positive damageToDeal lowers health.
            if (healthManager)
                healthManager.AddHealth(-damageToDeal);
        }
    }
}
