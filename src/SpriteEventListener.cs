using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The type arguments pair the Sprite payload with its channel and response event.
/// </summary>
public class SpriteEventListener : BaseGameEventListener<Sprite, SpriteEvent, UnitySpriteEvent>
{
}
