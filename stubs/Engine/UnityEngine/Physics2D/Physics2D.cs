// Stand-in for Unity's Physics2D: keeps its settings and ignored pairs; queries hit nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers { get; set; } = true;

		/// <summary>Back to the start's settings (for the host's reset between runs).</summary>
		internal static void Reset()
		{
			ignored.Clear();
			gravity = new Vector2(0f, -9.81f);
			queriesHitTriggers = true;
		}

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
		{
			if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
			else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
		}

		public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
		{
			return ignored.Contains((collider1, collider2));
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
		{
			return new RaycastHit2D[0];
		}

		/// <summary>
		/// The results array is left as it is, where Unity would write the hits into it.
		/// </summary>
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = -5)
		{
			return 0;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -5)
		{
			return new Collider2D[0];
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = -5)
		{
			return 0;
		}

		public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = -5)
		{
			return 0;
		}
	}
}
