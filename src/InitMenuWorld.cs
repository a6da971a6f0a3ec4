using UnityEngine;

public class InitMenuWorld : MonoBehaviour
{
	[SerializeField]
	private GameObject[] objects;

	/// <summary>
	/// Awake creates the objects before any Start in the scene runs.
	/// </summary>
	private void Awake()
	{
		GameObject[] array = objects;
		foreach (GameObject original in array)
		{
			Object.Instantiate(original);
		}
	}
}
