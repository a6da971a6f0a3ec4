/*
 * On each physics step while a rigidbody tagged Player stays in this trigger, stops the body,
 * moves it half a unit along world -Z whatever its facing, zeroes its wheel motor torque and plays
 * the brake sound.
 */
using UnityEngine;

public class EmergencyBrakesTrigger : MonoBehaviour
{
	private void OnTriggerStay(Collider col)
	{
		if (col.attachedRigidbody.CompareTag("Player"))
		{
			col.attachedRigidbody.velocity = Vector3.zero;
			Rigidbody attachedRigidbody = col.attachedRigidbody;
			attachedRigidbody.transform.position -= Vector3.forward * 0.5f;
			foreach (WheelCollider wheelCollider in attachedRigidbody.GetComponentsInChildren<WheelCollider>())
			{
				wheelCollider.motorTorque = 0f;
			}
			AudioManager.PlaySound("Brakes");
		}
	}
}
