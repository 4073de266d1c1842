// Stand-in for the Unity engine's rendering components (UnityEngine): Renderer, SpriteRenderer, Material, TextMesh. They hold values; nothing is drawn.
namespace UnityEngine {

	public class Material : Object {
		[SerializeField] Color m_Color = Color.white;

		public Material() {
		}

		public Material(Material source) {
			m_Color = source.m_Color;
			name = source.name;
		}

		public Color color {
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class Renderer : Component {
		[SerializeField] Material m_Material;
		[SerializeField] string m_SortingLayerName = "Default";
		// Not serialized: a clone makes its own copy on first use of material, like Unity.
		bool m_OwnsMaterial;

		/// <summary>This renderer's own material (made on first use, copied from the shared one).</summary>
		public Material material {
			get {
				if (!m_OwnsMaterial) {
					m_Material = ReferenceEquals(m_Material, null) ? new Material() : new Material(m_Material);
					m_OwnsMaterial = true;
				}
				return m_Material;
			}
		}

		public string sortingLayerName {
			set { m_SortingLayerName = value; }
		}
	}

	public class SpriteRenderer : Renderer {
		[SerializeField] Color m_Color = Color.white;

		public Color color {
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class TextMesh : Component {
		[SerializeField] string m_Text = "";

		public string text {
			get { return m_Text; }
			set { m_Text = value; }
		}
	}
}
