using UnityEngine;

/// <summary>
/// A screen that opens over the shown screen without hiding it.
/// </summary>
public class UIDialog : UIScreen {
}
