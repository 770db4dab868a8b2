/*
 * Keeps a per-device player ID and career win count saved locally, and talks to a leaderboard web
 * service. SubmitScore posts a JSON score, one request at a time, and FetchLeaderboard hands the
 * top entries to a callback. A single instance survives scene loads. Awake loads or creates the ID
 * before any submit, and each submit embeds it in the request body. The win count is saved in the
 * same record as the ID but is not part of a submit unless a caller passes it as the score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class LeaderboardManager : MonoBehaviour
{
    [SerializeField] private string BASE_URL  = "https://www.leaderboard.example/api/leaderboard-relay"; // submit + fetch share one origin
    [SerializeField] private string FETCH_URL = "https://www.leaderboard.example/api/leaderboard";
    /// <summary>
    /// Sent with every submit as the x-game-token header; fetch requests do not carry it.
    /// </summary>
    private const string GAME_TOKEN   = "YOUR_GAME_TOKEN";
    private const string PLAYER_NAME_KEY = "PlayerName";
    private const string SAVE_FILE = "Player_LeaderboardData";

    [Serializable]
    public class LeaderboardSave
    {
        public string playerId;
        public int    totalWins;
    }

    public static LeaderboardManager Instance { get; private set; }

    private string _playerId;
    private bool   _submitInFlight;
    private int    _totalWins;

    // =========================================================
    //  INIT
    // =========================================================

    void Awake()
    {
        // Any later copy destroys itself, so only the first instance and its loaded ID remain.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        LoadOrCreatePlayerId();
    }

    public void LoadOrCreatePlayerId()
    {
        // The ID is tied to the current name: the default "PlayerOne" gives the suffix
        // "_playerone", and a saved ID with any other suffix is replaced.
        string current = PlayerPrefs.GetString(PLAYER_NAME_KEY, "");
        if (string.IsNullOrWhiteSpace(current)) current = "PlayerOne";
        string suffix  = "_" + current.Trim().ToLower();

        var saver  = new PlayerSaveData<LeaderboardSave>("PlayerSaves");
        var loaded = saver.Load(SAVE_FILE);

        // A name change therefore starts a new ID with zero wins and overwrites the saved record.
        if (loaded != null && !string.IsNullOrEmpty(loaded.playerId) && loaded.playerId.EndsWith(suffix))
        {
            _playerId  = loaded.playerId;
            _totalWins = loaded.totalWins;
            Debug.Log($"[Leaderboard] Returning player — ID: {_playerId}, Wins: {_totalWins}");
            return;
        }

        _playerId  = Guid.NewGuid().ToString() + suffix;
        _totalWins = 0;
        saver.Save(new LeaderboardSave { playerId = _playerId, totalWins = _totalWins }, SAVE_FILE);
        Debug.Log($"[Leaderboard] New identity — ID: {_playerId}");
    }

    // =========================================================
    //  PUBLIC API
    // =========================================================

    /// <summary>Current career win total.</summary>
    public int TotalWins => _totalWins;

    /// <summary>
    /// Record a win and immediately save the updated total.
    /// Returns the new total so the caller can pass it straight to SubmitScore.
    /// </summary>
    public int RecordWin()
    {
        _totalWins++;
        var saver = new PlayerSaveData<LeaderboardSave>("PlayerSaves");
        saver.Save(new LeaderboardSave { playerId = _playerId, totalWins = _totalWins }, SAVE_FILE);
        Debug.Log($"[Leaderboard] Total wins: {_totalWins}");
        return _totalWins;
    }

    public void SubmitScore(int score, int challenges = 0, int level = 0)
    {
        // Calls made while a submit is running are dropped, not queued.
        if (_submitInFlight) return;
        StartCoroutine(SubmitCoroutine(score, challenges, level));
    }

    private IEnumerator SubmitCoroutine(int score, int challenges, int level)
    {
        _submitInFlight = true;

        string playerName = PlayerPrefs.GetString(PLAYER_NAME_KEY, "");
        if (string.IsNullOrWhiteSpace(playerName)) playerName = "PlayerOne";

        byte[] body    = Encoding.UTF8.GetBytes(BuildSubmitJson(playerName, score, challenges, level));
        var    request = new UnityWebRequest(BASE_URL, "POST");
        request.uploadHandler   = new UploadHandlerRaw(body);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type",  "application/json");
        request.SetRequestHeader("x-game-token",  GAME_TOKEN);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            try
            {
                // The three flags are checked in order, so only the first true one is logged; a
                // response with none set logs nothing.
                var r = JsonUtility.FromJson<SubmitResponse>(request.downloadHandler.text);
                if (r.inserted)  Debug.Log("[Leaderboard] New entry created.");
                else if (r.updated) Debug.Log("[Leaderboard] Personal best updated.");
                else if (r.ignored)  Debug.Log("[Leaderboard] Not a new personal best — ignored.");
            }
            catch { Debug.LogWarning("[Leaderboard] Submit OK but response parse failed."); }
        }
        else
        {
            Debug.LogWarning($"[Leaderboard] Submit failed: {request.error}");
        }

        // The in-flight flag is cleared only after disposal, on both the success and the failure
        // path, so the next SubmitScore can start.
        request.Dispose();
        _submitInFlight = false;
    }

    /// <summary>
    /// Fetch top N entries, sorted by score descending on the server.
    /// limit is clamped to valid API values: 10, 25, or 50.
    /// </summary>
    public IEnumerator FetchLeaderboard(int limit, Action<List<LeaderboardEntry>> onComplete)
    {
        // Examples: 0 or 7 gives 10, 11 gives 25, and 26 or 500 gives 50.
        int clamped = limit <= 10 ? 10 : (limit <= 25 ? 25 : 50);
        var request = UnityWebRequest.Get($"{FETCH_URL}?limit={clamped}");
        request.SetRequestHeader("Referer", "https://www.leaderboard.example/");

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            FetchResponse response = null;
            try
            {
                response = JsonUtility.FromJson<FetchResponse>(request.downloadHandler.text);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[Leaderboard] Fetch parse error: {e.Message}");
            }
            // onComplete is called once on every path, outside the try so its own errors are not
            // taken for a parse error, and always gets a non-null list, which is empty when there
            // are no entries, the parse fails or the request fails.
            onComplete?.Invoke(response?.entries ?? new List<LeaderboardEntry>());
        }
        else
        {
            Debug.LogWarning($"[Leaderboard] Fetch failed: {request.error}");
            onComplete?.Invoke(new List<LeaderboardEntry>());
        }

        request.Dispose();
    }

    // =========================================================
    //  HELPERS
    // =========================================================

    private string BuildSubmitJson(string playerName, int score, int challenges, int level)
    {
        // Hand-built JSON: with score 120, level 2 and challenges 0 the body is
        // {"player_id":"...","player_name":"...","score":120,"level":2,"mode":"classic"}; a zero
        // or negative level or challenges value is left out.
        var sb = new StringBuilder();
        sb.Append('{');
        sb.Append($"\"player_id\":\"{Esc(_playerId)}\",");
        sb.Append($"\"player_name\":\"{Esc(playerName)}\",");
        sb.Append($"\"score\":{score},");
        if (level > 0)      sb.Append($"\"level\":{level},");
        if (challenges > 0) sb.Append($"\"challenges\":{challenges},");
        // mode comes last with no trailing comma, so each optional field above can end in one.
        sb.Append("\"mode\":\"classic\"");
        sb.Append('}');
        return sb.ToString();
    }

    private static string Esc(string s)
    {
        // A null or empty input gives an empty JSON string value.
        if (string.IsNullOrEmpty(s)) return "";
        // Backslashes are doubled first, so the backslashes added for quotes and newlines are not
        // doubled again; carriage returns are dropped and surrounding whitespace is trimmed.
        return s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "").Trim();
    }

    // =========================================================
    //  TYPES
    // =========================================================

    [Serializable]
    public class LeaderboardEntry
    {
        /// <summary>
        /// Field names match the server's JSON keys, since JsonUtility maps fields by name.
        /// </summary>
        public int    rank;
        public string player_name;
        public int    score;
    }

    /// <summary>
    /// JsonUtility fills only the fields named here; any other keys in the response are ignored.
    /// </summary>
    [Serializable] private class FetchResponse  { public bool success; public List<LeaderboardEntry> entries; }
    [Serializable] private class SubmitResponse { public bool success; public bool inserted; public bool updated; public bool ignored; }
}
