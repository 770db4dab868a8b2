using UnityEngine.Events;

/// <summary>
/// The type arguments pair the string payload with its channel and response event.
/// </summary>
public class StringEventListener : BaseGameEventListener<string, StringEvent, UnityStringEvent>
{
}
