using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sorts transforms from nearest to farthest from a fixed point, comparing squared distances.
/// </summary>
public class DistanceComparer : IComparer<Transform>
{
	private Vector3 position;

	public DistanceComparer(Vector3 pos)
	{
		position = pos;
	}

	public int Compare(Transform x, Transform y)
	{
		float num = Vector3.SqrMagnitude(x.position - position);
		float num2 = Vector3.SqrMagnitude(y.position - position);
		// Distances that differ by less than Epsilon count as equal.
		if (Mathf.Abs(num - num2) < Mathf.Epsilon)
		{
			return 0;
		}
		if (num <= num2)
		{
			return -1;
		}
		return 1;
	}
}
