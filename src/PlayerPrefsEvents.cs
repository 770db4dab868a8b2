/*
 * Reads an integer PlayerPrefs entry under key. CheckIntKey sends the value to intEvent, and when
 * CheckBoolOnEnable is set, each enable sends whether the value equals checkValue.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

public class PlayerPrefsEvents : MonoBehaviour
{
    public string key = "";
    public UnityEvent<int> intEvent;
    public bool CheckBoolOnEnable;
    [ShowIf("CheckBoolOnEnable")] public int checkValue = 1;
    [ShowIf("CheckBoolOnEnable")] public UnityEvent<bool> boolEvent;

    public void CheckIntKey()
    {
        intEvent?.Invoke(PlayerPrefs.GetInt(key));
    }

    void OnEnable()
    {
        if (CheckBoolOnEnable)
            boolEvent?.Invoke(PlayerPrefs.GetInt(key, 0) == checkValue);
    }
}
