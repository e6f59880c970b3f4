/*
 * A structure whose Hit does nothing, so damage never reaches it.
 */
using UnityEngine;

public class StructureAvatar : Structure {
	public override void Hit(Damage damage) { }
}
