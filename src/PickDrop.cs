/*
 * Holds a point's address for the order panel, and raises "Pickup" each physics step while a
 * Player-tagged car sits inside at a speed below 1.
 */
using UnityEngine;

public class PickDrop : MonoBehaviour {
    [Tooltip("Адрес в формате Z, YYYYY street(avenu)\nгде Z - номер дома, YYYYY - название улицы")]
    public string address = "Не задан!!!!";

    private void OnTriggerStay(Collider other)
    {
        if (other.attachedRigidbody.CompareTag("Player") && other.attachedRigidbody.GetComponent<RCCCarControllerV2>().speed < 1)
        {
            EventManager.TriggerEvent("Pickup");
        }
    }
}
