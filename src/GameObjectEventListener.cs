/*
 * Closes BaseGameEventListener over GameObject, GameObjectEvent and UnityGameObjectEvent, adding
 * no members.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameObjectEventListener : BaseGameEventListener<GameObject, GameObjectEvent, UnityGameObjectEvent>
{
}
