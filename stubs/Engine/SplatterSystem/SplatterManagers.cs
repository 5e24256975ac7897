// Stand-in for the SplatterSystem asset: a manager keeps each splat spawned (where and which way); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace SplatterSystem
{
	public abstract class AbstractSplatterManager : MonoBehaviour
	{
		public abstract void Spawn(Vector3 position, Vector3 direction);
	}

	public class MeshSplatterManager : AbstractSplatterManager
	{
		public struct Splat
		{
			public Vector3 position;
			public Vector3 direction;
		}

		public List<Splat> splats = new List<Splat>();

		public override void Spawn(Vector3 position, Vector3 direction)
		{
			splats.Add(new Splat { position = position, direction = direction });
		}
	}
}
