using UnityEngine;

public class MoveObject : MonoBehaviour
{
    [Tooltip("Direction and speed to move the gameObject")]
    public Vector3[] MovementDirection;
    int _randomPosition;
    int _lastRandomPosition;
    private void Awake()
    {
        // One direction is picked per object at Awake. MovementDirection needs at least one entry,
        // or Update indexes out of range.
        _randomPosition = Random.Range(0, MovementDirection.Length);
    }
    void Update()
    {
         transform.Translate(MovementDirection[_randomPosition] * Time.deltaTime, Space.Self);
    }
}
