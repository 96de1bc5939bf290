/*
 * Converts dialog data between the DialogsSO asset and a semicolon-separated file in the Dialogs
 * folder under Application.dataPath. It runs in edit mode, and three inspector flags trigger
 * writing, reading or cleaning. Writing emits, for each branch, a name line, four lines per
 * conversation (numbers, criteria, speakers, phrase texts) and an "end" line. Reading first cleans
 * the assigned text asset into that file. It then walks the lines with a lineType state machine
 * that rebuilds each matching branch's conversations.
 */
using Microsoft.Win32.SafeHandles;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;
using System;

[ExecuteInEditMode]
public class CsvTextManager : MonoBehaviour
{
    public bool writeDialogsToFile;
    public bool readDialogsFromFile;
    public bool cleanExcelFile;
    public string fileToWrite = "d1_ch";
    public DialogsSO dialogs;
    public TextAsset textAssetData;

    string filePath;
    string toBeOverwritten;
    string toBeConverted;
    /// <summary>
    /// lineType says whether the next line is a branch name or which of a conversation's four lines
    /// it is; counterC indexes the conversation being filled in currentBranch.
    /// </summary>
    lineTypes lineType;
    Dialogbranch currentBranch;
    int counter;
    int counterC;

    enum lineTypes
    {
        branchName,
        numbers,
        criteria,
        speakers,
        phrases
    }

    void Start()
    {
        Debug.Log("CsvTextManager Initialized");
        filePath = Application.dataPath + "/Dialogs/" + fileToWrite + ".csv";
    }

    void Update()
    {
        // Each flag is cleared before its action runs, so ticking it in the inspector acts as a
        // one-shot button, even outside play mode thanks to ExecuteInEditMode.
        if(writeDialogsToFile)
        {
            writeDialogsToFile = false;
            Dialogs_Write();
        }
        if(readDialogsFromFile)
        {
            readDialogsFromFile = false;
            Dialogs_Read();
        }
        if(cleanExcelFile)
        {
            cleanExcelFile = false;
            Clean();
        }
    }

    void Dialogs_Write()
    {
        Debug.Log("Writing Dialogs");
        filePath = Application.dataPath + "/Dialogs/" + fileToWrite + ".csv";
        TextWriter tw = new StreamWriter(filePath, false);
        foreach(Dialogbranch branch in dialogs.dialogBranches)
        {
            tw.WriteLine(branch.whichBranch.ToString() + ";");

            foreach (Conversation convo in branch.conversations)
            {
                // Importance, repeatable flag and repeat count go on one line in this order;
                // reading parses cells 0, 1 and 2 back with int.Parse, bool.Parse and int.Parse.
                tw.WriteLine(convo.importance.ToString() + ";" + convo.isRepeatable.ToString() + ";" + convo.numberOfRepeats.ToString() + ";");

                toBeOverwritten = "";
                if(convo.criteria.Count == 0)
                {
                    // An empty criteria list is written as "none", which reading turns into a
                    // single criterium.none entry rather than an empty list.
                    tw.WriteLine("none;");
                }
                else
                {
                    foreach(criterium criterum in convo.criteria)
                    {
                        toBeOverwritten += criterum.ToString() + ";";
                    }
                    tw.WriteLine(toBeOverwritten);
                }
                
                toBeOverwritten = "";
                // Speakers and phrase texts go on two separate lines in the same phrase order, so
                // cell j of one line pairs with cell j of the other.
                foreach(Phrase phrase in convo.phrases)
                {
                    toBeOverwritten += phrase.whoSpeaks.ToString() + ";";
                }
                tw.WriteLine(toBeOverwritten);

                toBeOverwritten = "";
                foreach (Phrase phrase in convo.phrases)
                {
                    toBeOverwritten += phrase.phraseContent + ";";
                }
                tw.WriteLine(toBeOverwritten);
            }
            tw.WriteLine("end;");
        }
        tw.Close();
    }

    void Clean()
    {
        Debug.Log("Cleaning File");
        filePath = Application.dataPath + "/Dialogs/" + fileToWrite + ".csv";
        // The source is textAssetData, not the file at filePath; the cleaned result overwrites
        // filePath.
        string[] lines = Regex.Split(textAssetData.text, "\r?\n");
        Debug.Log("Lines Length Clean is " + lines.Length);
        TextWriter tw = new StreamWriter(filePath, false);
        for (int i = 0; i < lines.Length; i++)
        {
            if(lines[i] != "")
            {
                // Appending a semicolon and then collapsing the trailing run leaves exactly one at
                // the end: "a;b;;;" becomes "a;b;" and "x" becomes "x;". Blank lines are dropped
                // above.
                lines[i] += ";";
                lines[i] = Regex.Replace(lines[i], @";+$", ";");
                tw.WriteLine(lines[i]);
            }
        }
        tw.Close();
    }

    void Dialogs_Read()
    {
        Clean();
        Debug.Log("Loading Dialogs");
        // Splitting on a semicolon plus line break strips each line's final semicolon. Because the
        // cleaned file ends with a line break, the last element is empty.
        string[] lines = Regex.Split(File.ReadAllText(filePath), ";\r?\n");
        string[][] cells = new string[lines.Length][];
        Debug.Log("Lines Length Read is " + lines.Length);
        for (int i = 0; i < lines.Length; i++)
        {
            // RemoveEmptyEntries drops empty cells between consecutive semicolons.
            cells[i] = lines[i].Split(new string[]{";"}, System.StringSplitOptions.RemoveEmptyEntries);
        }


        lineType = lineTypes.branchName;

        // Stopping one short skips the empty element left after the last line break.
        for (int i = 0; i < cells.Length-1; i++)
        {
            if(lineType == lineTypes.branchName)
            {
                Debug.Log(cells[i][0]);

                // A name line that matches no branch leaves lineType unchanged, so following lines
                // are tried as branch names until one matches.
                foreach (Dialogbranch branch in dialogs.dialogBranches)
                {
                    if (branch.whichBranch.ToString() == cells[i][0])
                    {
                        counter = 0;
                        // Counts lines from the name line up to, but not including, "end": one
                        // name line plus four per conversation. Two conversations give 9, and 9 /
                        // 4 in integer division is 2.
                        for(int j = i; j < cells.Length; j++)
                        {
                            if(cells[j][0] == "end")
                            {
                                break;
                            }
                            counter++;
                        }
                        counter /= 4;
                        Debug.Log("Number of Conversations is " + counter);
                        currentBranch = branch;
                        // Replaces the branch's conversations with placeholders that the following
                        // lines fill in order.
                        currentBranch.conversations = new Conversation[counter];
                        for(int j = 0; j < currentBranch.conversations.Length; j++)
                        {
                            currentBranch.conversations[j] = new Conversation(0, new List<criterium>(), true, 0, new List<Phrase>());
                        }
                        counterC = 0;
                        lineType++;
                    }
                }
            }
            else if(lineType == lineTypes.numbers)
            {
                // "end" sits where the next conversation's numbers line would be, so it switches
                // back to branch-name mode.
                if(cells[i][0] == "end")
                {
                    lineType = lineTypes.branchName;
                    continue;
                }
                currentBranch.conversations[counterC].importance = int.Parse(cells[i][0]);
                currentBranch.conversations[counterC].isRepeatable = bool.Parse(cells[i][1]);
                currentBranch.conversations[counterC].numberOfRepeats = int.Parse(cells[i][2]);
                lineType = lineTypes.criteria;
            }
            else if(lineType == lineTypes.criteria)
            {
                Debug.Log("Criteria Line Length = " + cells[i].Length);
                currentBranch.conversations[counterC].criteria = new List<criterium> { };
                for(int j = 0; j < cells[i].Length; j++)
                {
                    Debug.Log(cells[i][j]);
                    currentBranch.conversations[counterC].criteria.Add(CriteriumFromString(cells[i][j]));
                }
                lineType = lineTypes.speakers;
            }
            else if(lineType == lineTypes.speakers)
            {
                Debug.Log("Phrases Line Length = " + cells[i].Length);
                currentBranch.conversations[counterC].phrases = new List<Phrase> { };
                for (int j = 0; j < cells[i].Length; j++)
                {
                    Debug.Log(cells[i][j]);
                    currentBranch.conversations[counterC].phrases.Add(new Phrase(SpeakerFromString(cells[i][j]), ""));
                }
                lineType = lineTypes.phrases;
            }
            else if(lineType == lineTypes.phrases)
            {
                for (int j = 0; j < cells[i].Length; j++)
                {
                    Debug.Log(cells[i][j]);
                    // Texts are assigned by position onto the phrases created from the speakers
                    // line, so that line must have at least as many cells as this one.
                    currentBranch.conversations[counterC].phrases[j].phraseContent = cells[i][j];
                }
                lineType = lineTypes.numbers;
                // The fourth line closes a conversation, so the next numbers line fills the
                // following slot.
                counterC++;
            }
        }
    }

    /// <summary>
    /// Matches enum names exactly, case included; unmatched text becomes criterium.none.
    /// </summary>
    criterium CriteriumFromString(string str)
    {
        foreach(criterium tmp in Enum.GetValues(typeof(criterium)))
        {
            if(tmp.ToString() == str)
            {
                return tmp;
            }
        }
        return criterium.none;
    }

    /// <summary>
    /// Same matching for speakers, falling back to speaker.sky.
    /// </summary>
    speaker SpeakerFromString(string str)
    {
        foreach (speaker tmp in Enum.GetValues(typeof(speaker)))
        {
            if (tmp.ToString() == str)
            {
                return tmp;
            }
        }
        return speaker.sky;
    }
}
