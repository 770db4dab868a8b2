using System.Collections.Generic;
using BrunoMikoski.AnimationSequencer;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BriefingController : MonoBehaviour, ISoundRequest
{
    public static BriefingController Instance { get; private set; }
    public BriefingManager briefingManager;

    [BoxGroup("DIALOG AREA")] 
    public Image dialogSubjectImage;
    [BoxGroup("DIALOG AREA")]
    public TextMeshProUGUI dialogText;
    [BoxGroup("DIALOG AREA")]
    public TextMeshProUGUI speakerNameText;
    [BoxGroup("DIALOG AREA")]
    public GameObject dialogBox;
    [BoxGroup("DIALOG AREA")]
    public Image speakerPortrait;

    public Button briefingSkip;
    private ISoundService soundService;
    public List<AudioClip> hardCodedVoice;

    private int currentVoiceStep = 0;

    private List<MissionStep> briefingSteps = new List<MissionStep>();
    private List<BriefingManager.BriefingStep> mission = new List<BriefingManager.BriefingStep>();

    public void InjectSound(ISoundService _service)
    {
        soundService = _service;
    }
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    void Start()
    {

        // The skip button only appears once the briefing has been marked as seen.
        briefingSkip.gameObject.SetActive(PlayerPrefs.GetInt("HasSeenBriefing", 0) == 1);
    }

    public void SkipBriefing()
    {
        soundService.StopSound(true);
        SaveBriefing();
    }

    [Button]
    public void ResetBriefing()
    {
        PlayerPrefs.SetInt("HasSeenBriefing", 0);
        PlayerPrefs.Save();
    }

    [Button]
    public void SaveBriefing()
    {
        PlayerPrefs.SetInt("HasSeenBriefing", 1);
        PlayerPrefs.Save();
    }
    public void StartBriefingInitialization()
    {
        briefingManager.Initialize();
    }

    /// <summary>
    /// Generate a briefing queue from a target missionlist
    /// </summary>
    /// <param name="missionID"></param>
    public void PrepareMissionBrief(int missionID)
    {
        print("Preparing briefing...");
        // Steps left from an earlier briefing (skipped midway, or prepared but not started) are dropped.
        briefingSteps.Clear();
        // The mission index passed in is 0-based, while briefing data is looked up 1-based.
        mission = briefingManager.GetMissionBriefings(missionID + 1); //tutorial is 0, but numbers start at 1

        if (mission.Count == 0)
        {
            print("No mission briefings found.");
            return;
        }

        Queue<string> tempQueue = new Queue<string>();
        // Groups consecutive notes that share a sequenceId into one step. The same id appearing
        // again later, not adjacent, produces a separate step.
        int prevSequence = mission[0].sequenceId;

        for (int i = 0; i < mission.Count; i++)
        {
            BriefingManager.BriefingStep step = mission[i];
            //Generate a mission step for each sequence
            if (prevSequence != step.sequenceId)
            {
                // The queue is copied because tempQueue is cleared and reused for the next group.
                briefingSteps.Add(new MissionStep { stepID = prevSequence, stepNotes = new Queue<string>(tempQueue) });
                tempQueue.Clear();
                prevSequence = step.sequenceId;
            }

            tempQueue.Enqueue(step.briefingNote);
        }

        // Flushes the last group, which the loop never closes because no id change follows it.
        if (tempQueue.Count > 0)
        {
            briefingSteps.Add(new MissionStep { stepID = prevSequence, stepNotes = new Queue<string>(tempQueue) });
        }
    }

    public void StartBriefing()
    {
        print("starting briefing...");
        // Requires a prior successful PrepareMissionBrief: an empty mission list throws here. The
        // image lookup also uses the indexer, so it throws if the first step's mission and
        // sequenceId are not in the cache.
        EnterSpeaker(mission[0].speakerId);
        currentVoiceStep = 0;
        dialogSubjectImage.sprite = briefingManager.m_imageCache[(mission[0].missionId, mission[0].sequenceId)];
        DisplayNextBrief();
    }

    /// <summary>
    /// Fetches the speaker data from the speakerID, and updates the dialog box to the speakers data fields
    /// </summary>
    /// <param name="speakerId">string ID for the target speaker</param>
    void EnterSpeaker(string speakerId)
    {
        SpeakerData targetSpeaker = briefingManager.GetSpeakerById(speakerId);
        if (targetSpeaker != null)
        {
            speakerNameText.text = targetSpeaker.speakerName;
            speakerPortrait.sprite = targetSpeaker.speakerPortrait;
        }
    }

    /// <summary>
    /// Called at parameters to display the next brief on the briefing stack
    /// </summary>
    public void DisplayNextBrief()
    {
        if (briefingSteps.Count > 0)
        {
            MissionStep step = briefingSteps[0];

            //Keep on taking notes until the step's queue is complete
            if (step.HasNextNote())
            {
                // Voice clips are matched to notes by a running index across all steps, not per
                // step. Notes beyond the clip list play silently.
                if (currentVoiceStep < hardCodedVoice.Count)
                    soundService.PlaySoundClip(hardCodedVoice[currentVoiceStep]);

                string note = step.GetNextNote();
                dialogText.text = note;
                dialogText.GetComponent<TextMeshProEffect>().Play();
                currentVoiceStep++;
            }
            else //the step is complete: take next one
            {
                // MissionStep is a struct, but it shares its Queue reference, so Dequeue on the
                // copy also drains the queue stored in the list.
                briefingSteps.RemoveAt(0);
                if (briefingSteps.Count == 0)
                {
                    briefingManager.OnBriefingCompleted?.Invoke();
                    // Resetting this lets a later briefing start its voice clips from the first
                    // clip again.
                    currentVoiceStep = 0;
                }
                else
                {
                    if (briefingManager.m_imageCache.TryGetValue((mission[0].missionId, briefingSteps[0].stepID), out Sprite _imgFetch) && _imgFetch != null)
                    {
                        dialogSubjectImage.sprite = _imgFetch; // fetch new image
                    }
                    // Recurses to show the next step's first note, so advancing past a finished
                    // step takes no extra call.
                    DisplayNextBrief();
                }
            }
        }

    }

    /// <summary>
    /// MissionStep contains unique id and a queue of the different briefingNotes that contributed to it
    /// </summary>
    struct MissionStep
    {
        public int stepID;
        public Queue<string> stepNotes;

        public readonly bool HasNextNote()
        {
            return stepNotes.Count > 0;
        }

        public readonly string GetNextNote()
        {
            if (stepNotes.Count > 0)
            {
                return stepNotes.Dequeue();
            }
            return null;
        }
    }
}
