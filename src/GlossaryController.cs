using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;

/// <summary>
/// Single-instance glossary: it lists entries in a scroll view, shows the clicked entry, and runs
/// its quiz. The quiz pays a reward event on a correct answer.
/// </summary>
public class GlossaryController : MonoBehaviour
{
    public List<GlossaryItemData> glossaryItems = new List<GlossaryItemData>();                                              //list of current glossary items in container
    [ReadOnly] public GlossaryItemData currentDataView;                                                                           //serialized check to see which glossary item data is being modified
    
    
    public Transform contentContainer;                                                                                            //list of glossary items in the scroll view or the container
    public GameObject contenPrefab;                                                                                               //a singular item in the container, used for copying/duplication
    public GameObject noView;                                                                                                     //if theres no information to show to user(e.g just opened)
    public GameObject itemView;                                                                                                   //what will be shown as a view for the user when clicked on one of the items in container
    
    
    [Header("QUIZ AREA")]
    public GameObject quizPanel;
    public TextMeshProUGUI quizQuestionText;
    public List<Button> quizOptionButtons;
    
    public GameEvent OnQuizReward;
    

    public TextMeshProUGUI glossaryItemInfo;                                                                                      //item's information being shown in the itemView scroll
    public TextMeshProUGUI glossaryItemTitle;                                                                                     //item's title shown which is tied to the information in Views
    public Image glossaryItemImageRef;

    
    public static GlossaryController Instance { get; private set; }
    void Awake()
    {
        // A second controller destroys its whole GameObject, not just this component.
        if (Instance != null && Instance != this)  
            { Destroy(gameObject); return; }
        Instance = this;
    }

    
    
    
    
    //used to update the glossary view based on the current item that is instantiated and instanced into container
    public void UpdateGlossaryView(int index)
    {
        // The index must be valid for glossaryItems; ElementAt throws otherwise.
        noView.SetActive(false);                                                                                                  //prevent stalling and user confusion by keeping the view disabled at all times

        glossaryItemTitle.text = glossaryItems.ElementAt(index).title;                                                            //setting the the view's title regardless of what they were
        glossaryItemInfo.text = glossaryItems.ElementAt(index).info;                                                              //setting the view's information regardless of what they were
        glossaryItemImageRef.sprite = glossaryItems.ElementAt(index).image;                                                       //set for image directly bypassing iamge tool
        itemView.SetActive(true);                                                                                                 //enable item View

        foreach (var button in quizOptionButtons)                                                                                 //re-enable buttons for quiz so players can restart it and re-try it for rewards
        {
            button.interactable = true;
        }

        var quizData = glossaryItems.ElementAt(index).quiz;                                                                       //retrieve the quiz information from the itemView's related desginated quiz
        quizQuestionText.text = quizData.question;                                                                                //updates question based on item view's quiz information

        
        for (int i = 0; i < quizOptionButtons.Count; i++)                                                                         //update answer options in the quiz
        {
            // Buttons beyond the option count are hidden, so none keeps an earlier entry's text and
            // listener.
            quizOptionButtons[i].gameObject.SetActive(i < quizData.options.Count);
            if (i < quizData.options.Count)                                                                                       //updates buttons only if they were enough buttons to represent the answers to the question (e.g q:what food are you? a:rae,juice)
            {
                quizOptionButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = quizData.options[i];                        //updates the specific answer to that question by updating text box under the parent gameObject (button representing option)
                // The loop index is copied so each listener captures its own option rather than
                // the final value of i.
                int optionIndex = i;
                // The last child of each option button is taken as its correct-answer marker;
                // ValidateAnswers relies on the same layout.
                quizOptionButtons[i].transform.GetChild(quizOptionButtons[i].transform.childCount - 1).gameObject.SetActive(false);//this hides the indicator of correct answer again for reusability
                
                quizOptionButtons[i].onClick.RemoveAllListeners();                                                                //makes it so that player can try again and not repeatedly add listeners
                
                quizOptionButtons[i].onClick.AddListener(() =>                                                                    //an action to run to validate if the choice is correct
                {
                    // Only the first click per view can pay out, because ValidateAnswers then
                    // disables every button. Reopening the entry re-enables them, so the reward
                    // can be earned again.
                    if (optionIndex == quizData.correctAnswerIndex)                                                               //if the answer that the user picked is correct, then they recieve the reward (e.g add to inventory)
                    {
                        Debug.Log("Correct!");
                        OnQuizReward.Raise();                                                                                     //raises the event that runs the commands to add to player's inventory
                    }

                    //reveals whether or not the player was correct or not
                    ValidateAnswers(quizData.correctAnswerIndex);                                                                 //run the effects thatll validate which answer in the quiz is correct by making buttons uninteractable and showing indicator
                });
            }
        }
    }

    
    
    
    //method to run the effects thatll validate which answer in the quiz is correct by making buttons uninteractable and showing indicator
    private void ValidateAnswers(int correctIndex)
    {
        // correctAnswerIndex must be within the button list, or this throws.
        quizOptionButtons[correctIndex].transform.GetChild(quizOptionButtons[correctIndex].transform.childCount - 1).gameObject.SetActive(true);  //always show the correct answer indicator by enabling the correctIndex object
                
        
        foreach (var button in quizOptionButtons)                                                                                 //make the answers uninteractable when the answer is already picked and wanna reveal the correct question
        {
            button.interactable = false;
        }
    }

    //used to add item info to the container in which a button that is in the container that'll activate the view
    public void AddGlossaryItem(string title, string info, Sprite image, DictionaryKey.WordQuiz quiz, bool isDefault = false)
    {
        GlossaryItemData glossaryItemData = new GlossaryItemData
        {
            title = title,
            info = info,
            image = image,
            quiz = quiz,
        };
               
        
        glossaryItems.Add(glossaryItemData);                                                                                      //add the item to the list of current items, used for comparison purposes and UI management
        
        
        GameObject newItemObj = Instantiate(contenPrefab, contentContainer);                                                      //create a new iteration of prefab so that the data may be used
        newItemObj.GetComponentInChildren<TextMeshProUGUI>().text = title;                                                        //copies title to prefab item/gameObject meanwhile data is only internal and not used for UI management
                
        // The index is captured at creation time, so the list must only ever grow. Removing or
        // reordering entries would make buttons open the wrong item.
        int index = glossaryItems.Count - 1;
        newItemObj.GetComponent<Button>().onClick.AddListener(() =>                                                               //add the click action that opens this item's view
        {     
            newItemObj.GetComponent<GlossaryItem>().TurnOffNotif();
            UpdateGlossaryView(index);                                                                                            //add the method to update glossary view based on the button the user click
            
            /*forces the update so the title/font along with the information is updated right away prior to clicking it,  going from layout expansion before and after
            glossary view should be outdated until entry is clicked after first open*/
            Canvas.ForceUpdateCanvases();                                                                                         
            // Rebuilds the info scroll content right away so its height matches the new text on
            // the same click.
            LayoutRebuilder.ForceRebuildLayoutImmediate(itemView.GetComponentInChildren<ScrollRect>().content.GetComponent<RectTransform>());
        });
    }


    public class GlossaryItemData
    {
        public string title;
        public string info;
        public Sprite image;
        internal DictionaryKey.WordQuiz quiz;
    }
}
