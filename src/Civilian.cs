/*
 * Moves a pedestrian passenger through Wait, Pick, InTaxi and Drop states using a
 * Gamelogic.Extensions StateMachine that is ticked every Update. Sit makes the civilian walk
 * toward a point. Touching the player's car, or five seconds passing, fires the picked-up
 * callbacks and hides the object. MoveOut shows it again beside the player's car and walks it to a
 * point, after which the object is destroyed.
 */
using System;
using Gamelogic.Extensions;
using UnityEngine;

public class Civilian : MonoBehaviour
{
	private enum State
	{
		Wait,
		Pick,
		InTaxi,
		Drop
	}

	private StateMachine<State> state;
	[SerializeField]
	private float destroyDelay = 5f;
	private float moveSpeed = 3f;
	private float pickDropStartTime;
	private Vector3 destination;
	private Animator animator;
	/// <summary>
	/// This is a multicast delegate, so every registered callback fires on each pickup.
	/// </summary>
	private Action cbPickedUp;

	public void RegisterPickedUpCallback(Action cb)
	{
		cbPickedUp += cb;
	}

	private void Start()
	{
		animator = GetComponent<Animator>();
		state = new StateMachine<State>();
		state.AddState(State.Wait, OnWaitStart);
		state.AddState(State.Pick, OnPickDropStart, OnPickUpdate);
		state.AddState(State.InTaxi, OnInTaxiStart, null, OnInTaxiEnd);
		state.AddState(State.Drop, OnPickDropStart, OnDropUpdate);
		state.CurrentState = State.Wait;
	}

	private void Update()
	{
		state.Update();
	}

	private void OnWaitStart()
	{
		animator.SetBool("Run", false);
	}

	private void OnPickDropStart()
	{
		animator.SetBool("Run", true);
		pickDropStartTime = Time.time;
	}

	private void OnPickUpdate()
	{
		Move();
		// Timeout fallback: after five seconds of walking, the pickup counts even without touching
		// the car.
		if (pickDropStartTime + 5f < Time.time)
		{
			cbPickedUp?.Invoke();
			state.CurrentState = State.InTaxi;
		}
	}

	private void OnDropUpdate()
	{
		// The drop ends within 0.5 units of the destination (0.25 is the squared distance) or
		// after five seconds, and the object is then destroyed destroyDelay seconds later.
		if ((destination - transform.position).sqrMagnitude < 0.25f || pickDropStartTime + 5f < Time.time)
		{
			state.CurrentState = State.Wait;
			Destroy(gameObject, destroyDelay);
		}
		else
		{
			Move();
		}
	}

	private void OnInTaxiStart()
	{
		// A deactivated object gets no Update, so the machine stays in InTaxi until MoveOut is
		// called from outside; leaving InTaxi runs OnInTaxiEnd, which reactivates the object.
		gameObject.SetActive(false);
	}

	private void OnInTaxiEnd()
	{
		gameObject.SetActive(true);
	}

	private void Move()
	{
		// The offset is flattened onto the ground plane, and the step is capped at the remaining
		// distance so the civilian does not overshoot.
		Vector3 offset = Vector3.ProjectOnPlane(destination - transform.position, Vector3.up);
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(offset), Time.deltaTime * 5f);
		float step = Mathf.Min(offset.magnitude, Time.deltaTime * moveSpeed);
		transform.position += offset.normalized * step;
	}

	private void EnableCollider()
	{
		GetComponent<BoxCollider>().enabled = true;
		GetComponent<Rigidbody>().isKinematic = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		// Reacts only in Pick and only to colliders whose root is tagged Player, so a pickup does
		// not fire again once the state is InTaxi.
		if (state.CurrentState == State.Pick && other.transform.root.CompareTag("Player"))
		{
			cbPickedUp?.Invoke();
			state.CurrentState = State.InTaxi;
		}
	}

	public void Sit(Vector3 position)
	{
		destination = position;
		state.CurrentState = State.Pick;
	}

	public void MoveOut(Vector3 position)
	{
		Ray ray = new Ray(transform.position + Vector3.up * 0.5f, position - transform.position + Vector3.up * 0.5f);
		// Casts back from 10 units along the ray toward the civilian to find the player's car,
		// then places the civilian 0.5 units past the hit point toward the destination, at the
		// destination's height.
		RaycastHit[] hits = Physics.RaycastAll(ray.origin + ray.direction * 10f, transform.position - position, 10f);
		for (int i = 0; i < hits.Length; i++)
		{
			RaycastHit hit = hits[i];
			if (hit.transform.root.CompareTag("Player"))
			{
				transform.position = hit.point + ray.direction * 0.5f;
				transform.position = new Vector3(transform.position.x, position.y, transform.position.z);
				break;
			}
		}
		destination = position;
		// The collider is off and the body kinematic for one second, until EnableCollider restores
		// them; Invoke finds that method by its string name, so renaming the method stops the
		// call.
		GetComponent<BoxCollider>().enabled = false;
		GetComponent<Rigidbody>().isKinematic = true;
		Invoke("EnableCollider", 1f);
		state.CurrentState = State.Drop;
	}
}
