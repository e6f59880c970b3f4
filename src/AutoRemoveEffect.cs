/*
 * Removes the effect once the time summed since it was last enabled exceeds delay.
 */
using UnityEngine;

public class AutoRemoveEffect : Effect
{
    public float delay;

    protected float timer;

    void OnEnable()
    {
        timer = 0.0f;
    }

    void FixedUpdate()
    {
        if ((timer += Time.deltaTime) > delay)
        {
            Remove();
        }
    }
}
