/*
 * Persistent singleton that loads a scene by name through EasyTransition when transition settings
 * are assigned, or directly through SceneManager with a warning otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using EasyTransition;

public class SceneLoader : MonoBehaviour
{
    #region singleton
    public static SceneLoader Instance { get; private set; }

    public void Awake()
    {
        // A later copy, for example one in a newly loaded scene, destroys itself so the first
        // persistent instance stays Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
    #endregion

    public TransitionSettings transition;

    public void LoadScene(string sceneName)
    {
        if (transition != null)
        {
            TransitionManager.Instance().Transition(sceneName, transition, 0.2f);
            return;
        }

        Debug.LogWarning("TransitionSettings not assigned. Loading scene without transition.");
        SceneManager.LoadScene(sceneName);
    }
}
