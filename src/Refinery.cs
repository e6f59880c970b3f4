/*
 * Runs a single harvester for its faction. After a delay it builds one and sends it between the
 * mineral point the map returns for this faction and position and a spot beside the refinery,
 * paying the faction for each load brought back. The loop goes from the mining point to
 * OnMiningCompleted, then the return trip, then OnUploadCopmleted, and back to mining. After the
 * harvester is destroyed, the refinery waits harvesterRespawnDelay before building another.
 * Without a mineral point a harvester is still built, but it is never given work.
 */
using UnityEngine;
using UnityEngine.AI;

public class Refinery : Structure {
	public float harvesterRespawnDelay = 10f;
	public float harvesterSpawnDelay = 1f;
	public float harvesterMiningTime = 5f;
	public int harveseterIncome = 25;
	
	
	private Harvester harvester;
	private MineralPoint mineralPoint;

	private float timer;
	
	private Map mapReference;
	
	private Map map {
		get {
			if (mapReference == null)
			    mapReference = Map.Find();

			return mapReference;
		}
	}

    public override void Init(Faction faction) {
		base.Init(faction);
		
		mineralPoint = map.GetMineralPoint(faction, this.position);
		
		// The first harvester waits only the short spawn delay; later respawns use
		// harvesterRespawnDelay.
		timer = harvesterSpawnDelay;
	}

	void FixedUpdate() {
		if (ready && harvester == null) {
			timer -= Time.deltaTime;
			if (timer <= 0f) {
				var harvesterLocation = GetRefineryPoint();
				var harvesterRotation = mineralPoint != null ? Quaternion.LookRotation(mineralPoint.position - position, Vector3.up) : this.rotation;
				harvester = faction.constructor.ConstructHarvester(harvesterLocation, harvesterRotation);
				harvester.onDestroyed += OnHarvesterDestroyed;
				harvester.onMiningCompleted += OnMiningCompleted;
				harvester.onUploadCopmleted += OnUploadCopmleted;
				InitHarvesterWork();
			}
		}
	}
	
	private void OnUploadCopmleted(Harvester harvester) {
		faction.Income(harvester.resources);
		InitHarvesterWork();
	}
	
	private void OnMiningCompleted(Harvester harvester) {
	    // The harvester carries whatever CollectMinerals returns for the income amount and its
	    // mining point id, then heads to a point one unit from the refinery on its own side.
	    harvester.resources = mineralPoint.CollectMinerals(harveseterIncome, harvester.miningPoint.id);
		harvester.Return(GetRefineryPoint(harvester.position));
	}
	
	private void OnHarvesterDestroyed(Target target) {
		harvester.onDestroyed -= OnHarvesterDestroyed;
		harvester.onMiningCompleted -= OnMiningCompleted;
		harvester.onUploadCopmleted -= OnUploadCopmleted;
		harvester = null;
		timer = harvesterRespawnDelay;
	}
	
	override protected void OnDestroyed() {
		if (harvester != null) {
			harvester.onDestroyed -= OnHarvesterDestroyed;
			harvester.onMiningCompleted -= OnMiningCompleted;
			harvester.onUploadCopmleted -= OnUploadCopmleted;
			// Handlers are removed first, so nothing the harvester raises while exploding reaches
			// this refinery.
			harvester.Explose();
			harvester = null;
		}
	}
	
	private void InitHarvesterWork() {
		if (mineralPoint != null) {
			harvester.Release();
			harvester.miningTime = harvesterMiningTime;
			harvester.Follow(mineralPoint.GetMiningPoint(harvester.position));
		}
	}
	
	private Vector3 GetRefineryPoint() {
		// This point lies one unit from the refinery toward the minerals before it is snapped to
		// the nav mesh; for example, a refinery at (0,0,0) and minerals at (10,0,0) give (1,0,0).
		var location = mineralPoint != null ? position + (mineralPoint.position - position).normalized : position;

		return Map.GetNavMeshPoint(location, 48, 1f);
	}

	public Vector3 GetRefineryPoint(Vector3 location) {
		var point = position + (location - position).normalized;
		return Map.GetNavMeshPoint(point, 48, 1f);
	}
}
