/*
 * Serializable data holders: one pairs a conversation branch with an array of repeat counts, the
 * other wraps a string array so it can be stored as one field.
 */
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization;

[System.Serializable]
public struct ConversationsSavedData
{
    public conversationType whichBranch;
    public int[] nrOfRepeats;
    
    public ConversationsSavedData(conversationType whichBranch, int[] nrOfRepeats)
    {
        this.whichBranch = whichBranch;
        this.nrOfRepeats = nrOfRepeats;
    }
}

[System.Serializable]
public class LocalizedStringArray
{
    public string[] str_arr;

    public LocalizedStringArray(string[] str_arr)
    {
        this.str_arr = str_arr;
    }
}
