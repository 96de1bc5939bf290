using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One conversation of a branch. It can be shown while all its criteria are reached; among those,
/// the highest importance wins. A conversation that is not repeatable is used up once it has been
/// shown; numberOfRepeats counts the showings.
/// </summary>
[System.Serializable]
public class Conversation
{
    public int importance;
    public List<criterium> criteria;
    public bool isRepeatable;
    public int numberOfRepeats;
    public List<Phrase> phrases;

    public Conversation(int importance, List<criterium> criteria, bool isRepeatable, int numberOfRepeats, List<Phrase> phrases)
    {
        this.importance = importance;
        this.criteria = criteria;
        this.isRepeatable = isRepeatable;
        this.numberOfRepeats = numberOfRepeats;
        this.phrases = phrases;
    }
}
