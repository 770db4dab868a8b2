using UnityEngine;

/// <summary>
/// Each channel is an asset created from the Game Events menu.
/// </summary>
[CreateAssetMenu(fileName = "New Game Event", menuName = "Game Events /Game Event")]
public class GameEvent : BaseGameEvent<Void>
{
    public void Raise() => Raise(new Void());
}
