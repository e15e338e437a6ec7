/*
 * When fired, adds one body's current velocity to another's, keeping the receiver's own motion;
 * for example (2,0) plus (0,3) gives (2,3).
 */
using Code.events;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class InheritVelocityFromOtherRigidbody2D : CodeEvent
    {
        [NotNull, SerializeField]
        private Rigidbody2D bodyToInheritFrom;

        [NotNull, SerializeField]
        private Rigidbody2D bodyToInheritFor;

        public override void onEvent()
        {
            bodyToInheritFor.velocity += bodyToInheritFrom.velocity;
        }
    }
}
