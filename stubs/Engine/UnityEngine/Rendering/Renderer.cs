// Stand-in for Unity's renderers and materials: keep their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Material() { }
		public Material(Material source) { color = source.color; name = source.name; }

		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		Material _material;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		/// <summary>This renderer's own material, made on first use.</summary>
		public Material material
		{
			// On first use this makes a new white Material, while Unity instead clones the
			// renderer's shared material.
			get { return _material ?? (_material = new Material()); }
			set { _material = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	public class LineRenderer : Renderer
	{
		readonly List<Vector3> positions = new List<Vector3>();
		Gradient _colorGradient = new Gradient();

		public bool useWorldSpace { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public Gradient colorGradient
		{
			get { return _colorGradient; }
			set { _colorGradient = value; }
		}

		public int positionCount
		{
			get { return positions.Count; }
			set
			{
				if (value < positions.Count) positions.RemoveRange(value, positions.Count - value);
				while (positions.Count < value) positions.Add(Vector3.zero);
			}
		}

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }

		public void SetPositions(Vector3[] positions)
		{
			for (int i = 0; i < positions.Length && i < this.positions.Count; i++) this.positions[i] = positions[i];
		}
	}

	public class Sprite : Object
	{
		public Rect rect { get; set; }
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public class FlareLayer : Behaviour { }

	public class GUILayer : Behaviour { }
}
