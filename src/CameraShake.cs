/*
 * Drifts this object around its starting position at moveSpeed units per second toward random
 * points on a sphere of radius moveRadius, and picks a new point once the current one is within
 * one frame's step.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	[SerializeField]
	private float moveSpeed = 0.02f;
	[SerializeField]
	private float moveRadius = 0.5f;
	private Vector3 originalPos;
	private Vector3 newPos;

	private void Start()
	{
		originalPos = transform.position;
		newPos = transform.position;
	}

	private void Update()
	{
		if (Vector3.Distance(transform.position, newPos) <= moveSpeed * Time.deltaTime)
		{
			newPos = originalPos + Random.onUnitSphere * moveRadius;
		}
		// Normalizing the direction keeps the speed the same at any distance.
		transform.position += (newPos - transform.position).normalized * Time.deltaTime * moveSpeed;
	}
}
