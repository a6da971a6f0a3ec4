/*
 * Loads a scene by name asynchronously, replacing the open scenes, and shows the loading panel if
 * one is set. The lazily found instance is cleared when its object is destroyed, so the next
 * access searches the newly loaded scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour
{
    private static LoadingManager _instance;

    [SerializeField]
    private GameObject loadingPanel;

    public static LoadingManager Instance
    {
        // инициализация свойства
        get
        {
            // если экземпляр не существует
            // находим его
            if (_instance == null)
            {
                _instance = FindObjectOfType<LoadingManager>();
            }
            return _instance;
        }
    }

    private void OnDestroy()
    {
        _instance = null;
    }

    public void LoadSceneAsync(string name)
    {
        SceneManager.LoadSceneAsync(name, LoadSceneMode.Single);

        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
        }
    }
}
