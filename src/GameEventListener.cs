/// <summary>
/// Closes BaseGameEventListener over Void, GameEvent and UnityVoidEvent, adding no members.
/// </summary>
public class GameEventListener : BaseGameEventListener<Void, GameEvent, UnityVoidEvent> {}
