/*
 * Lists a faction's upgrades with one view and one button per index. It refreshes their labels,
 * colors and enabled states whenever resources, the upgrade controller or an upgrade changes while
 * the screen is shown. Init must run once before the screen appears, since UpdateInformation reads
 * the stored faction and Dictionary.Add throws if the same upgrade is mapped twice. Button clicks
 * are reported as the button's index in upgradesButtons.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class UpgradesScreen : UIScreen {

	private const int RESOURCES_LEVEL = 0;
	private const int CONTROLLER_LEVEL = 1;

	public UIIndicator backgroundView;

	public UIButton closeButton;
	public List<UIButton> upgradesButtons;
	public List<UIUpgradeView> upgradesViews;
	public Color defaultColor = Color.white;
	public Color notEnoughMoneyColor = Color.red;

	private Faction faction;
	private const string DONE = "Done";
	private const string CANCEL = "Cancel";
	private const string PRICE_FORMAT = "${0}";

	public event Action<UpgradesScreen, int> onUpgradeButtonClicked;
	private Dictionary<UpgradesController.Upgrade, UIUpgradeView> upgradesViewMap = new Dictionary<UpgradesController.Upgrade, UIUpgradeView>();

	void Start() {
		closeButton.onClicked += delegate (UIButton obj) {
			Close();
		};
		for (int i = 0; i < upgradesButtons.Count; i++) {
			upgradesButtons[i].onClicked += OnUpgradeButtonClicked;
		}
	}

	private void OnUpgradeButtonClicked(UIButton button) {
		if (onUpgradeButtonClicked != null) {
			onUpgradeButtonClicked(this, upgradesButtons.IndexOf(button));
		}
	}

	public void Init(Faction faction) {
		this.faction = faction;
		faction.onResourcesUpdated += OnResourcesUpdated;
		faction.upgradesController.onUpdated += OnUpgradesControllerUpdated;

		for (int i = 0; i < upgradesViews.Count; i++) {
			var view = upgradesViews[i];
			// Index i ties together view i, button i and upgrade i. Indices with no upgrade are
			// left unmapped and untouched by later refreshes.
			var upgrade = faction.upgradesController.GetUpgradeByIndex(i);
			if (upgrade != null) {
				upgrade.onUpgradeUpdated += OnUpgradeUpdated;
				view.title = upgrade.name;
				view.SetLevel(upgrade.level, 0);
				upgradesViewMap.Add(upgrade, view);
			}
		}
	}

	public override void ViewWillAppear () {
		UpdateInformation();
	}

	void OnUpgradeUpdated (UpgradesController.Upgrade upgrade) {
		if (show) {
			// Only mapped upgrades can arrive here, because Init subscribes to just those.
			upgradesViewMap[upgrade].SetProgress(upgrade.level, upgrade.progress);
		}
	}

	void OnUpgradesControllerUpdated (UpgradesController controller) {
		if (show) {
			UpdateInformation();
		}
	}

	void OnResourcesUpdated (Faction faction, int resources) {
		if (show) {
			UpdateInformation();
		}
	}

	private void UpdateInformation() {
		// Having at least one armory selects background state 0 and allows starting or cancelling
		// upgrades. Without one, every button is disabled.
		var enabledControllerButton = faction.upgradesController.armories.Count > 0;
		backgroundView.SetState(enabledControllerButton ? RESOURCES_LEVEL : CONTROLLER_LEVEL);

		for (int i = 0; i < upgradesViews.Count; i++) {
			var view = upgradesViews[i];
			var upgrade = faction.upgradesController.GetUpgradeByIndex(i);
			// Read at every index, so upgradesButtons needs at least as many entries as
			// upgradesViews.
			var button = upgradesButtons[i];
			if (upgrade != null) {
				view.SetLevel(upgrade.level, upgrade.inProgress ? upgrade.progress : 0);

				if (upgrade.completed) {
					button.disable = true;
					button.view.SetParams(DONE);
					button.view.SetParams(defaultColor);
				}else if (upgrade.inProgress) {
					button.disable = !enabledControllerButton;
					button.view.SetParams(CANCEL);
					button.view.SetParams(defaultColor);
				}else {
					var price = upgrade.price;
					button.view.SetParams(string.Format(PRICE_FORMAT, price));
					if (enabledControllerButton) {
						// Affordability comes from faction.TestPayment. Unaffordable prices are
						// drawn in notEnoughMoneyColor and their button is disabled.
						if (faction.TestPayment(price)) {
							button.view.SetParams(defaultColor);
							button.disable = false;
						}else {
							button.view.SetParams(notEnoughMoneyColor);
							button.disable = true;
						}
					}else {
						button.view.SetParams(defaultColor);
						button.disable = true;
					}
				}
			}
		}
	}
}
