/*
 * Orders transforms by squared distance from a fixed point, nearest first, for use in sorting.
 */
using System.Collections.Generic;
using UnityEngine;

public class DistanceComparer : IComparer<Transform>
{
	private Vector3 position;

	public DistanceComparer(Vector3 pos)
	{
		position = pos;
	}

	public int Compare(Transform x, Transform y)
	{
		float sqrDistanceX = Vector3.SqrMagnitude(x.position - position);
		float sqrDistanceY = Vector3.SqrMagnitude(y.position - position);
		// Distances closer than Mathf.Epsilon count as equal; squared values keep the same order
		// as true distances without taking square roots.
		if (Mathf.Abs(sqrDistanceX - sqrDistanceY) < Mathf.Epsilon)
		{
			return 0;
		}
		if (sqrDistanceX <= sqrDistanceY)
		{
			return -1;
		}
		return 1;
	}
}
