/*
 * Closes BaseGameEventListener over float, FloatEvent and UnityFloatEvent, adding no members.
 */
using UnityEngine;
using UnityEngine.Events;

public class FloatEventListener : BaseGameEventListener<float, FloatEvent, UnityFloatEvent>
{
}
