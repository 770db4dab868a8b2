using NaughtyAttributes;
using Papae.UnitySDK.Extensions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;
using BrunoMikoski.AnimationSequencer;
using Audio;
/// <summary>
/// Plays mission dialogue from gameNarratives, one message at a time, and registers glossary words
/// found in each line; it needs a DictionaryBase on the same GameObject.
/// </summary>
public class NarrativeManager : MonoBehaviour
{
    [System.Serializable]
    public class Script
    {
        // when triggered during gameplay
        // < id based on mission >
        public string id;
        //words
        [TextArea(3, 3)]
        public List<string> messages;
        // portrait
        public SpeakerData speaker;
        // can the player exit?
        public bool isStopDialog;
        /// <summary>
        /// When set, each message advances on its own after timeToNext seconds, and a fill image
        /// shows the time left.
        /// </summary>
        public bool isTimedDialog;

        [AllowNesting]
        [ShowIf(nameof(isTimedDialog))]
        public float timeToNext = 3;
    }

    [System.Serializable]
    public class Narrative
    {
        public int missionID;
        public List<Script> scripts;
    }

    public class MessageData
    {
        public string line;
        public AudioClip voice;
    }

    [Header("Popup")]
    public GameObject dialogBox;
    public TextMeshProUGUI message;
    public Image speakerIcon;
    public Image dialogFillImage;
    public AnimationSequencerController exitAnim;
    public GameEvent OnGlossaryWordAdded;

    public List<Narrative> gameNarratives;
    public GameEvent ScriptPrepared;

    [Header("Test Values")] public int missionID;
    public string testID;

    //current message
    int currentMsg;

    Script currentScript;
    DictionaryBase wordBase;

    [Button]
    public void TestReadScript()
    {
        ReadScriptByID(testID);
    }

    private void Start()
    {
        wordBase = GetComponent<DictionaryBase>();

        uniqueWords = new HashSet<string>();
        // Gathers every word from every library into one set, so a word listed twice is checked
        // only once per line.
        wordBase.dictionaryKeys.ForEach(lib => uniqueWords.AddRange(lib.GetLibraryWords()));

        // Defaults are added half a second after Start rather than at once.
        Timer.Register(.5f, () =>
        {
            AddDefaults();
        });

    }

    /// <summary>
    /// Gather script from saved narratives collection
    /// </summary>
    /// <param name="_scriptID">Script identifier to search on mission</param>
    public void ReadScriptByID(string _scriptID)
    {
        currentMsg = 0;
        //search for mission list
        var t_narrative = gameNarratives.Find(v => v.missionID == missionID);

        //search which script to narrate
        currentScript = t_narrative?.scripts.Find(x => x.id == _scriptID);
        // A missing script, or no narrative for missionID, is logged and nothing is shown.
        if (currentScript == null)
        {
            Debug.LogError($"Script with ID {_scriptID} not found in mission {missionID}");
            return;
        }

        speakerIcon.sprite = currentScript.speaker.speakerPortrait;
        message.text = currentScript.messages[currentMsg];

        IdentifyGlossaryWord(message.text);

        //toggle timer
        // Stops any timer left from an earlier script, whether this one is timed or not, so no
        // countdown but its own advances this dialogue.
        if (dialogTimerRoutine != null)
        {
            StopCoroutine(dialogTimerRoutine);
        }
        if (currentScript.isTimedDialog)
        {
            dialogTimerRoutine = StartCoroutine(FillElapseRoutine());
        }

        dialogBox.SetActive(true);

        ScriptPrepared?.Raise();
    }
    Coroutine dialogTimerRoutine;
    IEnumerator FillElapseRoutine()
    {
        print("Routine started");
        // Waits one frame so the first fill step uses a frame time taken after the box opened.
        yield return null;
        float time = currentScript.timeToNext;
        while (time > 0)
        {
            time -= Time.deltaTime;
            // Fill runs from 1 down to 0. With timeToNext 3 and 1.5 seconds gone, fillAmount is
            // 0.5; a timeToNext of 0 gives a division by zero.
            dialogFillImage.fillAmount = time / currentScript.timeToNext;

            yield return null;
        }

        // Passes true so the next message starts its own countdown, which chains the timer until
        // the messages run out.
        NextNarrative(true);
    }

    [Button]
    public void NextNarrative(bool isTimed = false)
    {
        currentMsg++;
        // A countdown still running (the player advanced by hand) is stopped, so it cannot
        // advance the dialogue again.
        if (dialogTimerRoutine != null)
        {
            StopCoroutine(dialogTimerRoutine);
        }
        // Once past the last message the exit animation plays. Pressing again after that
        // increments further and plays the exit animation again.
        if (currentMsg < currentScript.messages.Count)
        {
            message.text = currentScript.messages[currentMsg];
            message.GetComponent<TextMeshProEffect>().Play();

            IdentifyGlossaryWord(message.text);

            // A press on a timed script starts the next message's own countdown too.
            if (isTimed || currentScript.isTimedDialog)
            {
                dialogTimerRoutine = StartCoroutine(FillElapseRoutine());
            }
        }
        else
        {
            exitAnim.Play();
        }
    }

    public HashSet<string> uniqueWords = new HashSet<string>();
    public List<string> defaultGlossaryItems;

    public void IdentifyGlossaryWord(string dialogText)
    {
        Debug.Log("Trying to identify glossary words in dialog: " + dialogText);
        uniqueWords.ForEach(x =>
        {
            // The plain word and its lower-case form are checked separately, each as a whole word;
            // a word already in the glossary is not registered again. Default items are skipped
            // because AddDefaults registers them.
            if (Regex.IsMatch(dialogText, $@"\b{Regex.Escape(x)}\b") && !defaultGlossaryItems.Contains(x) && !GlossaryController.Instance.glossaryItems.Exists(g => g.title == x))
            {
                RegexOptions options = RegexOptions.None;
                Regex regex = new Regex($@"\b{Regex.Escape(x)}\b", options);
                dialogText = regex.Replace(dialogText, "<color=blue>" + x + "</color>");

                wordBase.FetchData(x);
                GlossaryController.Instance.AddGlossaryItem(x, wordBase.description, wordBase.viewIllustration, wordBase.WordQuiz);
                OnGlossaryWordAdded.Raise();
            }
            if (Regex.IsMatch(dialogText, $@"\b{Regex.Escape(x.ToLower())}\b") && !defaultGlossaryItems.Contains(x) && !GlossaryController.Instance.glossaryItems.Exists(g => g.title == x))
            {
                RegexOptions options = RegexOptions.None;
                Regex regex = new Regex($@"\b{Regex.Escape(x.ToLower())}\b", options);
                dialogText = regex.Replace(dialogText, "<color=blue>" + x.ToLower() + "</color>");

                wordBase.FetchData(x);
                GlossaryController.Instance.AddGlossaryItem(x, wordBase.description, wordBase.viewIllustration, wordBase.WordQuiz);
                OnGlossaryWordAdded.Raise();
            }
        });
        // Shows the line with the registered words highlighted.
        message.text = dialogText;
    }

    public void AddDefaults()
    {
        defaultGlossaryItems.ForEach(item =>
        {
            wordBase.FetchData(item);
            // Passes false as the last argument, unlike the calls made for words found in
            // dialogue.
            GlossaryController.Instance.AddGlossaryItem(item, wordBase.description, wordBase.viewIllustration, wordBase.WordQuiz, false);
        });
    }
}
