using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tab menu in which exactly one window and one highlighter are shown at a time. previousOption
/// tracks the last tab opened.
/// </summary>
public class InventoryControl : MonoBehaviour, ISoundRequest
{
    public List<GameObject> accessWindows;
    public List<GameObject> accessOptions;
    public GameObject optionHighlighter;
    
    
    private ISoundService inventorySound;
    public void InjectSound(ISoundService _service) => inventorySound = _service;
    void Start()
    {
        // Starting at 1 rather than 0 makes the first SelectOption(0) close window 1 as well; at
        // least two windows are needed.
        previousOption = 1;
        InitAccessMenu();
    }

    
    
    public void InitAccessMenu()
    {
        for(int i = 0; i < accessWindows.Count; i++)
        {
            accessWindows[i].SetActive(false);
        }

        SelectOption(0);
    }
    
    public void SelectOption(int option)
    {
        // Reselecting the open tab keeps its window; the old highlighter is always destroyed, so
        // only the new one is shown.
        if (option != previousOption)
        {
            accessWindows[previousOption].SetActive(false);
        }
        if (previousHighlighter != null)
        {
             Destroy(previousHighlighter);
        }
        
        
        //when a door will be opened based on the option selected
        if (option < accessWindows.Count)
        {
            Transform optionObj = accessOptions[option].transform;
            accessWindows[option].SetActive(true);
            // The highlighter is parented under the option's last child.
            previousHighlighter = Instantiate(optionHighlighter, optionObj.GetChild(optionObj.childCount - 1));
            
            //play click sound when button is pressed
            inventorySound.PlaySound("UI_Click");
            // Only an option with a window is stored, as the next call closes its window.
            previousOption = option;
        }
    }

    private int previousOption;
    private GameObject previousHighlighter;
}
