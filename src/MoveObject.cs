/*
 * Moves the object each frame by one randomly chosen MovementDirection, scaled by deltaTime.
 */
using UnityEngine;

public class MoveObject : MonoBehaviour
{
    [Tooltip("Direction and speed to move the gameObject")]
    public Vector3[] MovementDirection;
    int _directionIndex;
    int _lastDirectionIndex;
    private void Awake()
    {
        // Integer Random.Range excludes the maximum, so three directions give index 0, 1 or 2.
        _directionIndex = Random.Range(0, MovementDirection.Length);
    }
    void Update()
    {
         transform.Translate(MovementDirection[_directionIndex] * Time.deltaTime, Space.Self);
    }
}
