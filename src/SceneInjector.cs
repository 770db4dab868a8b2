/*
 * On Awake, hands the SoundManager singleton to every scene MonoBehaviour that implements
 * ISoundRequest, inactive ones included. If the singleton is not yet set, it logs an error and
 * injects nothing.
 */
using System.Linq;
using UnityEngine;

public class SceneInjector : MonoBehaviour
{
    void Awake()
    {
        var soundManager = SoundManager.Instance;
        if (soundManager == null)
        {
            Debug.LogError("<color=red>ERROR:</color> SoundManager instance not found! Make sure it is present in the scene and properly initialized.");
            return;
        }

        var objects = FindObjectsByType<MonoBehaviour>(UnityEngine.FindObjectsInactive.Include, FindObjectsSortMode.None);
        foreach (var obj in objects.OfType<ISoundRequest>())
        {
            obj.InjectSound(soundManager);
        }
    }
}
