/*
 * Deactivates every listed object once, when the component starts.
 */
using UnityEngine;

public class TestActivator : MonoBehaviour {

    [SerializeField]
    private GameObject[] testObjects;

    // Use this for initialization
    void Start () {
        foreach (var item in testObjects)
        {
            item.SetActive(false);
        }
    }
}
