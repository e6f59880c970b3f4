/*
 * Leaves particle marks of the chosen EffectType at a set of local points. With autoEmit on, it
 * emits one particle per point each time the object has moved more than minDistance since the last
 * emission.
 */
using UnityEngine;

public class TrackEffect : AObject
{
    public EffectsLibrary.EffectType effect;

    public bool autoEmit;
    public float minDistance;

    public bool visible { get; set; }

    public Vector3[] points;
    private Vector3 previousPosition;

    private EffectsLibrary effectsLibrary;

    void OnEnable()
    {
        if (autoEmit)
        {
            // Reset on enable so that a reused object does not emit at once for the distance it
            // jumped.
            previousPosition = position;
        }
    }

    void Start()
    {
        effectsLibrary = EffectsLibrary.Find();
    }

    void FixedUpdate()
    {
        if (autoEmit)
        {
            // Comparing squared lengths avoids a square root; minDistance 0.5 triggers once the
            // squared distance passes 0.25.
            if ((previousPosition - position).sqrMagnitude > (minDistance * minDistance))
            {
                previousPosition = position;
                EmitEffect();
            }
        }
    }

    public void EmitEffect()
    {
        for (int index = 0; index < points.Length; index++)
        {
            EmitEffect(goTransform.TransformPoint(points[index]));
        }
    }

    /// <summary>
    /// Needs Start to have run, since effectsLibrary is set there.
    /// </summary>
    public void EmitEffect(Vector3 point)
    {
        effectsLibrary.Emit(effect, point);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;

        if (points != null)
        {
            for (int index = 0; index < points.Length; index++)
            {
                Vector3 point = goTransform.TransformPoint(points[index]);

                Gizmos.DrawWireCube(point, new Vector3(0.25f, 0, 0.25f));
            }
        }
    }
}
