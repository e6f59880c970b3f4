// Stand-in for the Unity engine: Material, a holder of its colours (other values set on it are not kept).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		// replaced, never changed in place: a shallow copy made by Instantiate must not share changes
		Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
		internal Renderer instanceOf; // the renderer that made this copy for its own `material`

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source) {
			objectName = source.objectName;
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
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

		public void SetFloat(string name, float value) { }

		public void SetTextureOffset(string name, Vector2 value) { }

		static Dictionary<string, T> With<T>(Dictionary<string, T> values, string name, T value) {
			var copy = new Dictionary<string, T>(values);
			copy[name] = value;
			return copy;
		}
	}
}
