using TMPro;
using UnityEngine;

/// <summary>
/// The quest list of the hub's Upgrades panel: one text per Key_Data.quests entry, with its
/// BasicWords_Table key.
/// </summary>
public class QuestManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI[] questTexts;
    [SerializeField] private string[] questKeys;

    void Start()
    {
        LocaleChanged();
    }

    /// <summary>
    /// Writes the quest texts again in the language just selected.
    /// </summary>
    public void LocaleChanged()
    {
        for (int i = 0; i < questTexts.Length; i++)
        {
            questTexts[i].text = LocalizationHelper.GetLocalizedString("BasicWords_Table", questKeys[i]);
        }
    }
}
