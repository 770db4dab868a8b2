/*
 * Bool-typed game event asset, creatable from the Game Events asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Flag Event", menuName = "Game Events /Flag Event")]
public class FlagEvent : BaseGameEvent<bool>
{
    public bool testProperty;
}
