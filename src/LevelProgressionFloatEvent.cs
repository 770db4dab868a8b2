/*
 * Scales an incoming float by multiplier and forwards it as text, so with the default 10, 0.5
 * becomes "5".
 */
using UnityEngine;
using UnityEngine.Events;

public class LevelProgressionFloatEvent : MonoBehaviour
{
    public float multiplier = 10;
    public UnityEvent<string> InvokeEvent = new UnityEvent<string>();

    public void Invoke(float f)
    {
        InvokeEvent.Invoke((f * multiplier).ToString());
    }
}
