/*
 * Demo element that queues one order on the faction's order controller, using the inspector's
 * type, platform, weapon, price, supply and time.
 */
using UnityEngine;

public class DemoOrder : DemoElement
{
    public Target.Type type;
    public int platform;
    public int weapon;
    public int price = 50;
    public int supply = 1;
    public float time = 5;

    public override void Init(Faction faction)
    {
        faction.orderController.AddNewOrder(type, platform, weapon, price, supply, time);
    }
}
