/*
 * Keeps civilian traffic around the Player-tagged object. Every spawnCarsDelay seconds it adds one
 * car, up to carsMaxCount, at a random waypoint between minSpawnRadius and removeCarsRadius from
 * the player. Every clearCarsDelay seconds it removes cars beyond removeCarsRadius and cars that
 * have flipped over. Recently used spawn waypoints are skipped, and that list is halved every ten
 * seconds. CivilianCar calls DestroyCar at a dead end so the tracked list stays accurate.
 */
using System.Collections.Generic;
using UnityEngine;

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

	/// <summary>
	/// Finds the manager by a scene search and caches it, returning null when none exists.
	/// </summary>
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
		// Falls back to an object named "Civilian Cars" and creates it if absent.
		if (carsParent == null)
		{
			GameObject carsParentObject = GameObject.Find("Civilian Cars");
			if (carsParentObject == null)
			{
				carsParentObject = new GameObject("Civilian Cars");
			}
			carsParent = carsParentObject.transform;
		}
		// The original name is kept because the parent is renamed with the live car count.
		carsParentNameOriginal = carsParent.name;
		waypoints = new Waypoint[waypointContainer.childCount];
		for (int i = 0; i < waypointContainer.childCount; i++)
		{
			// Each child of waypointContainer is expected to carry a Waypoint component.
			waypoints[i] = waypointContainer.GetChild(i).GetComponent<Waypoint>();
		}
		civCars = new List<GameObject>();
		usedWPs = new List<Waypoint>();
		nextClear = Time.time + clearCarsDelay;
		nextSpawn = Time.time + spawnCarsDelay;
		nextResetUsedWPs = Time.time + 10f;
	}

	private void Update()
	{
		// At most one car spawns per interval, so filling 50 slots at 0.2 seconds each takes at
		// least 10 seconds.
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
		// The player lookup is retried on each call, and nothing happens until a Player-tagged
		// object exists.
		if (player == null)
		{
			if (GameObject.FindGameObjectWithTag("Player") == null)
			{
				return;
			}
			player = GameObject.FindGameObjectWithTag("Player").transform;
		}
		float sqrRemoveRadius = removeCarsRadius * removeCarsRadius;
		// The loop runs backwards so RemoveAt does not shift entries that have not been visited
		// yet.
		for (int i = civCars.Count - 1; i >= 0; i--)
		{
			if ((civCars[i].transform.position - player.position).sqrMagnitude > sqrRemoveRadius)
			{
				Object.Destroy(civCars[i]);
				civCars.RemoveAt(i);
			}
			else if (civCars[i].transform.up.y < 0f)
			{
				Object.Destroy(civCars[i], 5f);
				civCars.RemoveAt(i);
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
			// With 7 used waypoints, the integer division 7 / 2 gives 3, so the 3 oldest are
			// dropped and 4 remain; new entries go at the end, so the oldest are at the front.
			usedWPs.RemoveRange(0, Mathf.CeilToInt(usedWPs.Count / 2));
			nextResetUsedWPs = Time.time + 10f;
		}
		float sqrMinSpawnRadius = minSpawnRadius * minSpawnRadius;
		float sqrRemoveRadius = removeCarsRadius * removeCarsRadius;
		List<Waypoint> candidates = new List<Waypoint>();
		foreach (Waypoint waypoint in waypoints)
		{
			float sqrDistance = (waypoint.transform.position - player.position).sqrMagnitude;
			// Candidates lie in the ring between the two radii, for example 50 to 200 units, and
			// must not have been used recently.
			if (sqrDistance < sqrRemoveRadius && sqrDistance > sqrMinSpawnRadius && !usedWPs.Contains(waypoint))
			{
				candidates.Add(waypoint);
			}
		}
		if (candidates.Count < 1)
		{
			return;
		}
		Waypoint target = candidates[Random.Range(0, candidates.Count)];
		usedWPs.Add(target);
		GameObject car = Object.Instantiate(civilianCarPrefabs[Random.Range(0, civilianCarPrefabs.Length)]);
		civCars.Add(car);
		CivilianCar civilianCar = car.GetComponent<CivilianCar>();
		civilianCar.currentWaypoint = target;
		// The car is placed midway along the link from the chosen waypoint to a random neighbour,
		// facing that neighbour, which becomes its first target; waypoints 30 units apart put it
		// 15 units from the start.
		target = civilianCar.currentWaypoint.GetRandomNeigbour();
		car.transform.rotation = Quaternion.LookRotation(target.transform.position - civilianCar.currentWaypoint.transform.position);
		car.transform.position = civilianCar.currentWaypoint.transform.position + car.transform.forward * Vector3.Distance(civilianCar.currentWaypoint.transform.position, target.transform.position) * 0.5f;
		civilianCar.currentWaypoint = target;
		car.transform.SetParent(carsParent);
		// The parent's name shows the live count, such as "Civilian Cars (12)".
		carsParent.name = carsParentNameOriginal + " (" + civCars.Count + ")";
	}

	public void DestroyCar(GameObject go)
	{
		// The car leaves the tracked list before it is destroyed, so the count and the clearing
		// loop stay accurate.
		civCars.Remove(go);
		Object.Destroy(go);
	}
}
