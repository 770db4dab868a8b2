/*
 * Closes BaseGameEventListener over int, IntEvent and UnityIntEvent, adding no members.
 */
using UnityEngine;
using UnityEngine.Events;

public class IntEventListener : BaseGameEventListener<int, IntEvent, UnityIntEvent>
{
}
