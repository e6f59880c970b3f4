/*
 * Loading screen that restarts its indicator animation each time it is about to appear.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : UIScreen {
	public UIIndicatorAnimation indicatorAnimation;
	
	public override void ViewWillAppear () {
		indicatorAnimation.Reset();
	}
}
