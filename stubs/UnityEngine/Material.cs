// Stand-in for the Unity engine: Material, a holder of the values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		// replaced, never changed in place: a shallow copy made by Instantiate must not share changes
		Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		internal Renderer instanceOf; // the renderer that made this copy for its own `material`

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source) {
			objectName = source.objectName;
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Shader shader { get; set; }

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Vector2 mainTextureOffset {
			set { SetTextureOffset("_MainTex", value); }
		}

		public void SetColor(string name, Color value) { colors = With(colors, name, value); }
		public Color GetColor(string name) { Color v; colors.TryGetValue(name, out v); return v; }

		public void SetFloat(string name, float value) { floats = With(floats, name, value); }

		public void SetTextureOffset(string name, Vector2 value) { offsets = With(offsets, name, value); }

		static Dictionary<string, T> With<T>(Dictionary<string, T> values, string name, T value) {
			var copy = new Dictionary<string, T>(values);
			copy[name] = value;
			return copy;
		}
	}
}
