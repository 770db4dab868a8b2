using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves one object per name as a JSON file under Application.persistentDataPath/folder.
/// T must be a [Serializable] class that JsonUtility can write.
/// </summary>
public class PlayerSaveData<T> where T : class
{
    private readonly string folder;

    public PlayerSaveData(string folder)
    {
        this.folder = folder;
    }

    private string FolderPath => Path.Combine(Application.persistentDataPath, folder);

    private string FilePath(string name) => Path.Combine(FolderPath, name + ".json");

    /// <summary>Returns the saved object, or null when there is no save or it cannot be read.</summary>
    public T Load(string name)
    {
        string path = FilePath(name);
        if (!File.Exists(path)) return null;
        try
        {
            return JsonUtility.FromJson<T>(File.ReadAllText(path));
        }
        catch (Exception e)
        {
            Debug.LogWarning($"PlayerSaveData: could not read {path}: {e.Message}");
            return null;
        }
    }

    public void Save(T data, string name)
    {
        Directory.CreateDirectory(FolderPath);
        File.WriteAllText(FilePath(name), JsonUtility.ToJson(data));
    }
}
