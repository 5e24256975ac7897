// Stand-in for Unity's 2D colliders: keep their shape values; nothing collides.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		public virtual Bounds bounds
		{
			// This stub gives a zero-size box at position plus an unrotated offset, while Unity
			// sizes the bounds from the collider's shape.
			get { return new Bounds((Vector2)transform.position + offset, Vector3.zero); }
		}

		public bool IsTouching(Collider2D collider) { return false; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			// Unity also scales the radius by the transform, but this stub does not.
			get { return new Bounds((Vector2)transform.position + offset, Vector3.one * (radius * 2f)); }
		}
	}

	public class PolygonCollider2D : Collider2D { }

	public class PhysicsMaterial2D : Object
	{
		public PhysicsMaterial2D() { }
		public PhysicsMaterial2D(string name) { this.name = name; }

		public float bounciness { get; set; }
		public float friction { get; set; } = 0.4f;
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
	}

	/// <summary>What a collision message carries; only a caller that makes one fills it in.</summary>
	public class Collision2D
	{
		public Collider2D collider { get; set; }
		public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
		public Vector2 relativeVelocity { get; set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}
}
