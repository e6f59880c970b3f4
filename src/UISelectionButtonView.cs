using UnityEngine;

/// <summary>
/// The selection button: the selected units' icon and count (SetParams(int)).
/// </summary>
public class UISelectionButtonView : UIButtonView {
}
