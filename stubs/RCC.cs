// Stand-in for the car-controller asset (RCCCarControllerV2, RCCCarCamera): the fields the game's
// scripts set or read. No driving model: the player's driving comes in as placed positions.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
    public bool canControl = true;
    public bool engineRunning;
    public float maxspeed;
    public float engineTorque;
    public float brake;
    public float steerAngle;
    public float highspeedsteerAngle;

    /// <summary>Km/h from the Rigidbody's velocity.</summary>
    public float speed => GetComponent<Rigidbody>().velocity.magnitude * 3.6f;

    public void KillOrStartEngine() => engineRunning = !engineRunning;
}

/// <summary>Follows the player's car from behind, looking along its forward.</summary>
public class RCCCarCamera : MonoBehaviour
{
    public Transform playerCar;

    private void Update()
    {
        if (playerCar == null) return;
        transform.position = playerCar.position - playerCar.forward * 8f + Vector3.up * 3f;
        transform.rotation = Quaternion.LookRotation(playerCar.forward);
    }
}
