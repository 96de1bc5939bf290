using UnityEngine;

/// <summary>
/// Codex record of one primal, saved in the codex file. globalID's last digit is the primal's
/// tier; the glossary fields are keys of Glossaries_Table.
/// </summary>
[System.Serializable]
public class PrimalStats
{
    public string codeName;
    public string fullName;
    public int globalID;
    public string glossaryNew0;
    public string glossaryNew1;
    public string glossaryNew2;
    public int runsCompleted;
    public int deaths;
    public int dialogsDone;
    public int allDialogs;
    public int timesCouldBeRecruited;
    public int timesRecruited;
    public bool inferiaDefeated;
    public bool hortensiusDefeated;
    public bool absconditumDefeated;
    public bool catusDefeated;
    public bool maestitiaDefeated;
}
