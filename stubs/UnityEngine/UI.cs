// Stand-in for the Unity engine: the namespace UnityEngine.UI, which src imports without using any of its types.
namespace UnityEngine.UI {
	internal class Placeholder {
	}
}
