// Stand-in for the Bezier Curve Editor asset's point: its position and two handles kept as offsets from it.
using UnityEngine;

public class BezierPoint : MonoBehaviour
{
	public Vector3 handle1;
	public Vector3 handle2;

	public Vector3 position => transform.position;
	public Vector3 globalHandle1 => position + handle1;
	public Vector3 globalHandle2 => position + handle2;
}
