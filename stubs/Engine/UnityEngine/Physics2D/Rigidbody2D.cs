// Stand-in for Unity's Rigidbody2D: keeps the body's values; no simulation moves it.
namespace UnityEngine
{
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }
	public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode2D { Discrete, Continuous }
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public float gravityScale { get; set; } = 1f;
		public RigidbodyConstraints2D constraints { get; set; }
		public RigidbodyInterpolation2D interpolation { get; set; }
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }
		public float rotation { get; set; }

		/// <summary>The body sits where its transform is.</summary>
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public void MovePosition(Vector2 position) { this.position = position; }

		/// <summary>A unit mass: an impulse adds to the velocity at once, a force over one fixed step.</summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
		}

		public bool IsTouching(Collider2D collider) { return false; }
	}
}
