using UnityEngine;

/// <summary>
/// Debris of an explosion, falling to groundHeight in the material set. Nothing is drawn here, the
/// values are only kept.
/// </summary>
public class ExplosionParticleSystem : AObject {
	public float groundHeight;

	public Material material { get; private set; }

	public void SetMaterial(Material value) {
		material = value;
	}
}
