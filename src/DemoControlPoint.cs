/*
 * Demo element that gives its control point to the faction passed to Init.
 */
using UnityEngine;

public class DemoControlPoint : DemoElement
{
    public ControlPoint controlPoint;

    public override void Init(Faction faction)
    {
        controlPoint.SetFaction(faction);
    }
}
