/*
 * Switches a car between two collision setups. It counts consecutive physics steps in which the
 * body touches enemy layers, and once collisionFrames is reached it hides the floaters and
 * activates the trigger body. After at least disabledFrames steps, it switches back on the first
 * step in which the triggers touch no enemy layer. For example, with collisionFrames 3 the switch
 * happens on the third touching step in a row, and any step without contact resets the count.
 */
using UnityEngine;

namespace Assets.Code.Cars
{
    /// <summary>
    /// Disables floaters when it collides with an enemy/ drop's collider for collisions frames and
    /// re-enables floaters only if it doesn't collide with an enemy/ drop's trigger for disabled frames.
    /// </summary>
    public class CollisionWithEnemyDisabler : MonoBehaviour
    {
        private readonly int layerMask = SRLayers.Enemy_Wheel.mask | SRLayers.Enemy.mask;

        public Rigidbody2D body;
        public GameObject floaters;
        public Rigidbody2D triggers;
        public int collisionFrames;
        public int disabledFrames;

        private bool disabled;
        private int disabledFor;
        private int collidingFor;

        void FixedUpdate()
        {
            if(!disabled)
            {
                if(body.IsTouchingLayers(layerMask))
                {
                    collidingFor++;
                    if (collidingFor >= collisionFrames)
                    {
                        changeState(true);
                    }
                }
                else
                {
                    collidingFor = 0;
                }
            }
            else
            {
                disabledFor++;
                if (disabledFor >= disabledFrames) {
                    if (!triggers.IsTouchingLayers(layerMask))
                    {
                        changeState(false);
                    }
                }
            }
        }

        /// <summary>
        /// Both counters are cleared on every switch, so each phase counts from zero.
        /// </summary>
        private void changeState(bool disable)
        {
            disabled = disable;
            disabledFor = 0;
            collidingFor = 0;
            floaters.SetActive(!disable);
            triggers.gameObject.SetActive(disable);
        }
    }
}
