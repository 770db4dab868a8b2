/*
 * Closes the running application when CloseApp is called.
 */
using UnityEngine;

public class QuitGame : MonoBehaviour
{
    public void CloseApp()
    {
        Application.Quit();
    }
}
