// Stand-in for TextMesh Pro's UI text: it holds its text; nothing is drawn.
using UnityEngine;

namespace TMPro {
	public class TextMeshProUGUI : Component {
		public string text;
	}
}
