/*
 * Hides the notification dot object when TurnOffNotif is called.
 */
using UnityEngine;

public class GlossaryItem : MonoBehaviour
{
    public GameObject notifDot;

    public void TurnOffNotif()
    {
        notifDot.SetActive(false);
    }
}
