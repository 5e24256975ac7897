// Stand-in for Unity's 2D joints: keep their settings; nothing is joined.
namespace UnityEngine
{
	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody { get; set; }
		public bool enableCollision { get; set; }
	}

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor { get; set; }
		public Vector2 connectedAnchor { get; set; }
		public bool autoConfigureConnectedAnchor { get; set; } = true;
	}

	public class FixedJoint2D : AnchoredJoint2D { }

	public class TargetJoint2D : AnchoredJoint2D { }

	public class DistanceJoint2D : AnchoredJoint2D
	{
		public float distance { get; set; } = 1f;
		public bool autoConfigureDistance { get; set; } = true;
		public bool maxDistanceOnly { get; set; }
	}
}
