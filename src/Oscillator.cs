/*
 * Swings the object along a sine wave on m_Direction, centred on where it was when enabled.
 */
using UnityEngine;

public class Oscillator : MonoBehaviour
{
    public float m_Amplitude = 1.0f;

    public float m_Period = 1.0f;

    public Vector3 m_Direction = Vector3.up;

    Vector3 m_StartPosition;

    void OnEnable()
    {
        m_StartPosition = transform.position;
    }

    void Update()
    {
        // With period 2 and amplitude 1, the offset peaks at +1 at t=0.5s and is back to 0 at
        // t=1s.
        Vector3 movement = m_Direction * m_Amplitude * Mathf.Sin(2 * Mathf.PI * Time.time / m_Period);

        transform.position = m_StartPosition + movement;
    }
}
