/*
 * Destroys its own GameObject TimeToDestroy seconds after Start, through a delayed Invoke call.
 */
using UnityEngine;

public class DestroyByTime : MonoBehaviour
{
    public float TimeToDestroy = 5f;
    void Start()
    {
         Invoke("DestroyEffect",TimeToDestroy);
    }

     void DestroyEffect()
    {
        Destroy(this.gameObject);
    }
}
