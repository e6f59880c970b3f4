/*
 * Loads the Demo scene and waits until half a second past the DemoScenario's snapshotDelya, then
 * checks that time has stopped. Once frozen, it compares the staged state with the scenario's own
 * fields: the player's resources and supply on the HUD, the elements of both factions, and the
 * constructor screen shown in place of the HUD.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DemoSceneTests : HostFixture {
	[Fact]
	public void DemoStagesTheFactionsOpensTheConstructorAndFreezesTime() {
		Start("Demo");
		DemoScenario demo = Object.FindObjectOfType<DemoScenario>();
		// The two waits bracket the freeze. At snapshotDelya - 0.5 s time still runs at scale 1,
		// and one second later it is 0.
		Wait(demo.snapshotDelya - 0.5f);
		Assert.Equal(1f, Time.timeScale);
		Wait(1f);
		Assert.Equal(0f, Time.timeScale);

		Faction[] factions = Object.FindObjectsOfType<Faction>();
		Faction player = factions.Single(f => f.player);
		Faction enemy = factions.Single(f => !f.player);
		HUD hud = Object.FindObjectOfType<HUD>();
		Assert.Equal(demo.resources, player.resources);
		Assert.Equal("$" + demo.resources, hud.resourcesBar.resourcesLabel.text);
		Assert.Equal(demo.limit + "/" + demo.maxLimit, hud.resourcesBar.supplyLabel.text);
		Assert.Equal(demo.selectionUnitsCount.ToString(), hud.selectionButton.view.countLabel.text);

		// the built refinery sends out its harvester after 1 s
		Assert.Equal(new[] { "Refinery", "Factory", "Unit", "Unit", "Harvester" }, player.elements.Select(e => e.name));
		Assert.Equal(Structure.State.Construction, ((Structure)player.elements[1]).state);
		Assert.Equal(player, demo.playerSettings.elements.OfType<DemoControlPoint>().Single().controlPoint.faction);
		Assert.Single(player.orderController.orders);
		Assert.Equal(Unit.State.Attack, ((Unit)player.elements[3]).controller.state);
		Assert.Equal(new[] { "Turret", "Unit" }, enemy.elements.Select(e => e.name));
		// The third argument is the precision, so 0.4 is matched to 3 decimal places.
		Assert.Equal(0.4f, enemy.elements[1].heathRate, 3);

		Assert.True(hud.constructorScreen.show);
		Assert.False(hud.show);
		Assert.StartsWith("scene: Demo\nscreen constructorScreen\n", Run("show"));
	}
}
