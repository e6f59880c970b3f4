/*
 * Demo target whose Hit does nothing, so every hit is ignored.
 */
using UnityEngine;

public class DemoTarget : Target
{
    public override void Hit(Damage damage)
    {
        
    }
}
