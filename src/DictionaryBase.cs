/*
 * Builds a lowercase word-to-description lookup from the assigned DictionaryKey assets at Start,
 * then serves it to callers. FetchData fills the word, description, sprite and quiz fields for a
 * word, while PromptDescription only checks that the word exists before showing the prompt object.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class DictionaryBase : MonoBehaviour
{
    public List<DictionaryKey> dictionaryKeys;
    /// <summary>
    /// Unity does not serialize Dictionary, so this is created here and filled by SetUpDictionary.
    /// </summary>
    public Dictionary<string, string> wordDictionary = new Dictionary<string, string>();

    [ReadOnly, SerializeField] internal string wordChosen;
    
    public GameObject promptObject;

    // Fetched info
    internal string word;
    internal string description;
    internal Sprite viewIllustration;
    internal DictionaryKey.WordQuiz WordQuiz;

    /// <summary>
    /// Keys are lowercased, so words differing only in case collide; Dictionary.Add throws on any
    /// repeated key, including every key on a second call.
    /// </summary>
    public void SetUpDictionary()
    {
        foreach (DictionaryKey d in dictionaryKeys)
        {
            for (int i = 0; i < d.DictionaryWords.Count; i++)
            {
                wordDictionary.Add(d.DictionaryWords[i].keyWord.ToLower(), d.DictionaryWords[i].description);
            }
        }
    }

    private void Start()
    {
        SetUpDictionary();
    }

    /// <summary>
    /// Expects an already lowercased word, matching how keys are stored; a hit also sets word and
    /// description.
    /// </summary>
    public bool GetDictionaryDefinition(string word)
    {
        if (wordDictionary.TryGetValue(word, out string value))
        {
            this.word = word;
            description = value;
            return true;
        }
        else
            return false;
    }

    public void FetchData(string word)
    {
        if (GetDictionaryDefinition(word.ToLower()))
        {
            this.word = word;
            description = wordDictionary[word.ToLower()];

            // Takes the first key holding a matching entry with usesArt set, then the art of that
            // key's first entry whose word matches.
            viewIllustration = wordDictionary.ContainsKey(word.ToLower()) ? dictionaryKeys.Find(x => x.DictionaryWords.Exists(y => y.keyWord.ToLower() == word.ToLower() && y.usesArt))?.DictionaryWords.Find(x => x.keyWord.ToLower() == word.ToLower())?.art : null;
            // Same search with usesQuiz; no match or a null quiz gives a new empty WordQuiz, so
            // the field is not left null after a hit.
            WordQuiz = wordDictionary.ContainsKey(word.ToLower()) ? dictionaryKeys.Find(x => x.DictionaryWords.Exists(y => y.keyWord.ToLower() == word.ToLower() && y.usesQuiz))?.DictionaryWords.Find(x => x.keyWord.ToLower() == word.ToLower())?.quiz ?? new DictionaryKey.WordQuiz() : new DictionaryKey.WordQuiz();
        }
    }

    public void PromptDescription(string _word)
    {
        wordChosen = _word;

        if (!GetDictionaryDefinition(wordChosen.ToLower()))
            return;

        promptObject.SetActive(true);
    }
}
