/*
 * Float-typed game event asset, creatable from the Game Events asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Float Event", menuName = "Game Events /Float Event")]
public class FloatEvent : BaseGameEvent<float>
{
    public float testProperty;
}
