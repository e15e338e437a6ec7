/*
 * Computes camera positions for a chase, in which the camera follows a target and then glides back
 * to the player camera position. chase sets the Chasing state, resetChase moves from Chasing to
 * Returning, and getCameraPos, called by its owner each frame, gives the position for the current
 * state and returns to None once the return completes. In None it returns Vector3.zero.
 */
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    public class CameraChaseController
    {
        Transform target;
        float chaseDuration, zoom, resetDuration, resetStartTime;
        Vector3 resetStartPos, cameraChaseVelocity;
        public enum ChaseState : byte { None, Chasing, Returning, }

        public ChaseState state { get; private set; } = ChaseState.None;

        public void chase(Transform target, float chaseDuration, float zoom)
        {
            this.chaseDuration = chaseDuration;
            this.target = target;
            this.zoom = zoom;
            state = ChaseState.Chasing;
        }

        public void resetChase(float duration, Vector3 resetStartPos)
        {
            // Ignored unless a chase is running, so a reset while idle or already returning leaves
            // the current state alone.
            if (state != ChaseState.Chasing) return;
            this.resetStartPos = resetStartPos;
            resetDuration = duration;
            resetStartTime = Time.unscaledTime;
            state = ChaseState.Returning;
            // Zeroed so the next chase starts its SmoothDamp from rest.
            cameraChaseVelocity = Vector3.zero;
        }

        public Vector3 getCameraPos(Vector3 currentCameraPos, Vector3 playerCamPos)
        {
            var cameraPos = Vector3.zero;
            if (state == ChaseState.Chasing)
            {
                var newCameraPos = new Vector3(target.transform.position.x, target.transform.position.y, zoom);
                cameraPos = Vector3.SmoothDamp(currentCameraPos, newCameraPos, ref cameraChaseVelocity, chaseDuration);
            }
            else if (state == ChaseState.Returning)
            {
                // Unscaled time keeps the return moving when the game is paused or slowed; 0.5 s
                // into a 2 s reset gives 0.25, a quarter of the way, and Lerp clamps values past 1
                // to playerCamPos.
                var chaseT = (Time.unscaledTime - resetStartTime) / resetDuration;

                cameraPos = Vector3.Lerp(resetStartPos, playerCamPos, chaseT);

                if (chaseT >= 1)
                {
                    state = ChaseState.None;
                }
            }

            return cameraPos;
        }
    }
}
