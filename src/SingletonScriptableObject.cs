/*
 * Gives each ScriptableObject type T one shared instance, found among loaded objects of that type
 * and cached in a static field. Instance searches on first access and returns null with a logged
 * error when none or several exist. Initialize runs the same search, but with several matches it
 * logs and still takes the first. The cached object is flagged so that unused-asset unloading
 * skips it.
 */
using UnityEngine;

public abstract class SingletonScriptableObject<T> : ScriptableObject
    where T : ScriptableObject
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                var results = Resources.FindObjectsOfTypeAll<T>();
                if (results.Length == 0)
                {
                    Debug.LogError("SingletonScriptableObject: results length is 0 of " + typeof(T));
                    return null;
                }

                // Because ambiguity is refused here, _instance stays null and the next access
                // searches again.
                if (results.Length > 1)
                {
                    Debug.LogError("SingletonScriptableObject: results length is greater than 1 of " + typeof(T));
                    return null;
                }

                _instance = results[0];
                _instance.hideFlags = HideFlags.DontUnloadUnusedAsset;
            }

            return _instance;
        }
    }

    public static void Initialize()
    {
        if (_instance == null)
        {
            var results = Resources.FindObjectsOfTypeAll<T>();
            if (results.Length == 0)
            {
                Debug.LogError("SingletonScriptableObject: results length is 0 of " + typeof(T));
                return;
            }

            if (results.Length > 1)
            {
                Debug.LogError("SingletonScriptableObject: results length is greater than 1 of " + typeof(T));
            }

            _instance = results[0];
            _instance.hideFlags = HideFlags.DontUnloadUnusedAsset;
        }
    }
}
