/*
 * Starts menu music and creates a single persistent object tagged Location if none exists. Keeps
 * the loading panel up from enable until GBNHZinit calls back, whatever the callback's result.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour {
    [SerializeField]
    private GameObject loadingPanel;
    [SerializeField]
    private GameObject locationPrefab;


	// Use this for initialization
	void Start () {
        AudioManager.PlayMusic("Menu");

        if (GameObject.FindGameObjectWithTag("Location") == null)
        {
            // Because this object survives scene loads, later menu visits find it by tag and
            // create no second copy.
            DontDestroyOnLoad(Instantiate(locationPrefab));
        }
    }
    private void OnEnable()
    {
        loadingPanel.SetActive(true);
        GBNHZinit.AddOnLoadListener(AdsLoaded);
    }

    private void OnDisable()
    {
        GBNHZinit.RemoveOnLoadListener(AdsLoaded);
    }

    private void AdsLoaded(bool ok)
    {
        loadingPanel.SetActive(false);
    }
}
