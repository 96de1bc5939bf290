using UnityEngine;

/// <summary>
/// One line of a conversation and who says it.
/// </summary>
[System.Serializable]
public class Phrase
{
    public speaker whoSpeaks;
    public string phraseContent;

    public Phrase(speaker whoSpeaks, string phraseContent)
    {
        this.whoSpeaks = whoSpeaks;
        this.phraseContent = phraseContent;
    }
}
