// Stand-in for Unity's LayerMask: a bit mask of layers; layer names beyond Unity's built-in ones get the next free user layer.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

		public static int NameToLayer(string layerName)
		{
			int layer = names.IndexOf(layerName);
			if (layer < 0 && names.Count < 32)
			{
				layer = names.Count;
				names.Add(layerName);
			}
			return layer;
		}
	}
}
