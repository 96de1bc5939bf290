using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The one persistent dialog box. ShowDialog picks the conversation of a branch whose criteria
/// are all reached, the most important one among them, skipping a non-repeatable one that was
/// already shown, and shows its phrases one at a time. When the last phrase is passed the dialog
/// hides and the scene's manager takes over through AfterDialog; a non-repeatable conversation
/// of a primal's branch, read to its end the first time, counts on that primal's codex stats.
/// </summary>
public class DialogManager : MonoBehaviour
{
    public static DialogManager instance;

    [SerializeField] private DialogsSO dialogs;
    [SerializeField] private StatKeeperSO stats;
    [SerializeField] private GameObject dialogPanel;
    [SerializeField] private TextMeshProUGUI speakerText;
    [SerializeField] private TextMeshProUGUI phraseText;

    Conversation currentConversation;
    conversationType currentType;
    int phraseOn;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        dialogPanel.SetActive(false);
    }

    public void ShowDialog(conversationType type)
    {
        currentConversation = null;
        currentType = type;
        foreach (Dialogbranch branch in dialogs.dialogBranches)
        {
            if (branch.whichBranch != type) continue;
            foreach (Conversation convo in branch.conversations)
            {
                if (!convo.isRepeatable && convo.numberOfRepeats > 0) continue;
                if (!CriteriaReached(convo)) continue;
                if (currentConversation == null || convo.importance > currentConversation.importance)
                {
                    currentConversation = convo;
                }
            }
        }

        // A branch with nothing to say still ends, a frame later, so the scene goes on.
        if (currentConversation == null || currentConversation.phrases.Count == 0)
        {
            StartCoroutine(EndEmptyDialog());
            return;
        }

        if (type == conversationType.speakWithEsurius) GM.showingDialogMerchant = true;
        GM.showingDialog = true;
        phraseOn = 0;
        dialogPanel.SetActive(true);
        ShowPhrase();
    }

    bool CriteriaReached(Conversation convo)
    {
        foreach (criterium c in convo.criteria)
        {
            storyTreshold threshold = GM.key_Data.storyThresholds.Find(s => s.c == c);
            if (threshold == null || !threshold.reached) return false;
        }
        return true;
    }

    void ShowPhrase()
    {
        speakerText.text = currentConversation.phrases[phraseOn].whoSpeaks.ToString();
        phraseText.text = currentConversation.phrases[phraseOn].phraseContent;
    }

    public void ShowNextPhrase()
    {
        if (currentConversation == null) return;

        phraseOn++;
        if (phraseOn < currentConversation.phrases.Count)
        {
            ShowPhrase();
            return;
        }
        currentConversation.numberOfRepeats++;
        // A primal's branch read to its end the first time counts towards its codex glossary.
        if (!currentConversation.isRepeatable && currentConversation.numberOfRepeats == 1)
        {
            foreach (PrimalStats stat in stats.allPrimalsStats)
            {
                if (OptionsManager.primalNameToConversationDict.TryGetValue(stat.codeName, out conversationType type) && type == currentType) stat.dialogsDone++;
            }
        }
        EndDialog();
    }

    IEnumerator EndEmptyDialog()
    {
        yield return null;
        EndDialog();
    }

    void EndDialog()
    {
        // The merchant's greeting leaves the shop open; every other dialog hands on to the scene.
        bool merchant = GM.showingDialogMerchant;
        HideDialog(false);
        if (merchant) return;

        FlightManager flightManager = FindObjectOfType<FlightManager>();
        if (flightManager != null) flightManager.AfterDialog();
        LevelManager levelManager = FindObjectOfType<LevelManager>();
        if (levelManager != null) levelManager.AfterDialog();
    }

    /// <summary>
    /// Hides the dialog at once, without handing on; with countAsShown the conversation counts as
    /// seen.
    /// </summary>
    public void HideDialog(bool countAsShown)
    {
        if (countAsShown && currentConversation != null) currentConversation.numberOfRepeats++;
        currentConversation = null;
        dialogPanel.SetActive(false);
        GM.showingDialog = false;
        GM.showingDialogPrimal = false;
        GM.showingDialogMerchant = false;
    }

    /// <summary>
    /// Makes every conversation new again.
    /// </summary>
    public void ResetDialogs()
    {
        foreach (Dialogbranch branch in dialogs.dialogBranches)
        {
            foreach (Conversation convo in branch.conversations)
            {
                convo.numberOfRepeats = 0;
            }
        }
    }
}
