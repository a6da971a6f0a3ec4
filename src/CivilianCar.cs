/*
 * Drives an AI traffic car with wheel colliders toward currentWaypoint on each physics step.
 * Steering is clamped to maxSteering, and throttle or brake is chosen to hold a target speed. The
 * target drops to a quarter inside BrakeZone triggers, to half when a forward raycast hits
 * something, and to zero within stopRange. Entering the current waypoint's trigger moves the car
 * on to a random neighbour, and a dead end hands the car to TrafficManager for removal.
 */
using UnityEngine;

public class CivilianCar : MonoBehaviour
{
	[SerializeField]
	private float maxSpeed = 40f;
	[SerializeField]
	private float motor = 1000f;
	[SerializeField]
	private float brake = 6000f;
	[SerializeField]
	private float maxSteering = 40f;
	[SerializeField]
	private bool destroyOnStuck = true;
	[SerializeField]
	private float destroyOnStuckTime = 15f;
	[SerializeField]
	private float dangerousZoneRange = 10f;
	[SerializeField]
	private float stopRange = 5f;
	[HideInInspector]
	public Waypoint currentWaypoint;
	[Header("Wheels")]
	[SerializeField]
	private Transform FL_Wheel;
	[SerializeField]
	private Transform FR_Wheel;
	[SerializeField]
	private Transform RL_Wheel;
	[SerializeField]
	private Transform RR_Wheel;
	[Header("Wheel Colliders")]
	[SerializeField]
	private WheelCollider FL_WheelCollider;
	[SerializeField]
	private WheelCollider FR_WheelCollider;
	[SerializeField]
	private WheelCollider RL_WheelCollider;
	[SerializeField]
	private WheelCollider RR_WheelCollider;
	private bool inBrakeZone;
	private bool inDangerous;
	private bool inStopRange;
	private float nextcastTime;
	private float castDelay;
	private Rigidbody rb;
	private BoxCollider box;

	private void Start()
	{
		rb = GetComponent<Rigidbody>();
		box = GetComponentInChildren<BoxCollider>();
		// A random cast interval per car spreads the raycasts of many cars across frames.
		castDelay = Random.Range(0.5f, 1.5f);
		nextcastTime = Time.time + castDelay;
		// An optional child named COM overrides the rigidbody's centre of mass.
		Transform com = transform.Find("COM");
		if (com != null)
		{
			rb.centerOfMass = com.localPosition;
		}
	}

	private void FixedUpdate()
	{
		RayTrace();
		// currentWaypoint must be set before the first physics step (TrafficManager sets it when
		// spawning); if it is null, an error is logged and Debug.Break pauses the editor.
		if (currentWaypoint == null)
		{
			Debug.LogError("ERROR", gameObject);
			Debug.Break();
		}
		Vector3 toWaypoint = currentWaypoint.transform.position - transform.position;
		float angle = Mathf.Min(Vector3.Angle(transform.forward, toWaypoint), maxSteering);
		// Vector3.Angle is unsigned, so the sign comes from the side the waypoint lies on: a
		// waypoint 60° to the left gives -40 when maxSteering is 40.
		if (Vector3.Dot(transform.right, toWaypoint) < 0f)
		{
			angle *= -1f;
		}
		Steer(angle);
		float targetSpeed = maxSpeed;
		if (inBrakeZone)
		{
			targetSpeed *= 0.25f;
		}
		// The factors multiply: a brake zone plus a detected obstacle give 40 * 0.25 * 0.5 = 5.
		if (inDangerous)
		{
			targetSpeed *= 0.5f;
		}
		if (inStopRange)
		{
			targetSpeed = 0f;
		}
		float speed = rb.velocity.magnitude;
		// Between the target and 1.2 times the target the car coasts: with a target of 10 it
		// accelerates below 10, coasts from 10 to 12 and brakes above 12.
		if (speed < targetSpeed)
		{
			Accelerate(motor);
			Brake(0f);
		}
		else if (speed > targetSpeed * 1.2f)
		{
			Accelerate(0f);
			Brake(brake);
		}
		else
		{
			Accelerate(0f);
			Brake(0f);
		}
		ApplyVisual();
	}

	private void Steer(float angle)
	{
		// Lerp eases the wheels toward the wanted angle instead of snapping to it.
		FL_WheelCollider.steerAngle = Mathf.Lerp(FL_WheelCollider.steerAngle, angle, Time.fixedDeltaTime * 5f);
		FR_WheelCollider.steerAngle = Mathf.Lerp(FR_WheelCollider.steerAngle, angle, Time.fixedDeltaTime * 5f);
	}

	private void Accelerate(float motor)
	{
		// Only the rear wheels receive motor and brake torque.
		RL_WheelCollider.motorTorque = motor;
		RR_WheelCollider.motorTorque = motor;
	}

	private void Brake(float brake)
	{
		RL_WheelCollider.brakeTorque = brake;
		RR_WheelCollider.brakeTorque = brake;
	}

	private void ApplyVisual()
	{
		// Copies each collider's simulated pose onto its visible wheel.
		FL_WheelCollider.GetWorldPose(out var pos, out var quat);
		FL_Wheel.position = pos;
		FL_Wheel.rotation = quat;
		FR_WheelCollider.GetWorldPose(out pos, out quat);
		FR_Wheel.position = pos;
		FR_Wheel.rotation = quat;
		RL_WheelCollider.GetWorldPose(out pos, out quat);
		RL_Wheel.position = pos;
		RL_Wheel.rotation = quat;
		RR_WheelCollider.GetWorldPose(out pos, out quat);
		RR_Wheel.position = pos;
		RR_Wheel.rotation = quat;
	}

	private void RayTrace()
	{
		if (nextcastTime < Time.time)
		{
			nextcastTime = Time.time + castDelay;
			// Both flags are cleared before each cast, so they reset once the path is free;
			// between casts they keep their last values.
			inStopRange = false;
			inDangerous = false;
			// The cast length is dangerousZoneRange, so any hit that is not within stopRange
			// counts as dangerous.
			if (Physics.Raycast(box.transform.TransformPoint(box.center), transform.forward, out var hitInfo, dangerousZoneRange))
			{
				if (hitInfo.distance < stopRange)
				{
					inStopRange = true;
				}
				else if (hitInfo.distance < dangerousZoneRange)
				{
					inDangerous = true;
				}
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		Waypoint waypoint = other.GetComponent<Waypoint>();
		// Only the trigger of the current waypoint advances the route, so passing through other
		// waypoints does not change it.
		if (waypoint != null && waypoint == currentWaypoint)
		{
			currentWaypoint = currentWaypoint.GetRandomNeigbour();
			if (currentWaypoint == null)
			{
				TrafficManager.Instance.DestroyCar(gameObject);
				return;
			}
		}
		if (other.CompareTag("BrakeZone"))
		{
			inBrakeZone = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("BrakeZone"))
		{
			inBrakeZone = false;
		}
	}
}
