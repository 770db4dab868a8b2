using NaughtyAttributes;
using UnityEngine;

/// <summary>
/// This script publishes a Game event to Game Event Channel.
/// </summary>
public class GameEventPublisher : MonoBehaviour
{
    [Required] [SerializeField] private GameEvent Event;
    public bool onlyOnce = false;
    private bool shot = false;

    public void _Invoke()
    {
        // With onlyOnce set, only the first call raises the event; shot is never reset.
        if (shot) return;
        Event.Raise();
        if (onlyOnce)
            shot = true;
    }
}
