using UnityEngine;

/// <summary>
/// A structure's button: title and price; lockView shows while the structure can't be built
/// (unavailable, or SetParams(true): its required structures are missing).
/// </summary>
public class UIStructureButtonView : UIButtonView {
	public UIText priceLabel;
	public UIView lockView;

	public void Init(string title, int price) {
		label.text = title;
		priceLabel.text = string.Format("${0}", price);
	}

	public void SetUnavailable(bool value) {
		lockView.show = value;
	}

	public override void SetParams(params object[] args) {
		foreach (object arg in args) {
			if (arg is bool)
				lockView.show = (bool)arg;
			else
				base.SetParams(arg);
		}
	}
}
