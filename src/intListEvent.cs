/*
 * Int-array game event asset, creatable from the Game Events asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New intList Event", menuName = "Game Events /intList Event")]
public class intListEvent : BaseGameEvent<int[]>
{
    public int[] testProperty;
}
