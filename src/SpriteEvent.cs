using UnityEngine;

/// <summary>
/// Each channel is an asset created from the Game Events menu.
/// </summary>
[CreateAssetMenu(fileName = "New Sprite Event", menuName = "Game Events /Sprite Event")]
public class SpriteEvent : BaseGameEvent<Sprite>
{
    public Sprite testProperty;
}
