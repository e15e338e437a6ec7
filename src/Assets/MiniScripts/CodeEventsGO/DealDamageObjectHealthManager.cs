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
            // The health manager is looked up on the first event that finds one. Later events
            // reuse it, whatever object they bring.
            if (ohm == null)
                ohm = go.GetComponent<ObjectHealthManager>();
            // A positive damageToDeal lowers health.
            if (ohm)
                ohm.AddHealth(-damageToDeal);
        }
    }
}
