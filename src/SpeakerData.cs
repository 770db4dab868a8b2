using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "SpeakerData", menuName = "GenX Defenders/Models/Briefing/SpeakerData")]
public class SpeakerData : ScriptableObject
{
    public int speakerID;
    public string speakerName;
    public string speakerDescription; // Optional field for a brief description of the speaker

    /// <summary>
    /// The portrait shows as a 40 by 40 preview in the inspector.
    /// </summary>
    [ShowAssetPreview(40, 40)]
    public Sprite speakerPortrait; // Assuming you want to include a portrait for each speaker

    /// <summary>
    /// These defaults fill a new asset. speakerID -1 marks an unknown speaker.
    /// </summary>
    public SpeakerData() // Initialize with default values
    {
        speakerID = -1; // Default ID for unknown speakers
        speakerName = "Unknown Speaker";
        speakerDescription = "No description available.";
        speakerPortrait = null;
    }
    public SpeakerData(int id, string name, string description, Sprite portrait)
    {
        speakerID = id;
        speakerName = name;
        speakerDescription = description;
        speakerPortrait = portrait;
    }
}
