using UnityEngine;

/// <summary>
/// A background plane cut in nine parts, so that its corners keep their size.
/// </summary>
public class PlaneNineEditor : MeshEditor {
}
