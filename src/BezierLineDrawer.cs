/*
 * Samples a BezierCurve into points with z forced to 0, meant for the attached LineRenderer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BezierLineDrawer : MonoBehaviour
{	
	public BezierCurve bezierCurve;
	public int resolution = 10;

	private LineRenderer lineRenderer;
	private BezierPoint[] pts;
	private Vector3[] points;
	private Vector3 curPoint;
	
	void Awake()
	{
		lineRenderer = GetComponent<LineRenderer>();
	}

	public void DrawCurve()
	{
		
	}
	
	public void Update()
	{
		if (points != null)
		{
		}
	}
	
	private IEnumerator _Draw()
	{
		// Waits one frame before sampling the curve and handing the points to the LineRenderer.
		yield return null;
		
		points = GetBezierPoints(resolution);	
		lineRenderer.positionCount =  points.Length;
		lineRenderer.SetPositions(points);		
	}

	private void UpdateBezierPoints(int resolution = 10)
	{
		// Writes into the existing points array in place, so points must already hold at least as
		// many entries as samples taken.
		float step = 0.01f * resolution;
		int i = 0;
		for (var t = 0f; t < 1f; t += step)
		{
			curPoint = bezierCurve.GetPointAt(t);
			curPoint.z = 0;
			points[i].Set(curPoint.x, curPoint.y, curPoint.z);
			i++;
		}
	}
	
	private Vector3[] GetBezierPoints(int resolution = 10)
	{
		// The step grows with resolution, so a higher value gives fewer points. Resolution 10
		// steps by 0.1 for about 10 samples and resolution 20 steps by 0.2 for 5; t = 1 itself is
		// never sampled.
		float step = 0.01f * resolution;
		var result = new List<Vector3>();
		for (var t = 0f; t < 1f; t += step)
		{
			curPoint = bezierCurve.GetPointAt(t);
			curPoint.z = 0;
			result.Add(curPoint);
		}

		return result.ToArray();
	}
}
