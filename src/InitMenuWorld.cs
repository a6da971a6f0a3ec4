/*
 * Instantiates each assigned prefab once when this object wakes.
 */
using UnityEngine;

public class InitMenuWorld : MonoBehaviour
{
	[SerializeField]
	private GameObject[] objects;

	private void Awake()
	{
		foreach (GameObject original in objects)
		{
			Object.Instantiate(original);
		}
	}
}
