/*
 * Lets code fire the attached Button's onClick listeners, fetching the Button itself if Click runs
 * before Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickEvent : MonoBehaviour
{
    private Button btn;

    private void Awake()
    {
        btn = GetComponent<Button>();
    }

    public void Click()
    {
        if (btn == null)
        {
            btn = GetComponent<Button>();
        }
        btn.onClick.Invoke();
    }
}
