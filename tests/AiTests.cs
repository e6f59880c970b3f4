using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AiTests : HostFixture {
	// A small route graph: ground points A, B, C, E and the air point D between A and C.
	//   A(0,0) - D(10,0) - C(20,0) is the short way, over the air point;
	//   A(0,0) - B(10,10) - C(20,0) is the ground way; E(0,30) is linked to nothing.
	private KeyPoint[] BuildGraph() {
		KeyPoint[] points = null;
		EngineLoop.RegisterScene("Graph", () => {
			KeyPoint a = Point("A", 0f, 0f, Target.Type.Ground);
			KeyPoint b = Point("B", 10f, 10f, Target.Type.Ground);
			KeyPoint c = Point("C", 20f, 0f, Target.Type.Ground);
			KeyPoint d = Point("D", 10f, 0f, Target.Type.Air);
			KeyPoint e = Point("E", 0f, 30f, Target.Type.Ground);
			Link(a, b); Link(b, c); Link(a, d); Link(d, c);
			points = new[] { a, b, c, d, e };
			Map map = Make.Component<Map>("Map");
			map.controlPoints = new ControlPoint[0];
			map.keyPoints = points;
		});
		Start("Graph");
		return points;
	}

	private static KeyPoint Point(string name, float x, float z, Target.Type type) {
		KeyPoint point = Make.Component<KeyPoint>(name);
		point.position = new Vector3(x, 0f, z);
		point.type = type;
		point.connections = new List<KeyPoint>();
		return point;
	}

	private static void Link(KeyPoint a, KeyPoint b) {
		a.connections.Add(b);
		b.connections.Add(a);
	}

	[Fact]
	public void KeyPointPathsTakeTheShortestRouteThatTheTypeMayUse() {
		KeyPoint[] p = BuildGraph();
		KeyPoint a = p[0], b = p[1], c = p[2], d = p[3], e = p[4];

		// air: straight over D; both routes are cached, the air one first
		KeyPoint.KeyPath air = a.GetPath(c, Target.Type.Air);
		Assert.Equal(new[] { a, d, c }, air.points);
		Assert.Equal(Target.Type.Air, air.type);
		Assert.Equal(20f, air.length, 3);
		Assert.Equal(2, a.GetPaths(c).Count);
		Assert.Equal(20f, a.GetPathLength(c, Target.Type.Air), 3);

		// ground: around over B, never onto D
		KeyPoint.KeyPath ground = a.GetPath(c, Target.Type.Ground);
		Assert.Equal(new[] { a, b, c }, ground.points);
		Assert.Equal(Target.Type.Ground, ground.type);
		Assert.Equal(2f * Mathf.Sqrt(200f), a.GetPathLength(c), 3);
		Assert.Equal(b, ground.GetNextPoint());
		Assert.Equal(c, ground.GetNextPoint(1));
		Assert.Null(ground.GetNextPoint(2));
		Assert.Equal(b, ground.GetPenultPoint());

		// a ground route with no air point on it is cached once
		Assert.Single(a.GetPaths(b));
		Assert.Equal(new[] { c, b }, c.GetPath(b, Target.Type.Air).points);

		// to itself: a route of one point
		Assert.Equal(new[] { a }, a.GetPath(a).points);
		Assert.Null(a.GetPath(a).GetNextPoint());

		// unreachable: no route, infinite length
		Assert.Null(a.GetPath(e));
		Assert.Null(a.GetPath(e, Target.Type.Air));
		Assert.Equal(Mathf.Infinity, a.GetPathLength(e));

		// the map's nearest point: ground elements skip the air point
		Map map = Map.Find();
		Assert.Equal(d, map.GetKeyPoint(new Vector3(11f, 0f, 1f), Target.Type.Air));
		Assert.Equal(b, map.GetKeyPoint(new Vector3(11f, 0f, 4f), Target.Type.Ground));
	}
}

public class AiScratch : HostFixture {
	static object F(object o, string name) {
		var t = o.GetType();
		while (t != null) {
			var f = t.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
			if (f != null) return f.GetValue(o);
			t = t.BaseType;
		}
		return null;
	}

	[Theory]
	[InlineData(1, 1, 10)]
	[InlineData(1, 1, 11)]
	[InlineData(1, 1, 12)]
	[InlineData(1, 1, 13)]
	[InlineData(1, 1, 14)]
	[InlineData(1, 1, 15)]
	[InlineData(1, 1, 16)]
	[InlineData(1, 1, 17)]
	[InlineData(1, 1, 18)]
	[InlineData(1, 1, 19)]
	[InlineData(1, 1, 20)]
	[InlineData(1, 1, 21)]
	[InlineData(2, 1, 10)]
	[InlineData(2, 1, 11)]
	[InlineData(2, 1, 12)]
	[InlineData(2, 1, 13)]
	[InlineData(2, 1, 14)]
	[InlineData(2, 1, 15)]
	[InlineData(2, 1, 16)]
	[InlineData(2, 1, 17)]
	[InlineData(2, 1, 18)]
	[InlineData(2, 1, 19)]
	[InlineData(2, 1, 20)]
	[InlineData(2, 1, 21)]
	[InlineData(3, 1, 10)]
	[InlineData(3, 1, 11)]
	[InlineData(3, 1, 12)]
	[InlineData(3, 1, 13)]
	[InlineData(3, 1, 14)]
	[InlineData(3, 1, 15)]
	[InlineData(3, 1, 16)]
	[InlineData(3, 1, 17)]
	[InlineData(3, 1, 18)]
	[InlineData(3, 1, 19)]
	[InlineData(3, 1, 20)]
	[InlineData(3, 1, 21)]
	[InlineData(4, 1, 10)]
	[InlineData(4, 1, 11)]
	[InlineData(4, 1, 12)]
	[InlineData(4, 1, 13)]
	[InlineData(4, 1, 14)]
	[InlineData(4, 1, 15)]
	[InlineData(4, 1, 16)]
	[InlineData(4, 1, 17)]
	[InlineData(4, 1, 18)]
	[InlineData(4, 1, 19)]
	[InlineData(4, 1, 20)]
	[InlineData(4, 1, 21)]
	[InlineData(5, 1, 10)]
	[InlineData(5, 1, 11)]
	[InlineData(5, 1, 12)]
	[InlineData(5, 1, 13)]
	[InlineData(5, 1, 14)]
	[InlineData(5, 1, 15)]
	[InlineData(5, 1, 16)]
	[InlineData(5, 1, 17)]
	[InlineData(5, 1, 18)]
	[InlineData(5, 1, 19)]
	[InlineData(5, 1, 20)]
	[InlineData(5, 1, 21)]
	public void Explore(int mode, int difficulty, int seed) {
		UnityEngine.Random.InitState(seed);
		CustomScenario.mode = (CustomScenario.Mode)mode;
		CustomScenario.difficulty = difficulty;
		Start("Boot");
		Wait(1);
		Run("tap customGameButton"); Wait(1);
		Run("tap startButton");
		var sb = new System.Text.StringBuilder();
		for (int t = 0; t < 40; t++) {
			Wait(30);
			Scenario sc = Object.FindObjectOfType<Scenario>();
			sb.Append("t=" + (t + 1) * 30 + " " + EngineLoop.sceneName + "\n");
			if (sc == null || sc.factions == null) break;
			foreach (AIController ai in Object.FindObjectsOfType<AIController>()) {
				var ph = F(ai, "activePhase") as AIData.Opening.Phase;
				var ds = F(ai.tacticModule, "defenceSquads") as System.Collections.Generic.List<AISquad>;
				var dz = F(ai.tacticModule, "defenceZone");
				if (ds.Count > 0) sb.Append($"  DEFENCE {ai.faction.name} squads={ds.Count} zone={(dz == null ? "" : ((KeyPoint)F(dz, "point")).name)}\n");
				var op = F(ai, "opening") as AIData.Opening;
				Faction f = ai.faction;
				var names = new System.Collections.Generic.List<string>();
				foreach (Target e in f.elements) if (e is Structure) names.Add(e.name + (((Structure)e).ready ? "" : "*")); else if (e is Unit u) names.Add(u.platform.componentIndex + "" + u.weapon.componentIndex);
				sb.Append($"  {ai.name} {f.name} op={op?.name} ph={ph?.name} mode={ai.tacticModule.mode} res={f.resources} sup={f.totalSupply}/{f.supplyLimit} pts={ai.controlPoints.Count} up={f.upgradesController.weaponsUpgrade.level}/{f.upgradesController.armorsUpgrade.level} targets={ai.targets.Count} I=e{ai.economicModule.intensity} t{ai.technologyModule.intensity} m{ai.militaryModule.intensity} c{ai.tacticModule.intensity}\n    {string.Join(",", names)}\n");
				foreach (AISquad s in Object.FindObjectsOfType<AISquad>()) if (s.transform.parent == ai.transform && s.units.Count > 0)
					{ sb.Append($"    {s.name} {s.type} n={s.units.Count} mode={s.mode} pos={s.position} loc={s.location} battle={s.inBattle} hp={s.healthRate:0.00} targets={s.targets.Count} prog={s.progress}\n");
					foreach (Unit u in s.units) sb.Append($"      unit {u.position} {u.controller.state} dest={u.movement.destination} moving={u.movement.isMoving} target={u.controller.target}\n"); }
			}
			foreach (Faction f in sc.factions) if (f.player) sb.Append($"  player {f.name} pts={f.elements.Count}\n");
			if (sc.completed) { sb.Append("completed\n"); break; }
		}
		System.IO.File.WriteAllText($"/tmp/explore-{mode}-{difficulty}-{seed}.txt", sb.ToString());
	}
}
