using UnityEngine;

/// <summary>
/// Cubic Bezier curves.
/// </summary>
public static class Bezier
{
	//the point at t (0..1) of the curve from p0 to p3, pulled toward p1 and p2
	public static Vector3 Bezier3D(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float u = 1 - t;
		return (u * u * u) * p0 + (3 * u * u * t) * p1 + (3 * u * t * t) * p2 + (t * t * t) * p3;
	}
}
