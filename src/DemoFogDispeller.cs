/*
 * Demo fog dispeller that registers with the fog of war on Start. When dynamic, it reports its
 * location each time Utils.IsRangeHigh detects a move beyond DELTA from the last reported spot.
 */
using UnityEngine;

public class DemoFogDispeller : DefaultFogDispeller
{
    const float DELTA = 0.2f;
    public bool dynamic;
    private Vector3 previousPosition;

    void OnEnable()
    {
        previousPosition = position;
    }

    void Start()
    {
        fogOfWar.AddDispeller(this);
    }

    void FixedUpdate()
    {
        if (dynamic && Utils.IsRangeHigh(previousPosition, position, DELTA))
        {
            fogOfWar.DispellerLocationUpdate(this);
            previousPosition = position;
        }
    }
}
