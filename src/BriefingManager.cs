/*
 * Loads mission briefing steps as JSON, either from a configured web endpoint or from a bundled
 * text asset, groups them by mission in sequence order, and caches one sprite per step. Initialize
 * reads the stored last mission and calls LoadBriefings. LoadBriefings reuses the steps already
 * held when caching is on and they are younger than the refresh interval; otherwise it starts a
 * loading coroutine. A failed or unsuccessful web response falls back to the local JSON.
 * ProcessBriefings builds the per-mission lookup and the image cache, then raises
 * OnBriefDatabaseLoaded, after which GetBriefingStep, GetMissionBriefings and GetSpeakerById read
 * the results.
 */
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class BriefingManager : MonoBehaviour
{
    
    [Tooltip("Google Apps Script deployment URL")]
    [SerializeField] [TextArea(3, 3)]
    private string m_appsScriptUrl = "";
    
    [Tooltip("Cache loaded briefings in memory to reduce network requests")]
    [SerializeField] 
    private bool m_useCaching = true;
    
    [Tooltip("Time in seconds before refreshing cached briefings")]
    [SerializeField] 
    private float m_cacheRefreshInterval = 300f; // 5 minutes
    
    #region Data

    /// <summary>
    /// This is the same list object that was passed to ProcessBriefings, so it is replaced on every
    /// load; its Count is part of the cache check in LoadBriefings.
    /// </summary>
    [SerializeField, ReadOnly]
    private List<BriefingStep> m_allBriefingSteps = new List<BriefingStep>();

    public List<BriefingStep> m_allBriefingStepsLocal = new List<BriefingStep>();

    [System.Serializable]
    public class BriefingStep
    {
        public int missionId;
        public int sequenceId;
        public string speakerId;
        [TextArea(2, 2)]
        public string briefingNote;
        [TextArea(2, 2)]
        public string briefingImage;
    }


    /// <summary>
    /// Rebuilt by ProcessBriefings: each missionId maps to its steps, sorted by ascending
    /// sequenceId once processing ends.
    /// </summary>
    private Dictionary<int, List<BriefingStep>> m_briefingsByMission = new Dictionary<int, List<BriefingStep>>();
    /// <summary>
    /// Keyed by (missionId, sequenceId); filled from inspector sprites for local loads and from
    /// downloaded textures for web loads.
    /// </summary>
    internal Dictionary<(int, int), Sprite> m_imageCache = new Dictionary<(int, int), Sprite>();

    /// <summary>
    /// JsonUtility fills these fields by matching their names to the JSON keys, so renaming a field
    /// stops that key from being read.
    /// </summary>
    [System.Serializable]
    private class AppsScriptResponse
    {
        public bool success;
        public List<BriefingStep> data;
        public string error;
    }

    #endregion

    public int LastMissionID { get; set; }
    
    [field:SerializeField] public int MissionsToLoad { get; set; }
    
    [Space]
    [BoxGroup("Events")] public UnityEvent OnBriefDatabaseLoaded;
    [Space]
    [BoxGroup("Events")] public UnityEvent OnBriefingStepChanged;
    [Space]
    [BoxGroup("Events")] public UnityEvent OnBriefingCompleted;
    
    [BoxGroup("Local Fallback")]
    public TextAsset localJsonFile;
    
    [BoxGroup("Local Fallback")]
    public List<missionIllustrationsLocal> missionLocalIllustrations;
    
    public List<SpeakerData> speakers;
    
    public void Initialize()
    {
        // Starting the clock here means a cached list's age is counted from initialization until a
        // successful web load resets it.
        m_lastCacheRefreshTime = Time.time;
        m_imageCache.Clear();
        
        // Defaults to 1 when nothing is stored.
        LastMissionID = PlayerPrefs.GetInt("LastMissionID", 1);
        
        LoadBriefings();
        
    }

    private float m_lastCacheRefreshTime;

    bool m_isLoading = false;
    public void LoadBriefings()
    {
        // Blocks a second web load while one is still running; m_isLoading is set only inside
        // LoadBriefingsFromAppsScript.
        if (m_isLoading)  return;

        print("Loading Briefings...");

        // Check cache
        if (m_useCaching && m_allBriefingSteps.Count > 0 && 
            Time.time - m_lastCacheRefreshTime < m_cacheRefreshInterval)
        {
            m_isLoading = false;
            OnBriefDatabaseLoaded?.Invoke();
            print("Using cached briefings.");
            return;
        }

        // goLocalBriefing skips the network entirely and goes straight to the text asset.
        if (!goLocalBriefing)
        {
            StartCoroutine(LoadBriefingsFromAppsScript());
        }
        else
        {
            StartCoroutine(LoadLocalBriefings());
        }
    }

    public bool goLocalBriefing = false;
    /// <summary>
    /// Parses the text asset into the same response shape and processes it with isLocalBrief set,
    /// so images come from missionLocalIllustrations instead of downloads; the data waits 2.5
    /// seconds before processing.
    /// </summary>
    IEnumerator LoadLocalBriefings()
    {
        print("Using Local Json");
        var localRes = JsonUtility.FromJson<AppsScriptResponse>(localJsonFile.text);
        yield return new WaitForSeconds(2.5f);
        StartCoroutine(ProcessBriefings(localRes.data, true));
    }

    
    /// <summary>
    /// Scans only the given mission's list and returns the first step whose sequenceId equals
    /// stepNumber; for mission 2 with sequence ids 1, 2, 3, asking for 3 returns the third. Returns
    /// null if the mission or the step is absent.
    /// </summary>
    public BriefingStep GetBriefingStep(int missionId,int stepNumber)
    {
        if (m_briefingsByMission.TryGetValue(missionId, out var steps))
        {
            for (int i = 0; i < steps.Count; i++)
            {
                if(steps[i].sequenceId == stepNumber)
                    return steps[i];
            }
        }
        return null;
    }
    
    /// <summary>
    /// Get all briefing steps for a mission (sorted by sequence)
    /// </summary>
    public List<BriefingStep> GetMissionBriefings(int missionId)
    {
        if (m_briefingsByMission.TryGetValue(missionId, out var steps))
        {
            // The list is new, but it holds the same BriefingStep objects, so edits to a returned
            // step are visible everywhere.
            return new List<BriefingStep>(steps); // Return copy
        }
        return new List<BriefingStep>();
    }
    
    /// <summary>
    /// Force refresh briefings from server
    /// </summary>
    public void RefreshBriefings()
    {
        // Emptying the step list makes the cache check fail, forcing a fresh load regardless of
        // age; emptying the image cache makes the images download again.
        m_allBriefingSteps.Clear();
        m_briefingsByMission.Clear();
        m_imageCache.Clear();
        LoadBriefings();
    }

    #region Data Loading

    /// <summary>
    /// On a good response this starts ProcessBriefings as a separate coroutine and does not wait
    /// for it, so m_isLoading clears while images may still be downloading.
    /// </summary>
    IEnumerator LoadBriefingsFromAppsScript()
    {
        // Exits before m_isLoading is set, so no data is loaded and OnBriefDatabaseLoaded is not
        // raised.
        if (string.IsNullOrEmpty(m_appsScriptUrl))
        {
            Debug.LogError("[BriefingManager] Apps Script URL not configured!");
            yield break;
        }

        m_isLoading = true;
        bool useLocalJSON = false;
        using (UnityWebRequest request = UnityWebRequest.Get(m_appsScriptUrl))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                try
                {
                    string jsonData = request.downloadHandler.text;
                    print(jsonData+" Is response data as json");
                    var response = JsonUtility.FromJson<AppsScriptResponse>(jsonData);
                    
                    // A response that parses but carries success false or no data is handled like
                    // a network error and sends the load to the local JSON.
                    if (response.success && response.data != null)
                    {
                        StartCoroutine(ProcessBriefings(response.data));
                        m_lastCacheRefreshTime = Time.time;
                        Debug.Log($"[BriefingManager] Loaded {m_allBriefingSteps.Count} briefing steps from {response.data.Count} rows");
                    }
                    else
                    {
                        Debug.LogError($"[BriefingManager] Apps Script error: {response.error}");
                        useLocalJSON = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError($"[BriefingManager] Failed to parse response: {ex.Message}");
                    useLocalJSON = true;
                }
            }
            else
            {
                Debug.LogError($"[BriefingManager] Failed to load from Apps Script: {request.error}");
                useLocalJSON = true;
            }
        }
        
        // Runs after the request has been disposed; this follows the same path as
        // LoadLocalBriefings.
        if(useLocalJSON)
        {
            print("Using Local Json");
            var localRes = JsonUtility.FromJson<AppsScriptResponse>(localJsonFile.text);
            yield return new WaitForSeconds(2.5f);
            StartCoroutine(ProcessBriefings(localRes.data, true));
        }
        m_isLoading = false;
    }

    /// <summary>
    /// Replaces the step list and regroups it by mission, filling the image cache row by row. For
    /// web loads, each image download is awaited before the next row is handled, and a key that
    /// already has a sprite is not downloaded again. Sorting happens only after all rows are
    /// grouped, and one frame is yielded before the loaded event.
    /// </summary>
    IEnumerator ProcessBriefings(List<BriefingStep> briefingSteps, bool isLocalBrief = false)
    {
        
        // The caller's list is kept by reference rather than copied.
        m_allBriefingSteps = briefingSteps;

        m_briefingsByMission.Clear();

        // Every row of the flat step list is grouped under its own mission.
        for (int i = 0; i < m_allBriefingSteps.Count; i++)
        {
            var step = m_allBriefingSteps[i];

            if (!m_briefingsByMission.TryGetValue(step.missionId, out var missionSteps))
            {
                missionSteps = new List<BriefingStep>();
                m_briefingsByMission[step.missionId] = missionSteps;
            }

            missionSteps.Add(step);

            if (isLocalBrief)
            {
                print("Doing Local Brief");
                // Local images are looked up by the step's mission slot missionId - 1 and then by
                // the illustration whose stepID is the step's sequenceId, so each mission the JSON
                // uses needs a slot; a sequenceId with no illustration gets no picture.
                m_imageCache[(step.missionId, step.sequenceId)] = missionLocalIllustrations[step.missionId - 1].localIllustrations.Find(x => x.stepID == step.sequenceId).illustration;
            }
            else if (!string.IsNullOrEmpty(step.briefingImage) && !m_imageCache.ContainsKey((step.missionId, step.sequenceId)))
            {
                print("Doing Online Brief");
                // Pre-cache images for smooth UI
                yield return StartCoroutine(PreCacheImage(step.briefingImage, (step.missionId, step.sequenceId)));
            }
            
                

        }

        // Sort each mission's briefings by sequence
        foreach (var missionSteps in m_briefingsByMission.Values)
        {
            // List.Sort is not stable, so steps sharing a sequenceId have no guaranteed order
            // among themselves.
            missionSteps.Sort(s_sequenceComparer);
        }

        yield return null;
        OnBriefDatabaseLoaded?.Invoke();
    }

    /// <summary>
    /// Inspector data for local loads: the element at index i serves missionId i + 1.
    /// </summary>
    [Serializable]
    public struct missionIllustrationsLocal
    {
        public List<localIllustration> localIllustrations;

        [Serializable]
        public struct localIllustration
        {
            public int stepID;
            public Sprite illustration;
        }
    }
    
    /// <summary>
    /// Cache key is the step's missionId and sequenceId, so each mission's steps have their own
    /// image slots. A failed request leaves no entry.
    /// </summary>
    IEnumerator PreCacheImage(string url, (int, int) _keyID)
    {
        // The sprite covers the whole downloaded texture and has its pivot at the centre.
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(request);
                Sprite sprite = Sprite.Create(texture,
                    new Rect(0, 0, texture.width, texture.height),
                    new Vector2(0.5f, 0.5f));
                m_imageCache[_keyID] = sprite;
                Debug.Log($"[BriefingManager] Cached image: {url}");
            }
        }
    }
    
    /// <summary>
    /// Orders steps by ascending sequenceId; 3, 1, 2 becomes 1, 2, 3.
    /// </summary>
    private static readonly Comparison<BriefingManager.BriefingStep> s_sequenceComparer = (a, b) => a.sequenceId.CompareTo(b.sequenceId);

    #endregion
    
    /// <summary>
    /// Get speaker data by ID (matches SpeakerData.speakerID as string)
    /// </summary>
    internal SpeakerData GetSpeakerById(string speakerId)
    {
        // Compares the string form of each speaker's speakerID with the text passed in, returns
        // the first match, and returns null when no speaker matches.
        foreach (var speaker in speakers)
        {
            if (speaker.speakerID.ToString() == speakerId)
                return speaker;
        }
        return null;
    }
}
