/*
 * ScriptableObject asset holding a list of glossary entries, each with a key word, a description
 * and an optional sprite and quiz that the inspector shows only when their flag is set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(fileName = "Glossary Key", menuName = "GenX Defenders/Glossary/Key")]
public class DictionaryKey: ScriptableObject
{
    public List<WordDescription> DictionaryWords;

    /// <summary>
    /// Returns key words as stored, without the lowercasing DictionaryBase applies.
    /// </summary>
    public List<string> GetLibraryWords()
    {
        return DictionaryWords.Select(x => x.keyWord).ToList();
    }

    [System.Serializable]
    public class WordDescription
    {
        public string keyWord;

        [TextArea(3, 10)] 
        public string description;

        public bool usesArt;
        public bool usesQuiz;

        [ShowIf("usesArt"), ShowAssetPreview(48, 48)] 
        public Sprite art;

        [ShowIf("usesQuiz")] 
        public WordQuiz quiz;

    }

    [System.Serializable]
    public class WordQuiz
    {
        public string question;
        /// <summary>
        /// Index into options.
        /// </summary>
        public int correctAnswerIndex;
        public List<string> options = new List<string>();
    }
}
