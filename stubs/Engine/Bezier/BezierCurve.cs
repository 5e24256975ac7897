// Stand-in for the Bezier Curve Editor asset: a chain of cubic Bezier segments through its points, each with two handles.
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
	public BezierPoint[] points = new BezierPoint[0];

	/// <summary>The point at t (0..1) along the curve; each segment takes an equal share of t.</summary>
	public Vector3 GetPointAt(float t)
	{
		if (points.Length == 1) return points[0].position;
		int segments = points.Length - 1;
		float s = Mathf.Clamp01(t) * segments;
		int i = Mathf.Min((int)s, segments - 1);
		float u = s - i, v = 1f - u;
		BezierPoint a = points[i], b = points[i + 1];
		return v * v * v * a.position + 3f * v * v * u * a.globalHandle2 + 3f * v * u * u * b.globalHandle1 + u * u * u * b.position;
	}
}
