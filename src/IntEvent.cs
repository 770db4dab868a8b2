/*
 * Int-typed game event asset, creatable from the Game Events asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Int Event", menuName = "Game Events /Int Event")]
public class IntEvent : BaseGameEvent<int>
{
    public int testProperty;
}
