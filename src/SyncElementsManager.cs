/*
 * Keeps the opponent's copy of the local faction in step during a multiplayer match. Local events
 * become byte messages, and incoming messages are applied to opponent avatars. Local structures,
 * harvesters and units get a one-byte network id when they spawn, and every later message names
 * them by that id; the receiving side maps the same ids to the avatars it built. FixedUpdate sends
 * periodic snapshots of moving elements, changed control and mineral points, and statistics.
 * Spawns, removals, captures, upgrades and jumps are sent as they happen.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class SyncElementsManager : MonoBehaviour
{
	const byte NONE = 255;
	/// <summary>
	/// Floats are sent as shorts scaled by this factor, which keeps two decimal places (see
	/// CompressFloat).
	/// </summary>
	const float COMPRESSION_ACCURACY = 100.0f;
	/// <summary>
	/// Size of the id table. Ids run from 0 to 254, and 255 itself is returned to mean "no id" or
	/// "no target".
	/// </summary>
	const int MAX_NETWORKS_ELEMENTS = 255;	
	
	/// <summary>
	/// Send intervals counted in FixedUpdate calls. Tick 0 sends all three kinds, tick 10 sends the
	/// dynamic and static snapshots, and tick 20 sends all three again.
	/// </summary>
	const int SYNC_DYNAMIC_ELEMENTS_DELAY = 2;
	const int SYNC_STATIC_ELEMENTS_DELAY = 5;
	const int SYNC_STATISTIC_MESSAGE_DELAY = 20;

	/// <summary>
	/// Written first in every outgoing message, before the message code.
	/// </summary>
	const byte CHECK_SYNC_MESSAGE = 8;

	/// <summary>
	/// Message codes written after CHECK_SYNC_MESSAGE and matched against the first byte read in
	/// OnSyncMessageReceived.
	/// </summary>
	const byte SPAWN_STRUCTURE = 1;
	const byte SPAWN_HARVESTER = 2;
	const byte SPAWN_UNIT = 3;
	const byte SYNC_DYNAMIC_ELEMENTS = 4;
	const byte DESTROY_ELEMENT = 5;
	const byte SYNC_CONTROL_POINTS = 6;
	const byte CAPTURE_CONTROL_POINT = 7;
	const byte OPPONENT_WEAPONS_UPGRADED = 8;
	const byte SYNC_STATISTIC_MESSAGE = 9;
	const byte UNIT_JUMP = 10;

	Faction playerFaction;
	Faction opponentFaction;

	MultiplayerMatch multiplayerMatch;
	Map map;

	/// <summary>
	/// Own elements keyed by the id from GetNetworkId. This map also resolves incoming target ids,
	/// because the opponent names a target by the id that its owner assigned.
	/// </summary>
	Dictionary<byte, Target> playerNetworkIds = new Dictionary<byte, Target>();
	/// <summary>
	/// Opponent avatars keyed by the id that arrived with their spawn message.
	/// </summary>
	Dictionary<byte, Target> opponentNetworkIds = new Dictionary<byte, Target>();
	/// <summary>
	/// Slot table for own ids. A null slot is free, and GetNetworkId claims the lowest free slot.
	/// </summary>
	Target[] networkElements = new Target[MAX_NETWORKS_ELEMENTS];

	/// <summary>
	/// Own elements included in each dynamic snapshot. The list is filled when a spawn is sent and
	/// emptied by the destroyed handlers.
	/// </summary>
	List<Harvester> harvesters = new List<Harvester>();
	List<Unit> units = new List<Unit>();
	List<Turret> turrets = new List<Turret>();
	/// <summary>
	/// Points changed since the last static send, cleared after each send. A point that changes
	/// twice is listed, and written, twice.
	/// </summary>
	List<ControlPoint> updatedControlPoints = new List<ControlPoint>();
	List<MineralPoint> updatedMineralPoints = new List<MineralPoint>();

	int syncTick;
	/// <summary>
	/// Real time of the last dynamic snapshot received. The gap since then is passed to avatars;
	/// for the first snapshot it is the time since startup.
	/// </summary>
	float lastSyncElementsTime;

	public void Init(MultiplayerMatch match) 
	{
		// Handlers below use the match and the map cached here, so Init has to run before any
		// events fire or messages arrive.
		multiplayerMatch = match;
		multiplayerMatch.onSyncMessageReceived += OnSyncMessageReceived;

		map = Map.Find();
	}

	/// <summary>
	/// Only the local faction is watched, and opponent elements come only from incoming messages.
	/// This must run before the player's first element is added, or that element's spawn is never
	/// sent.
	/// </summary>
	public void SyncFactions(Faction playerFaction, Faction opponentFaction)
	{
		this.playerFaction = playerFaction;
		this.opponentFaction = opponentFaction;

		playerFaction.onElementAdded += OnElementAdded;
		playerFaction.onElementRemoved += OnElementRemoved;

		playerFaction.upgradesController.onWeaponUpgraded += OnPlayerWeaponUpgraded;
	}

	void OnPlayerWeaponUpgraded (UpgradesController controller, UpgradesController.Upgrade updage)
	{
		NetworkWriter writer = new NetworkWriter();
		writer.Write(CHECK_SYNC_MESSAGE);
		writer.Write(OPPONENT_WEAPONS_UPGRADED);
		// The level is cast to a byte, so any level above 255 wraps.
		writer.Write((byte)updage.level);

		multiplayerMatch.SendSyncMessage(writer, true);
	}

	public void SyncMineralPoints(List<MineralPoint> mineralPoints) 
	{
		for (int i = 0; i < mineralPoints.Count; i++) 
		{
			// The list position becomes the point's sync id, and the receiver indexes
			// map.mineralsPoint with it, so both sides need the same order.
			mineralPoints[i].InitSync(i);
			mineralPoints[i].onMineralPointUpdated += OnMineralPointUpdated;
		}
	}

	void OnMineralPointUpdated (MineralPoint mineralPoint)
	{
		updatedMineralPoints.Add(mineralPoint);
	}

	public void SyncControlPoints(ControlPoint[] controlPoints)
	{
		for (int i = 0; i < controlPoints.Length; i++) 
		{
			// As with mineral points, the array position is the id the receiver looks up in
			// map.controlPoints.
			controlPoints[i].InitSync(i);
			controlPoints[i].onStateUpdated += OnControlPointUpdated;
			controlPoints[i].onFactionSet += OnControlPointCaptured;
		}
	}

	void OnControlPointUpdated(ControlPoint controlPoint)
	{
		updatedControlPoints.Add(controlPoint);
	}

	void OnControlPointCaptured (ControlPoint controlPoint, Faction faction)
	{
		NetworkWriter writer = new NetworkWriter();
		writer.Write(CHECK_SYNC_MESSAGE);
		writer.Write(CAPTURE_CONTROL_POINT);
		writer.Write((byte)controlPoint.id);
		// The faction is sent as its index in the match and turned back into a faction with
		// GetFactionByIndex on receipt.
		writer.Write((byte)multiplayerMatch.GetFactionIndex(faction));
		
		multiplayerMatch.SendSyncMessage(writer, true);
	}

	void FixedUpdate() 
	{
		// Layout: a byte count of harvesters, then per harvester its id, position, desired
		// velocity and state. Next come a unit count and per unit its id, position, velocity and
		// target id. Last come a turret count and per turret its id and target id. Because each
		// count is one byte, the lists must stay below 256 entries.
		if(syncTick % SYNC_DYNAMIC_ELEMENTS_DELAY == 0)
		if(harvesters.Count + units.Count + turrets.Count > 0)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.Write(CHECK_SYNC_MESSAGE);
			writer.Write(SYNC_DYNAMIC_ELEMENTS);
			writer.Write((byte)harvesters.Count);
			for (int i = 0; i < harvesters.Count; i++) 
			{
				Harvester harvester = harvesters[i];
				// GetNetworkId returns the id the element already holds, since every element in
				// these lists was registered when its spawn was sent.
				writer.Write(GetNetworkId(harvester));
				WriteCompressedVector(writer, harvester.position);
				WriteCompressedVector(writer, harvester.movement.navMeshAgent.desiredVelocity);
				writer.Write(HarvesterAvatar.ConvertState(harvester));
			}
			writer.Write((byte)units.Count);
			for (int i = 0; i < units.Count; i++) 
			{
				Unit unit = units[i];
				writer.Write(GetNetworkId(unit));
				WriteCompressedVector(writer, unit.position);
				WriteCompressedVector(writer, unit.movement.navMeshAgent.desiredVelocity);
				writer.Write(GetUnitTargetId(unit.controller.target));
			}
			writer.Write((byte)turrets.Count);
			for (int i = 0; i < turrets.Count; i++) 
			{
				Turret turret = turrets[i];
				writer.Write(GetNetworkId(turret));
				writer.Write(GetUnitTargetId(turret.target));
			}
			// Dynamic and statistics snapshots pass false to SendSyncMessage, while one-off events
			// pass true.
			multiplayerMatch.SendSyncMessage(writer, false);
		}

		// Layout: a byte count of control points, then per point its id, state byte and counter
		// short. Next come a byte count of mineral points, then per point its id and one short per
		// crystal. The crystal count itself is not sent.
		if(syncTick % SYNC_STATIC_ELEMENTS_DELAY == 0)
		if(updatedControlPoints.Count > 0 || updatedMineralPoints.Count > 0)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.Write(CHECK_SYNC_MESSAGE);
			writer.Write(SYNC_CONTROL_POINTS);
			writer.Write((byte)updatedControlPoints.Count);
			for (int i = 0; i < updatedControlPoints.Count; i++) 
			{
				ControlPoint point = updatedControlPoints[i];
				byte id = (byte)point.id;
				int state = 0;
				int counter = 0;
				point.GetSyncState(ref state, ref counter);
				writer.Write(id);
				writer.Write((byte)state);
				// The counter is cast to a short, so only values from -32768 to 32767 arrive
				// unchanged.
				writer.Write((short)counter);
			}
			updatedControlPoints.Clear();
			writer.Write((byte)updatedMineralPoints.Count);
			for (int i = 0; i < updatedMineralPoints.Count; i++) 
			{
				MineralPoint point = updatedMineralPoints[i];
				byte id = (byte)point.id;
				writer.Write(id);
				for (int j = 0; j < point.crystals.Length; j++) 
				{
					// Mineral amounts are also cast to shorts.
					writer.Write((short)point.GetMinerals(j));
				}
			}
			updatedMineralPoints.Clear();
			multiplayerMatch.SendSyncMessage(writer, true);
		}

		if(syncTick % SYNC_STATISTIC_MESSAGE_DELAY == 0)
		if(playerFaction != null)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.Write(CHECK_SYNC_MESSAGE);
			writer.Write(SYNC_STATISTIC_MESSAGE);
			// Four Int32 statistics, read back in the same order by the SYNC_STATISTIC_MESSAGE
			// branch.
			writer.Write(playerFaction.statistics.minerals);
			writer.Write(playerFaction.statistics.structures);
			writer.Write(playerFaction.statistics.units);
			writer.Write(playerFaction.statistics.lost);
			multiplayerMatch.SendSyncMessage(writer, false);
		}

		syncTick++;
	}

	void OnSyncMessageReceived (MultiplayerMatch match, NetworkReader networkReader)
	{
		// Reads one code byte and dispatches on it. Each branch reads its fields in exactly the
		// order the matching sender wrote them.
		byte message = networkReader.ReadByte();
		
		if(message == SPAWN_STRUCTURE)
		{
			byte networkId = networkReader.ReadByte();
			int index = networkReader.ReadInt32();
			bool ready = networkReader.ReadBoolean();
			int x = networkReader.ReadInt32();
			int z = networkReader.ReadInt32();
			// The platform is located by grid coordinates, so no local object references need to
			// be shared.
			Platform platform = map.GetPlatform(x, z);
			StructureAvatar structure = opponentFaction.constructor.ConstructStructureAvatar(platform, index, ready);
			structure.id = networkId;
			// Dictionary.Add throws if this id is already mapped. The sender only reuses an id
			// after releasing it, which sends DESTROY_ELEMENT and removes the mapping here first.
			opponentNetworkIds.Add(networkId, structure);
			return;
		}
		
		if(message == SPAWN_HARVESTER)
		{
			byte networkId = networkReader.ReadByte();
			Vector3 position = networkReader.ReadVector3();
			Quaternion rotation = networkReader.ReadQuaternion();
			HarvesterAvatar harvester = opponentFaction.constructor.ConstructHarvesterAvatar(position, rotation);
			harvester.id = networkId;
			opponentNetworkIds.Add(networkId, harvester);
			return;
		}
		
		if(message == SPAWN_UNIT)
		{
			byte networkId = networkReader.ReadByte();
			Vector3 position = networkReader.ReadVector3();
			Quaternion rotation = networkReader.ReadQuaternion();
			int platformIndex = networkReader.ReadInt32();
			int weaponIndex = networkReader.ReadInt32();
			UnitAvatar unit = opponentFaction.constructor.ConstructUnitAvatar(position, rotation, platformIndex, weaponIndex);
			unit.id = networkId;
			opponentNetworkIds.Add(networkId, unit);
			return;
		}

		if(message == SYNC_DYNAMIC_ELEMENTS)
		{
			SyncDynamicElements(networkReader);
			return;
		}

		if(message == SYNC_CONTROL_POINTS)
		{
			SyncControlPoints(networkReader);
			return;
		}
		
		if(message == CAPTURE_CONTROL_POINT)
		{
			int capturePointIndex = networkReader.ReadByte();
			int factionIndex = networkReader.ReadByte();
			// Both the point index and the faction are checked, so an unknown point or an unknown
			// faction leaves the map unchanged.
			if(IsValidIndex(map.controlPoints, capturePointIndex))
			{
				Faction faction = multiplayerMatch.GetFactionByIndex(factionIndex);
				if(faction != null)
				{
					map.controlPoints[capturePointIndex].SetFaction(faction);
				}
			}
			return;
		}

		if(message == DESTROY_ELEMENT)
		{
			byte networkId = networkReader.ReadByte();
			// Unknown ids are ignored. A known avatar has Explose called on it, and its id is
			// freed for the opponent to reuse.
			if(opponentNetworkIds.ContainsKey(networkId))
			{
				opponentNetworkIds[networkId].Explose();
				opponentNetworkIds.Remove(networkId);
			}
		}

		if(message == OPPONENT_WEAPONS_UPGRADED)
		{
			int level = networkReader.ReadByte();
			opponentFaction.upgradesController.UpgradeWeapons(level);
			return;
		}

		if(message == SYNC_STATISTIC_MESSAGE)
		{
			int minerals = networkReader.ReadInt32();
			int structures = networkReader.ReadInt32();
			int units = networkReader.ReadInt32();
			int lost = networkReader.ReadInt32();

			// The four values are read before the null check, so the reader is fully consumed
			// either way.
			if(opponentFaction != null)
			{
				opponentFaction.statistics.SyncData(minerals, structures, units, lost);
			}
		}

		if(message == UNIT_JUMP)
		{
			byte networkId = networkReader.ReadByte();
			if(opponentNetworkIds.ContainsKey(networkId))
			{
				// The jump end points are read only when the id names a UnitAvatar.
				UnitAvatar unit = opponentNetworkIds[networkId] as UnitAvatar;
				if(unit != null)
				{
					Vector3 pointA = networkReader.ReadVector3();
					Vector3 pointB = networkReader.ReadVector3();
					unit.movement.Jump(pointA, pointB);
				}
			}
		}
	}
	
	void OnElementAdded (Faction faction, Target element)
	{
		// Types are tested in the order Structure, Harvester, Unit. Elements of any other kind are
		// not announced.
		Structure structure = element as Structure;
		if(structure != null)
		{
			SendStructureSpawnCommand(faction, structure);
			return;
		}
		
		Harvester harvester = element as Harvester;
		if(harvester != null)
		{
			SendHarvesterSpawnCommand(faction, harvester);
			return;
		}
		
		Unit unit = element as Unit;
		if(unit != null)
		{
			SendUnitSpawnCommand(faction, unit);
			return;
		}
	}
	
	void OnElementRemoved (Faction faction, Target target)
	{
		// Only elements that hold an id produce a destroy message. ReleaseNetworkId returns 255
		// for all others.
		byte networkId = ReleaseNetworkId(target);
		if(networkId != MAX_NETWORKS_ELEMENTS)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.Write(CHECK_SYNC_MESSAGE);
			writer.Write(DESTROY_ELEMENT);
			writer.Write(networkId);
			
			multiplayerMatch.SendSyncMessage(writer, true);
		}
	}

	void SyncControlPoints(NetworkReader networkReader)
	{
		int controlPointsCount = networkReader.ReadByte();
		for (int i = 0; i < controlPointsCount; i++) 
		{
			int id = networkReader.ReadByte();
			int state = networkReader.ReadByte();
			int counter = networkReader.ReadInt16();

			// An entry with an unknown id is still read in full, which leaves the reader
			// positioned at the next entry.
			if(IsValidIndex(map.controlPoints, id))
			{
				map.controlPoints[id].SyncState(state, counter);
			}
		}
		int mineralPointsCount = networkReader.ReadByte();
		for (int i = 0; i < mineralPointsCount; i++) 
		{
			int id = networkReader.ReadByte();
			// An entry's length depends on the local crystal count, so after an unknown id the
			// rest of the message cannot be parsed and reading stops.
			if(!IsValidIndex(map.mineralsPoint, id))
			{
				return;
			}
			MineralPoint mineralPoint = map.mineralsPoint[id];
			for (int j = 0; j < mineralPoint.crystals.Length; j++) 
			{
				mineralPoint.SetMinerals(j, networkReader.ReadInt16());
			}
		}
	}

	void SyncDynamicElements(NetworkReader networkReader)
	{
		// Measured between received snapshots, not between sends, so a late message produces a
		// larger delay.
		float timeDelay = (Time.realtimeSinceStartup - lastSyncElementsTime);

		lastSyncElementsTime = Time.realtimeSinceStartup;

		int harvestersNumber = networkReader.ReadByte();
		for (int i = 0; i < harvestersNumber; i++) 
		{
			byte id = networkReader.ReadByte();
			Vector3 position = ReadCompressedVector(networkReader);
			Vector3 velocity = ReadCompressedVector(networkReader);
			byte state = networkReader.ReadByte();
			// All fields are read before the lookup, so a missing avatar, or an id that maps to
			// another avatar type, does not shift later entries.
			if(opponentNetworkIds.ContainsKey(id) && opponentNetworkIds[id] is HarvesterAvatar)
			{
				HarvesterAvatar harvester = (HarvesterAvatar)opponentNetworkIds[id];
				harvester.SyncPosition(position, velocity, timeDelay);
				harvester.SyncState(state);
			}
		}

		int unitsNumber = networkReader.ReadByte();
		for (int i = 0; i < unitsNumber; i++) 
		{
			byte id = networkReader.ReadByte();
			Vector3 position = ReadCompressedVector(networkReader);
			Vector3 velocity = ReadCompressedVector(networkReader);
			byte targetId = networkReader.ReadByte();
			if(opponentNetworkIds.ContainsKey(id) && opponentNetworkIds[id] is UnitAvatar)
			{
				UnitAvatar unit = (UnitAvatar)opponentNetworkIds[id];
				unit.SyncPosition(position, velocity, timeDelay);
				// A target id of 255, or one that is not among own elements, resolves to a null
				// target.
				unit.SetTarget(GetAvatarTargetById(targetId));
			}
		}

		int turretsNumber = networkReader.ReadByte();
		for (int i = 0; i < turretsNumber; i++) 
		{
			byte id = networkReader.ReadByte();
			byte targetId = networkReader.ReadByte();
			if(opponentNetworkIds.ContainsKey(id) && opponentNetworkIds[id] is TurretAvatar)
			{
				TurretAvatar turret = (TurretAvatar)opponentNetworkIds[id];
				turret.SetTarget(GetAvatarTargetById(targetId));
			}
		}
	}

	/// <summary>
	/// Guards ids read from the network. A null collection counts as invalid.
	/// </summary>
	static bool IsValidIndex(System.Collections.ICollection collection, int index)
	{
		return collection != null && index >= 0 && index < collection.Count;
	}

	#region COMPRESSION
	void WriteCompressedVector (NetworkWriter writer, Vector3 vector)
	{
		writer.Write(CompressFloat(vector.x));
		writer.Write(CompressFloat(vector.y));
		writer.Write(CompressFloat(vector.z));
	}

	Vector3 ReadCompressedVector (NetworkReader reader)
	{
		return new Vector3(DecompressFloat(reader.ReadInt16()), DecompressFloat(reader.ReadInt16()), DecompressFloat(reader.ReadInt16()));
	}

	/// <summary>
	/// Scales by 100 and truncates toward zero, so 12.345 becomes 1234 and decodes as 12.34. Only
	/// values within about ±327.67 fit in a short.
	/// </summary>
	short CompressFloat (float value)
	{
		return (short)(value * COMPRESSION_ACCURACY);
	}

	float DecompressFloat(short value)
	{
		return value / COMPRESSION_ACCURACY;
	}
	#endregion

	byte ReleaseNetworkId(Target element)
	{
		// ContainsValue scans the whole dictionary. The slot is then found through element.id,
		// which the spawn senders set to the id from GetNetworkId.
		if(playerNetworkIds.ContainsValue(element))
		{
			networkElements[element.id] = null;
			byte id = element.id;
			playerNetworkIds.Remove(id);
			return id;
		}
		else return MAX_NETWORKS_ELEMENTS;
	}

	byte GetNetworkId(Target element)
	{
		// An element that is already registered keeps its id. Otherwise the lowest free slot is
		// claimed: with slots 0 and 2 taken, the result is 1. When all 255 slots are full, 255 is
		// returned and the element stays unregistered.
		if(playerNetworkIds.ContainsValue(element))
		{
			return element.id;
		}
		else
		{
			for (int i = 0; i < networkElements.Length; i++) 
			{
				if(networkElements[i] == null)
				{
					networkElements[i] = element;
					playerNetworkIds.Add((byte)i, element);
					return (byte)i;
				}
			}

			return MAX_NETWORKS_ELEMENTS;
		}
	}

	byte GetUnitTargetId(Target target)
	{
		// Sends the target's own id field. For an opponent avatar that is the id its owner
		// assigned, so the owner finds the target in its playerNetworkIds.
		return (target != null)? target.id : (byte)MAX_NETWORKS_ELEMENTS;
	}

	Target GetAvatarTargetById(byte targetId)
	{
		return (playerNetworkIds.ContainsKey(targetId))? playerNetworkIds[targetId] : null;
	}

	void SendStructureSpawnCommand (Faction faction, Structure structure)
	{
		int platformX = 0;
		int platformZ = 0;
		// Nothing is sent unless the structure's grid cell is found on the map.
		if(map.FindStructure(structure, ref platformX, ref platformZ))
		{
			byte networkId = GetNetworkId(structure);
			// The id is stored even when it is 255, that is, when no slot was free.
			structure.id = networkId;
			if(networkId != MAX_NETWORKS_ELEMENTS)
			{
				int index = faction.constructor.GetStructureIndex(structure);
				NetworkWriter writer = new NetworkWriter();
				writer.Write(CHECK_SYNC_MESSAGE);
				writer.Write(SPAWN_STRUCTURE);
				writer.Write(networkId);
				writer.Write(index);
				writer.Write(structure.ready);
				writer.Write(platformX);
				writer.Write(platformZ);
				multiplayerMatch.SendSyncMessage(writer, true);

				// Only turrets join the dynamic snapshot. Other structures send nothing more after
				// their spawn except their removal.
				Turret turret = structure as Turret;
				if(turret != null)
				{
					turret.onDestroyed += OnTurretDestroyed;
					turrets.Add(turret);
				}
			}
		}
	}

	void OnTurretDestroyed (Target target)
	{
		Turret turret = (Turret)target;
		turret.onDestroyed -= OnTurretDestroyed;
		turrets.Remove(turret);
	}

	void SendHarvesterSpawnCommand (Faction faction, Harvester harvester)
	{
		byte networkId = GetNetworkId(harvester);
		// The id is stored on the harvester so ReleaseNetworkId can free its slot later.
		harvester.id = networkId;
		if(networkId != MAX_NETWORKS_ELEMENTS)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.Write(CHECK_SYNC_MESSAGE);
			writer.Write(SPAWN_HARVESTER);
			writer.Write(networkId);
			writer.Write(harvester.position);
			writer.Write(harvester.rotation);
			
			multiplayerMatch.SendSyncMessage(writer, true);

			harvester.onDestroyed += OnHarvesterDestroyed;
			harvesters.Add(harvester);
		}
	}

	void OnHarvesterDestroyed (Target target)
	{
		Harvester harvester = (Harvester)target;
		harvester.onDestroyed -= OnHarvesterDestroyed;
		harvesters.Remove(harvester);
	}
	
	void SendUnitSpawnCommand (Faction faction, Unit unit)
	{
		// Units without a free slot get 255 and are neither announced nor tracked in snapshots or
		// jumps.
		byte networkId = GetNetworkId(unit);
		unit.id = networkId;
		if(networkId != MAX_NETWORKS_ELEMENTS)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.Write(CHECK_SYNC_MESSAGE);
			writer.Write(SPAWN_UNIT);
			writer.Write(networkId);
			writer.Write(unit.position);
			writer.Write(unit.rotation);
			writer.Write(unit.platform.componentIndex);
			writer.Write(unit.weapon.componentIndex);
			
			multiplayerMatch.SendSyncMessage(writer, true);

			unit.onDestroyed += OnUnitDestroyed;
			// Jump events are followed only for units whose spawn was sent, and the handler is
			// detached again in OnUnitDestroyed.
			unit.movement.onJump += OnUnitJump;
			units.Add(unit);
		}
	}
	
	void OnUnitDestroyed (Target target)
	{
		Unit unit = (Unit)target;
		unit.onDestroyed -= OnUnitDestroyed;
		unit.movement.onJump -= OnUnitJump;
		units.Remove(unit);
	}

	void OnUnitJump (Movement movement, Vector3 pointA, Vector3 pointB)
	{
		// The unit is recovered from its movement component, and its existing id names it in the
		// jump message.
		Target target = movement.GetMaster();
		byte networkId = GetNetworkId(target);
		if(networkId != MAX_NETWORKS_ELEMENTS)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.Write(CHECK_SYNC_MESSAGE);
			writer.Write(UNIT_JUMP);
			writer.Write(networkId);
			// The full end points are written uncompressed, unlike the snapshot positions, and the
			// receiver replays the jump between them.
			writer.Write(pointA);
			writer.Write(pointB);
			
			multiplayerMatch.SendSyncMessage(writer, true);
		}
	}
}
