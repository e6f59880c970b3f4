/*
 * Keeps a faction's queue of unit orders and the supply they reserve. Init must run first, because
 * it creates the orders list and subscribes to the faction's element removals and the
 * constructor's structure completions. Queuing an order adds its supply to reservedSupply, and
 * cancelling or completing it releases that supply; each change is followed by
 * faction.OnSupplyUpdated. Orders whose required structures are lost are disabled, and re-enabled
 * once a newly built structure satisfies them again.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitOrdersController : MonoBehaviour
{
    public event System.Action<UnitOrdersController, UnitOrder> onOrderAdded;
    public event System.Action<UnitOrdersController, UnitOrder> onOrderCompleted;
    public event System.Action<UnitOrdersController, UnitOrder> onOrderDisabled;
    public event System.Action<UnitOrdersController, UnitOrder> onOrderCanceled;

    public event System.Action<UnitOrdersController> onOrdersListUpdated;

    public List<UnitOrder> orders { get; private set; }

    public int maxOrdersCount = 5;

    private Faction faction;

    public int reservedSupply { get; private set; }

    /// <summary>
    /// Only reports whether the queue is below maxOrdersCount; AddNewOrder does not check this
    /// limit itself.
    /// </summary>
    public bool isReadyForOrder { get { return orders.Count < maxOrdersCount; } }

    public void Init(Faction faction)
    {
        this.faction = faction;

        orders = new List<UnitOrder>();

        faction.onElementRemoved += OnElementRemoved;
        faction.constructor.onStructureConstructed += OnStructureConstructed;
    }

    /// <summary>
    /// No onOrderDisabled is raised here. Re-enabling is reported only through each order's own
    /// onDisabled event.
    /// </summary>
    void OnStructureConstructed(UnitConstructor constructor, Structure structure)
    {
        for (int i = 0; i < orders.Count; i++)
        {
            UnitOrder order = orders[i];

            if (order.disabled && faction.CheckAvailability(faction.constructor.GetRequiredStructures(order.platformIndex, order.weaponIndex)))
            {
                order.SetDisable(false);
            }
        }
    }

    /// <summary>
    /// Only structure removals can break requirements. The faction parameter shadows the field and
    /// is the one used.
    /// </summary>
    void OnElementRemoved(Faction faction, Target element)
    {
        if ((element as Structure) != null)
        {
            for (int i = 0; i < orders.Count; i++)
            {
                UnitOrder order = orders[i];

                if (!order.disabled && !faction.CheckAvailability(faction.constructor.GetRequiredStructures(order.platformIndex, order.weaponIndex)))
                {
                    order.SetDisable(true);

                    if (onOrderDisabled != null)
                        onOrderDisabled(this, order);
                }
            }
        }
    }

    /// <summary>
    /// Counts orders that have no factory yet, match the type and are not disabled. GetOrder
    /// returns the earliest-queued order meeting the same test.
    /// </summary>
    public int GetOrdersCount(Target.Type type)
    {
        int count = 0;

        for (int i = 0; i < orders.Count; i++)
        {
            UnitOrder order = orders[i];

            if (order.factory == null && order.type == type && !order.disabled)
                count++;
        }

        return count;
    }

    public UnitOrder GetOrder(Target.Type type)
    {
        for (int i = 0; i < orders.Count; i++)
        {
            UnitOrder order = orders[i];

            if (order.factory == null && order.type == type && !order.disabled)
                return order;
        }

        return null;
    }

    /// <summary>
    /// Takes the type, indices, price, supply and build time from a GetUnitParams result.
    /// </summary>
    public void AddNewOrder(UnitConstructor.UnitParams unitParams)
    {
        AddNewOrder(unitParams.type, unitParams.platformIndex, unitParams.weaponIndex, unitParams.price, unitParams.supply, unitParams.constructTime);
    }

    public void AddNewOrder(Target.Type type, int platformIndex, int weaponIndex, int price, int supply, float time)
    {
        UnitOrder order = new UnitOrder(type, platformIndex, weaponIndex, price, supply, time);

        order.onCompleted += OnOrderCompleted;

        orders.Add(order);

        if (onOrderAdded != null)
            onOrderAdded(this, order);

        NotifyOnOrderListUpdated();

        reservedSupply += supply;
        faction.OnSupplyUpdated();
    }

    public void CancelOrder(int orderIndex)
    {
        CancelOrder(orders[orderIndex]);
    }

    /// <summary>
    /// Supply is released before the order's own Cancel event, and onOrderCanceled fires after the
    /// order is removed from the list.
    /// </summary>
    public void CancelOrder(UnitOrder order)
    {
        reservedSupply -= order.supply;
        faction.OnSupplyUpdated();

        order.Cancel();

        orders.Remove(order);

        if (onOrderCanceled != null)
            onOrderCanceled(this, order);

        NotifyOnOrderListUpdated();
    }

    private void NotifyOnOrderListUpdated()
    {
        if (onOrdersListUpdated != null)
            onOrdersListUpdated(this);
    }

    /// <summary>
    /// onOrderCompleted fires before removal, so listeners still find the order in orders.
    /// </summary>
    private void OnOrderCompleted(UnitOrder order)
    {
        reservedSupply -= order.supply;
        faction.OnSupplyUpdated();

        if (onOrderCompleted != null)
            onOrderCompleted(this, order);

        orders.Remove(order);

        NotifyOnOrderListUpdated();
    }
}
