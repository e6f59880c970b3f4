using UnityEngine;

/// <summary>
/// A background plane cut in three parts, so that its ends keep their size.
/// </summary>
public class PlaneTreeEditor : MeshEditor {
}
