/*
 * Runs the faction's two research tracks, weapons and armor, and keeps the list of armories. Each
 * Upgrade has a list of levels with a price and a time. Its level field indexes the next level to
 * research, and the track is completed once level reaches the count of levels. A progress of 1
 * means idle, while values from 0 up to below 1 mean researching. StartUpgrade puts an upgrade on
 * activeUpgrades and listens for completion or cancellation; on completion the controller raises
 * onWeaponUpgraded or onArmorUpgraded by comparing the reference against the two tracks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradesController : MonoBehaviour
{
    [Serializable]
    public class Upgrade
    {
        [Serializable]
        public class Level
        {
            public int price;
            public float time;
        }

        public string name;

        public Armory armory;
        public int level;
        public List<Level> levels;
        public float progress;

        /// <summary>
        /// Valid only while level is below levels.Count, that is, before completed becomes true.
        /// </summary>
        public int price { get { return levels[level].price; } }
        public float time { get { return levels[level].time; } }

        public bool completed { get { return level >= levels.Count; } }
        public bool inProgress { get { return progress < 1; } }

        public event Action<Upgrade> onUpgradeUpdated;
        public event Action<Upgrade> onUpgradeCompleted;
        public event Action<Upgrade> onUpgradeCanceled;

        /// <summary>
        /// Setting progress to 1 leaves the upgrade idle until Start is called.
        /// </summary>
        public void Init()
        {
            progress = 1;
        }

        public void Start()
        {
            if (!completed)
                progress = 0;
        }

        /// <summary>
        /// With time 10 and deltaTime 2.5, progress reaches 1 on the fourth call, which increments
        /// level and raises onUpgradeCompleted. A call made while progress is already 1 raises
        /// onUpgradeCompleted again without changing level.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (progress < 1)
            {
                progress += (deltaTime / time);

                if (progress >= 1)
                {
                    level++;
                    
                    if (onUpgradeCompleted != null)
                        onUpgradeCompleted(this);
                }
                else
                {
                    if (onUpgradeUpdated != null)
                        onUpgradeUpdated(this);
                }
            }
            else
            {
                if (onUpgradeCompleted != null)
                    onUpgradeCompleted(this);
            }
        }

        public void SetArmory(Armory value)
        {
            armory = value;
        }

        /// <summary>
        /// Returns the upgrade to idle without changing level, so the next Start researches the
        /// same level from zero.
        /// </summary>
        public void Cancel()
        {
            progress = 1;

            if (onUpgradeCanceled != null)
                onUpgradeCanceled(this);
        }
    }

    /// <summary>
    /// Matches the two cases handled by GetUpgradeByIndex.
    /// </summary>
    private const int UPGRADES_COUNT = 2;

    public event Action<UpgradesController> onUpdated;
    public event Action<UpgradesController, Upgrade> onWeaponUpgraded;
    public event Action<UpgradesController, Upgrade> onArmorUpgraded;

    public List<Armory> armories { get; private set; }

    public Upgrade weaponsUpgrade;
    public Upgrade armorsUpgrade;

    public List<Upgrade> activeUpgrades { get; private set; }

    public void Init(Faction faction)
    {
        armories = new List<Armory>();

        activeUpgrades = new List<Upgrade>();

        weaponsUpgrade.Init();
        armorsUpgrade.Init();
    }

    /// <summary>
    /// Returns the first active upgrade not yet assigned to an armory through SetArmory, or null if
    /// there is none.
    /// </summary>
    public Upgrade GetActiveUprade()
    {
        for (int i = 0; i < activeUpgrades.Count; i++)
        {
            Upgrade upgrade = activeUpgrades[i];
            if (upgrade.armory == null)
                return upgrade;
        }

        return null;
    }

    public int GetUpgradesCount()
    {
        return UPGRADES_COUNT;
    }

    public Upgrade GetUpgradeByIndex(int index)
    {
        switch (index)
        {
            case 0: return weaponsUpgrade;
            case 1: return armorsUpgrade;
            default: return null;
        }
    }

    /// <summary>
    /// Does nothing for a completed track. The handlers attached here are removed again in
    /// OnUpgradeCompleted or OnUpgradeCanceled.
    /// </summary>
    public void StartUpgrade(Upgrade upgrade)
    {
        if (!upgrade.completed)
        {
            upgrade.Start();

            upgrade.onUpgradeCompleted += OnUpgradeCompleted;
            upgrade.onUpgradeCanceled += OnUpgradeCanceled;

            activeUpgrades.Add(upgrade);

            NotifyOnUpdated();
        }
    }

    void OnUpgradeUpdated(Upgrade upgrade)
    {

    }

    void OnUpgradeCanceled(Upgrade upgrade)
    {
        upgrade.onUpgradeCompleted -= OnUpgradeCompleted;
        upgrade.onUpgradeCanceled -= OnUpgradeCanceled;

        activeUpgrades.Remove(upgrade);

        NotifyOnUpdated();
    }

    void OnUpgradeCompleted(Upgrade upgrade)
    {
        upgrade.onUpgradeCompleted -= OnUpgradeCompleted;
        upgrade.onUpgradeCanceled -= OnUpgradeCanceled;

        activeUpgrades.Remove(upgrade);

        if (upgrade == weaponsUpgrade)
        {
            if (onWeaponUpgraded != null)
                onWeaponUpgraded(this, upgrade);
        }
        else if (upgrade == armorsUpgrade)
        {
            if (onArmorUpgraded != null)
                onArmorUpgraded(this, upgrade);
        }

        NotifyOnUpdated();
    }

    /// <summary>
    /// Sets the level directly, bypassing progress and activeUpgrades, and still raises
    /// onWeaponUpgraded. UpgradeArmor does the same for the armor track.
    /// </summary>
    public void UpgradeWeapons(int level)
    {
        weaponsUpgrade.level = level;

        if (onWeaponUpgraded != null)
            onWeaponUpgraded(this, weaponsUpgrade);
    }

    public void UpgradeArmor(int level)
    {
        armorsUpgrade.level = level;

        if (onArmorUpgraded != null)
            onArmorUpgraded(this, armorsUpgrade);
    }

    public void AddArmory(Armory armory)
    {
        armory.onDestroyed += OnArmoryDestroyed;

        armories.Add(armory);

        NotifyOnUpdated();
    }

    /// <summary>
    /// Only armories are subscribed, in AddArmory, so the cast holds.
    /// </summary>
    private void OnArmoryDestroyed(Target target)
    {
        target.onDestroyed -= OnArmoryDestroyed;

        armories.Remove((Armory)target);

        NotifyOnUpdated();
    }

    private void NotifyOnUpdated()
    {
        if (onUpdated != null)
            onUpdated(this);
    }
}
