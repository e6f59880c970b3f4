// Stand-in for the Unity engine: ParticleSystem, a holder of its start values; it shows nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct EmitParams
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public Color32 startColor { get; set; }
			public float startSize { get; set; }
			public float startLifetime { get; set; }
		}

		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startLifetime { get; set; } = 5f;

		public void Play() { }

		public void Stop() { }

		public void Clear() { }

		public void Emit(EmitParams emitParams, int count) { }
	}
}
