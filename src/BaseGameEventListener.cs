using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Listens to one event channel while enabled and answers each Raise with its response event.
/// </summary>
public abstract class BaseGameEventListener<T, E, UER> : MonoBehaviour
    where E : BaseGameEvent<T>
    where UER : UnityEvent<T>
{
    [Tooltip("Channel to listen to.")]
    [SerializeField] private E gameEvent;
    [Tooltip("Response to invoke when the channel is raised.")]
    public UER Response;

    private void OnEnable()
    {
        if (gameEvent != null)
            gameEvent.RegisterListener(OnEventRaised);
    }

    private void OnDisable()
    {
        if (gameEvent != null)
            gameEvent.UnregisterListener(OnEventRaised);
    }

    public void OnEventRaised(T item)
    {
        Response?.Invoke(item);
    }
}
