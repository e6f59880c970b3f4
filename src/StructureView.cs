using UnityEngine;

/// <summary>
/// The visible part of a structure: one child object per stage (0 construction, 1 built), the
/// points the construction lasers work on, and the fog tracker that shows or hides the structure.
/// </summary>
public class StructureView : AObject {
	public Vector3[] constructionVertices;
	public GameObject[] stages;
	public StructureFogTracker fogTracker;
	public StructureExplosionEffect explosionEffect;

	private int colorSchemeId;

	/// <summary>
	/// Makes a copy of this prefab as a child of the structure, at its place.
	/// </summary>
	public StructureView Instantiate(Transform parent) {
		return Instantiate(this, parent.position, parent.rotation, parent);
	}

	public void Init(Structure structure, bool ally, int colorSchemeId, int stage) {
		this.colorSchemeId = colorSchemeId;

		SetStage(stage);

		fogTracker.structure = structure;
		fogTracker.Init(ally);
	}

	public void SetStage(int stage) {
		for (int i = 0; i < stages.Length; i++) {
			stages[i].SetActive(i == stage);
		}
	}

	public void Explode() {
		if (explosionEffect != null) explosionEffect.Instantiate(position, rotation, colorSchemeId);
	}

	public void Close() {
		Destroy(gameObject);
	}
}
