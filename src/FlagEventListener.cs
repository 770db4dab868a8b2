/// <summary>
/// Closes BaseGameEventListener over bool, FlagEvent and UnityFlagEvent, adding no members.
/// </summary>
public class FlagEventListener : BaseGameEventListener<bool, FlagEvent, UnityFlagEvent>
{
}
