/*
 * Holds a rigidbody a set distance above the terrain with a spring-damper force. Each physics step
 * casts a ray from an offset point along the body's local downward direction. When it hits, the
 * gap from the rest distance and its change since the last step give a force along the ray,
 * applied at the cast point.
 */
using UnityEngine;
using com.beltelor.CalroRa.Components.Interfaces;

namespace Assets.Code.Cars
{
public class PullToGroundWithSuspension : MonoBehaviour, IMB_OnDrawGizmosSelected, IMB_FixedUpdate
{
    [SerializeField] LayerMask layerMask = SRLayers.Terrain.mask;
    [SerializeField] float groundCheckDistance = 10.0f;
    [SerializeField] float suspensionDistance = 1.0f;
    [SerializeField] float frequency = 50;
    [SerializeField] float dampingRatio = 20;

    [SerializeField] new Rigidbody2D rigidbody;
    [SerializeField] Vector2 offset;

    float prevX;
    bool hasPrevX;

    public void FixedUpdate()
    {
        var position = getPosition();
        var dir = getDirection();

        var hit = Physics2D.Raycast(position, dir, groundCheckDistance, layerMask);
        if (hit)
        {
            // Compression is positive when the ground is closer than suspensionDistance. For
            // example, with rest 1, a hit at 0.6 and frequency 50, x is 0.4 and the spring term is
            // -20 along the downward ray, a push away from the ground; a hit beyond rest pulls the
            // body down.
            float x = suspensionDistance - hit.distance;
            float dx = x - prevX;
            // Without a previous reading, the damping term is zeroed so the first hit after a miss
            // doesn't use an old value.
            if (!hasPrevX) dx = 0;
            prevX = x;
            hasPrevX = true;

            var dt = Time.fixedDeltaTime;
            var newton = -frequency * x - dampingRatio * dx / dt;
            rigidbody.AddForceAtPosition(dir * newton, position, ForceMode2D.Force);
            Debug.DrawRay(position, dir * newton, Color.blue);
        }
        else
        {
            hasPrevX = false;
            Debug.DrawRay(position, dir * groundCheckDistance, Color.white);
        }
    }

    Vector3 getPosition()
    {
        return rigidbody.transform.TransformPoint(offset);
    }

    Vector2 getDirection()
    {
        // Turning the z angle by -90 degrees gives the body's local down direction, (sin z, -cos
        // z).
        float eulerAngle = rigidbody.transform.eulerAngles.z - 90;
        float angle = Mathf.Deg2Rad * eulerAngle;
        return angleToVector2(angle);
    }

    static Vector2 angleToVector2(float angle)
    {
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    /// <summary>
    /// Draws a one-unit ray in the scene view showing where and in which direction the ground is
    /// sampled.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        var position = getPosition();
        Debug.DrawRay(position, getDirection(), Color.red);
    }
}
}
