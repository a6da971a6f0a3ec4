/*
 * Acts as a node in the traffic graph: it links to neighbouring waypoints, returns one of them at
 * random, and draws the links in green in the editor.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	public Waypoint[] neighbours;

	public Waypoint GetRandomNeigbour()
	{
		// An empty array marks a dead end, and callers treat the returned null as the end of the
		// road.
		if (neighbours.Length <= 0)
		{
			return null;
		}
		return neighbours[Random.Range(0, neighbours.Length)];
	}

	private void OnDrawGizmos()
	{
		foreach (Waypoint waypoint in neighbours)
		{
			Debug.DrawLine(transform.position, waypoint.transform.position, Color.green);
		}
	}
}
