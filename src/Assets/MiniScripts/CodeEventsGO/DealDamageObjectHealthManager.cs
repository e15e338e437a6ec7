using Assets.MiniScripts.Util;
using Code.events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEventsGO
{
    class DealDamageObjectHealthManager : CodeEventGameObject
    {
        [SerializeField] int damageToDeal;
        ObjectHealthManager ohm;

        public override void onEvent(GameObject go)
        {
            // The health manager is looked up on the object each event brings.
            ohm = go.GetComponent<ObjectHealthManager>();
            // A positive damageToDeal lowers health.
            if (ohm)
                ohm.AddHealth(-damageToDeal);
        }
    }
}
