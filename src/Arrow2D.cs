/*
 * Turns this object about its local Z axis so it points toward target relative to the main
 * camera's horizontal heading.
 */
using UnityEngine;

public class Arrow2D : MonoBehaviour
{
	public Transform target;
	private Transform pCamera;

	private void OnEnable()
	{
		pCamera = Camera.main.transform;
	}

	private void Update()
	{
		if (target != null)
		{
			Vector3 forward = pCamera.forward;
			Vector3 toTarget = target.position - pCamera.position;
			// Each heading is an angle in the XZ plane, and DeltaAngle gives the signed gap
			// between them: a camera heading of 0° and a target at 90° give z = 90.
			float z = Mathf.DeltaAngle(Mathf.Rad2Deg * Mathf.Atan2(forward.z, forward.x), Mathf.Rad2Deg * Mathf.Atan2(toTarget.z, toTarget.x));
			transform.localEulerAngles = new Vector3(0f, 0f, z);
		}
	}
}
