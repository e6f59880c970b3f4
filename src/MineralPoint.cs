/*
 * Tracks the mineral stock of each crystal in a deposit, starting each at maxMineralsPerCrystal,
 * and mirrors every change on its CrystalView. Workers get a crystal and an approach point from
 * GetMiningPoint, then draw minerals with CollectMinerals, which raises onMineralPointUpdated.
 * SetMinerals writes a value directly without raising it. Crystal ids index the crystals array.
 */
using System;
using UnityEngine;

public class MineralPoint : AObject
{
	public struct MiningPoint
	{
		public Vector3 point;
		public Vector3 location;
		public int id;

		public MiningPoint(Vector3 location, Vector3 point, int id)
		{
			this.point = point;
			this.location = location;
			this.id = id;
		}
	}

	private const int MIN_MINDING_VALUE = 5;
	private const int NEXT_CRYSTAL_OFFSET = 2;

	public event Action<MineralPoint> onMineralPointUpdated;

	public CrystalView[] crystals;
	public int maxMineralsPerCrystal = 500;

	private int[] crystalsMinerals;
	private int crystalTicks;

	private void Awake()
	{
		crystalsMinerals = new int[crystals.Length];
		for (int i = 0; i < crystalsMinerals.Length; i++)
		{
			crystalsMinerals[i] = maxMineralsPerCrystal;
			// Forced so the full mesh is set even while the crystal is hidden.
			crystals[i].SetProgress(1.0f, true);
		}
	}

	public void InitSync(int id)
	{
		this.id = id;
	}

	public MiningPoint GetMiningPoint(Vector3 location)
	{
		// Stepping by 2 spreads successive workers across crystals. On an even count the step
		// keeps to one half of them, so each pass moves on by one: with 4 the ids run 2,1,3,2,0,3.
		crystalTicks += NEXT_CRYSTAL_OFFSET;

		var shift = crystals.Length % NEXT_CRYSTAL_OFFSET == 0 ? crystalTicks / crystals.Length : 0;
		var id = (crystalTicks + shift) % crystals.Length;
		var crysral = crystals[id];

		return new MiningPoint(Map.GetNavMeshPoint(crysral.miningLocation, 48, 1.0f), crysral.position, id);
	}

	public int CollectMinerals(int value, int id)
	{
		if (crystalsMinerals[id] > 0)
		{
			// Example: with 30 left and 50 requested, the call yields 30 and empties the crystal.
			var amount = Mathf.Min(value, crystalsMinerals[id]);
			crystalsMinerals[id] -= amount;
			crystals[id].SetProgress((float) crystalsMinerals[id]/maxMineralsPerCrystal);

			if (onMineralPointUpdated != null)
				onMineralPointUpdated(this);

			return amount;
		}

		// An empty crystal still yields MIN_MINDING_VALUE, and its stock stays at zero.
		return MIN_MINDING_VALUE;
	}

	public int GetMinerals(int id)
	{
		return crystalsMinerals[id];
	}

	public int id { get; set; }

	public void SetMinerals(int id, int value)
	{
		crystalsMinerals[id] = value;
		crystals[id].SetProgress((float) crystalsMinerals[id]/maxMineralsPerCrystal);
	}
}
