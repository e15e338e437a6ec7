/*
 * When fired, applies torque to the set body: a random amount between from and to when
 * randomRotation is on, otherwise the fixed rotation value, in the chosen ForceMode2D.
 */
using AdvancedInspector;
using Code.events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class RotateRigidBody2D : CodeEvent
    {
        [SerializeField]
        Rigidbody2D body;
        [SerializeField]
        bool randomRotation;
        [AdvancedInspector.Inspect("RandomRotation"), SerializeField]
        float from;
        [SerializeField, AdvancedInspector.Inspect("RandomRotation")]
        float to;
        [SerializeField, AdvancedInspector.Inspect("NotRandomRotation")]
        float rotation;
        [SerializeField]
        ForceMode2D mode;

        public override void onEvent()
        {
            body.AddTorque(randomRotation ? Random.Range(from, to) : rotation, mode);
        }
        /// <summary>
        /// Predicates named by the Inspect attributes, so the fields shown switch with
        /// randomRotation.
        /// </summary>
        bool RandomRotation() => randomRotation;
        bool NotRandomRotation() => !randomRotation;
    }
}
