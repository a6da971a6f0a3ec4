using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns traffic on waypoints in a ring around the player and removes cars that are too far away
/// or upside down.
/// </summary>
public class TrafficManager : MonoBehaviour
{
	private static TrafficManager instance;
	[Header("Hierarchy")]
	[SerializeField]
	private Transform carsParent;
	[SerializeField]
	private Transform waypointContainer;
	[SerializeField]
	private GameObject[] civilianCarPrefabs;
	[Header("Options")]
	[SerializeField]
	private int carsMaxCount = 50;
	[SerializeField]
	private float removeCarsRadius = 200f;
	[SerializeField]
	[Tooltip("Радиус в котором не буду спавниться новые машины")]
	private float minSpawnRadius = 50f;
	[SerializeField]
	private float clearCarsDelay = 3f;
	[SerializeField]
	private float spawnCarsDelay = 0.2f;
	private string carsParentNameOriginal;
	private float nextSpawn;
	private float nextClear;
	private float nextResetUsedWPs;
	private List<Waypoint> usedWPs;
	private Waypoint[] waypoints;
	private List<GameObject> civCars;
	private Transform player;

	public static TrafficManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Object.FindObjectOfType<TrafficManager>();
			}
			return instance;
		}
	}

	private void Start()
	{
		if (carsParent == null)
		{
			GameObject gameObject = GameObject.Find("Civilian Cars");
			if (gameObject == null)
			{
				gameObject = new GameObject("Civilian Cars");
			}
			carsParent = gameObject.transform;
		}
		carsParentNameOriginal = carsParent.name;
		waypoints = new Waypoint[waypointContainer.childCount];
		for (int i = 0; i < waypointContainer.childCount; i++)
		{
			waypoints[i] = waypointContainer.GetChild(i).GetComponent<Waypoint>();
		}
		civCars = new List<GameObject>();
		usedWPs = new List<Waypoint>();
		nextClear = Time.time + clearCarsDelay;
		nextSpawn = Time.time + spawnCarsDelay;
		// Every 10 seconds, half of the used waypoints become available for spawning again.
		nextResetUsedWPs = Time.time + 10f;
	}

	private void Update()
	{
		if (nextSpawn < Time.time && civCars.Count < carsMaxCount)
		{
			SpawnCar();
			nextSpawn = Time.time + spawnCarsDelay;
		}
		if (nextClear < Time.time)
		{
			ClearCars();
			nextClear = Time.time + clearCarsDelay;
		}
	}

	private void ClearCars()
	{
		if (player == null)
		{
			if (GameObject.FindGameObjectWithTag("Player") == null)
			{
				return;
			}
			player = GameObject.FindGameObjectWithTag("Player").transform;
		}
		float num = removeCarsRadius * removeCarsRadius;
		// The loop runs backward because RemoveAt shifts the later entries.
		for (int num2 = civCars.Count - 1; num2 >= 0; num2--)
		{
			Vector3 vector = civCars[num2].transform.position - player.position;
			if (vector.sqrMagnitude > num)
			{
				Object.Destroy(civCars[num2]);
				civCars.RemoveAt(num2);
			}
			else if (civCars[num2].transform.up.y < 0f)
			{
				Object.Destroy(civCars[num2], 5f);
				civCars.RemoveAt(num2);
			}
		}
	}

	private void SpawnCar()
	{
		if (player == null)
		{
			if (GameObject.FindGameObjectWithTag("Player") == null)
			{
				return;
			}
			player = GameObject.FindGameObjectWithTag("Player").transform;
		}
		if (nextResetUsedWPs < Time.time)
		{
			// Count / 2 is integer division before the ceiling, so with 5 entries the oldest 2 are
			// dropped.
			usedWPs.RemoveRange(0, Mathf.CeilToInt(usedWPs.Count / 2));
			nextResetUsedWPs = Time.time + 10f;
		}
		// Squared radii avoid square roots. With the defaults, candidates lie between 2500 and
		// 40000 squared units away. This is inside the removal radius, so a new car is not cleared
		// right away.
		float num = minSpawnRadius * minSpawnRadius;
		float num2 = removeCarsRadius * removeCarsRadius;
		float num3 = 0f;
		List<Waypoint> list = new List<Waypoint>();
		Waypoint[] array = waypoints;
		Vector3 vector;
		foreach (Waypoint waypoint in array)
		{
			vector = waypoint.transform.position - player.position;
			num3 = vector.sqrMagnitude;
			if (num3 < num2 && num3 > num && !usedWPs.Contains(waypoint))
			{
				list.Add(waypoint);
			}
		}
		if (list.Count < 1)
		{
			return;
		}
		Waypoint waypoint2 = list[Random.Range(0, list.Count)];
		usedWPs.Add(waypoint2);
		GameObject gameObject = Object.Instantiate(civilianCarPrefabs[Random.Range(0, civilianCarPrefabs.Length)]);
		civCars.Add(gameObject);
		CivilianCar component = gameObject.GetComponent<CivilianCar>();
		component.currentWaypoint = waypoint2;
		waypoint2 = component.currentWaypoint.GetRandomNeigbour();
		// The car faces a random neighbour and is placed halfway along that link. Its target then
		// becomes the neighbour.
		gameObject.transform.rotation = Quaternion.LookRotation(waypoint2.transform.position - component.currentWaypoint.transform.position);
		gameObject.transform.position = component.currentWaypoint.transform.position + gameObject.transform.forward * Vector3.Distance(component.currentWaypoint.transform.position, waypoint2.transform.position) * 0.5f;
		component.currentWaypoint = waypoint2;
		gameObject.transform.SetParent(carsParent);
		// The parent's name shows the live car count for inspection in the editor.
		carsParent.name = carsParentNameOriginal + " (" + civCars.Count + ")";
	}

	public void DestroyCar(GameObject go)
	{
		civCars.Remove(go);
		Object.Destroy(go);
	}
}
