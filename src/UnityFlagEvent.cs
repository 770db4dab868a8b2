/*
 * Serializable UnityEvent carrying a bool, usable as an inspector field.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class UnityFlagEvent : UnityEvent<bool>
{
}
