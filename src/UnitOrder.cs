/*
 * Holds one queued unit build with its design indices, cost, supply and build time, and reports
 * its state through events. Progress runs from 0 to 1 and advances only when the owner calls
 * Update.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitOrder
{
    public Target.Type type;

    public int platformIndex;
    public int weaponIndex;

    public int price;
    public int supply;

    public float time;

    public UnitOrder(Target.Type type, int platformIndex, int weaponIndex, int price, int supply, float time)
    {
        this.type = type;
        this.platformIndex = platformIndex;
        this.weaponIndex = weaponIndex;
        
        this.price = price;
        this.supply = supply;

        this.time = time;
    }

    public event Action<UnitOrder> onUpdated;
    public event Action<UnitOrder> onCompleted;
    public event Action<UnitOrder> onCanceled;
    public event Action<UnitOrder> onDisabled;

    public Factory factory { get; private set; }
    public float progress { get; private set; }

    public bool disabled { get; private set; }

    public void SetFactory(Factory value)
    {
        factory = value;
    }

    /// <summary>
    /// Each call adds deltaTime/time, clamped to [0, 1]. With time 4 and deltaTime 1, the fourth
    /// call reaches exactly 1 and raises onCompleted instead of onUpdated.
    /// </summary>
    public void Update(float deltaTime)
    {
        progress = Mathf.Clamp01(progress + (deltaTime / time));

        if (progress == 1)
        {
            Completed();
        }
        else
        {
            if (onUpdated != null)
                onUpdated(this);
        }
    }

    public void Completed()
    {
        if (onCompleted != null)
            onCompleted(this);
    }

    public void Cancel()
    {
        if (onCanceled != null)
            onCanceled(this);
    }

    public void SetDisable(bool value)
    {
        disabled = value;

        if (onDisabled != null)
            onDisabled(this);
    }
}
