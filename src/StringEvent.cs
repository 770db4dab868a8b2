using UnityEngine;

/// <summary>
/// Each channel is an asset created from the Game Events menu.
/// </summary>
[CreateAssetMenu(fileName = "New String Event", menuName = "Game Events /String Event")]
public class StringEvent : BaseGameEvent<string>  
{
    public string testProperty;
}
