/*
 * GameObject-typed game event asset, creatable from the Game Events asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New GameObject Event", menuName = "Game Events /GameObject Event")]
public class GameObjectEvent : BaseGameEvent<GameObject>
{
    public GameObject testProperty;
}
