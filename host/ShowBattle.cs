/*
 * Writes a text snapshot of the running battle into the given StringBuilder, finding the scene's
 * objects with FindObjectOfType. Print picks the faction list, writes a header per faction
 * followed by each of its elements through Element, then the tutorial pointer and any neutral or
 * contested points. Point, Number and Percent give every coordinate and rate the same short,
 * culture-invariant form. If no map or faction list is found, nothing is written.
 */
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The `show` part for a battle: the camera, then each faction's resources, supply and limit,
/// the control points it holds, and its elements (kind, position, health), one a line; then the
/// neutral points and those being taken. Enemies hidden by the fog are marked so; a spectator's
/// faction is "watched".
/// </summary>
public static class ShowBattle {
	public static void Print(StringBuilder text) {
		Scenario scenario = Object.FindObjectOfType<Scenario>();
		Map map = Object.FindObjectOfType<Map>();
		// the Demo scene stages its factions without a Scenario
		Faction[] factions = scenario != null ? (scenario.factions == null ? null : scenario.factions.ToArray()) : Object.FindObjectsOfType<Faction>();
		if (map == null || factions == null)
			return;

		DynamicCamera camera = Object.FindObjectOfType<DynamicCamera>();
		if (camera != null)
			text.Append("camera ").Append(Point(camera.position)).Append(" zoom ").Append(Number(camera.zoom)).Append('\n');

		PlayerContoller player = Object.FindObjectOfType<PlayerContoller>();
		foreach (Faction faction in factions) {
			// a faction the map had no start point for was never set up
			if (faction.elements == null)
				continue;
			text.Append("faction ").Append(faction.name);
			if (faction.player)
				text.Append(" (player)");
			else if (player != null && player.faction == faction)
				text.Append(" (watched)");
			text.Append(": resources ").Append(faction.resources)
				.Append(", supply ").Append(faction.totalSupply).Append('/').Append(faction.supplyLimit)
				.Append(", points");
			// Point numbers are indices into map.controlPoints, the same indices used in the point
			// lines below.
			for (int i = 0; i < map.controlPoints.Length; i++)
				if (map.controlPoints[i].faction == faction)
					text.Append(' ').Append(i);
			if (faction.player && player != null && player.unitSelection != null)
				text.Append(", selected ").Append(player.unitSelection.selectedUnitsCount);
			text.Append('\n');

			foreach (Target element in faction.elements)
				text.Append("  ").Append(Element(faction, element)).Append('\n');
		}

		TutorialPointer pointer = Object.FindObjectOfType<TutorialPointer>();
		if (pointer != null && pointer.show)
			text.Append("pointer ").Append(Point(pointer.position)).Append('\n');

		for (int i = 0; i < map.controlPoints.Length; i++) {
			ControlPoint point = map.controlPoints[i];
			ControlPointController controller = point.controller;
			// Only neutral or contested points get a line. A held, unchallenged point shows up
			// only in its owner's faction line.
			if (point.faction == null || controller.challenger != null) {
				text.Append("point ").Append(i).Append(' ').Append(Point(point.position))
					.Append(point.faction == null ? " neutral" : " of " + point.faction.name);
				if (controller.challenger != null)
					text.Append(", taken by ").Append(controller.challenger.name).Append(' ').Append(Percent(1f - controller.power));
				text.Append('\n');
			}
		}
	}

	static string Element(Faction faction, Target element) {
		StringBuilder line = new StringBuilder();
		Unit unit = element as Unit;
		Structure structure = element as Structure;
		if (unit != null) {
			UnitConstructor constructor = faction.constructor;
			// Platform and weapon names are looked up by componentIndex in this faction's own
			// constructor.
			line.Append("Unit ").Append(constructor.platforms[unit.platform.componentIndex].name)
				.Append('+').Append(constructor.weapons[unit.weapon.componentIndex].name)
				.Append(' ').Append(unit.controller.state);
		} else {
			line.Append(element.name);
			Harvester harvester = element as Harvester;
			if (harvester != null)
				line.Append(' ').Append(harvester.state);
		}
		line.Append(' ').Append(Point(element.position)).Append(" health ").Append(Percent(element.heathRate));
		if (structure != null && structure.state != Structure.State.Default) {
			line.Append(' ').Append(structure.state);
			if (structure.state == Structure.State.Construction)
				line.Append(' ').Append(Percent(structure.construtionProgress));
		}
		// Marked only for a faction that is not an ally and whose element is disabled.
		if (!faction.ally && element.disable)
			line.Append(" hidden");
		return line.ToString();
	}

	static string Point(Vector3 p) {
		// The z coordinate is printed as the second value; y is left out.
		return "(" + Number(p.x) + ", " + Number(p.z) + ")";
	}

	static string Number(float value) {
		string text = value.ToString("0.#", CultureInfo.InvariantCulture);
		// "0.#" keeps at most one decimal, so 3.14 prints as "3.1". A small negative such as -0.04
		// would round to "-0" and is printed as "0".
		return text == "-0" ? "0" : text;
	}

	static string Percent(float rate) {
		// Mathf.RoundToInt rounds halves to the even integer, so 0.875 gives 87.5 and prints as
		// "88%".
		return Mathf.RoundToInt(rate * 100f) + "%";
	}
}
