using UnityEngine;

/// <summary>
/// An upgrade's line: its title, level and the progress toward the next level.
/// </summary>
public class UIUpgradeView : MonoBehaviour {
	public UIText titleLabel;
	public UIText levelLabel;
	public UIProgressBar progressBar;

	public string title {
		set { titleLabel.text = value; }
	}

	public void SetLevel(int level, float progress) {
		levelLabel.text = level.ToString();
		progressBar.progress = progress;
	}

	public void SetProgress(int level, float progress) {
		SetLevel(level, progress);
	}
}
