/*
 * Drives a dialog test scene. On start it resets dialogs, flags the game state for dialog testing,
 * and lists every conversationType in a dropdown and every criterium as a toggle. The trigger
 * button marks the matching story thresholds as reached and shows the chosen branch. Locale
 * changes run as a coroutine guarded by a flag, so that ordinary requests cannot overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RuntimeUIManager : MonoBehaviour
{
    [Header("UI References")]
    public TMP_Dropdown branchDropdown;
    public Transform criteriaParent;
    public GameObject togglePrefab;
    public Button triggerButton;

    [Header("Data")]
    public List<conversationType> allBranches;
    public List<criterium> allCriteria;

    /// <summary>
    /// Links each criterium to its toggle so the trigger can read which criteria are checked.
    /// </summary>
    private Dictionary<criterium, Toggle> toggleMap = new Dictionary<criterium, Toggle>();

    private bool isLanguageBeingChanged = false;
    private Coroutine settingLocaleCoroutine;

    void Start()
    {
        // Runs before the data is built, so the scene starts with no dialog left over from earlier
        // play.
        DialogManager.instance.ResetDialogs();

        GM.playingOnScene = sceneOn.fly;
        GM.testDialogs = true;

        LoadAllData();

        GenerateBranchDropdown();
        GenerateCriteriaToggles();

        triggerButton.onClick.AddListener(OnTriggerClicked);
    }

    void LoadAllData()
    {
        // Enum.GetValues returns values in their underlying numeric order, and the dropdown
        // options come from this list in the same order.
        allBranches = new List<conversationType>((conversationType[])Enum.GetValues(typeof(conversationType)));
        allCriteria = new List<criterium>((criterium[])Enum.GetValues(typeof(criterium)));
    }

    void GenerateBranchDropdown()
    {
        branchDropdown.ClearOptions();

        List<string> options = new List<string>();
        foreach (var branch in allBranches)
        {
            options.Add(branch.ToString());
        }

        branchDropdown.AddOptions(options);
    }

    void GenerateCriteriaToggles()
    {
        foreach (var criterion in allCriteria)
        {
            GameObject toggleObj = Instantiate(togglePrefab, criteriaParent);
            Toggle toggle = toggleObj.GetComponent<Toggle>();

            // The prefab must have a Toggle on its root and a legacy Text component somewhere
            // below it.
            toggleObj.GetComponentInChildren<Text>().text = criterion.ToString();
            toggle.isOn = false;

            toggleMap[criterion] = toggle;
        }
    }

    void OnTriggerClicked()
    {
        // The dropdown index maps straight back into allBranches because the options were added in
        // list order, so index 2 selects the third enum value.
        GM.testBranch = allBranches[branchDropdown.value];

        // Every threshold is cleared first, so only the criteria checked right now count as
        // reached, not ones left from an earlier click.
        foreach (storyTreshold i2 in GM.key_Data.storyThresholds)
        {
            i2.reached = false;
        }

        foreach (KeyValuePair<criterium, Toggle> entry in toggleMap)
        {
            if (entry.Value.isOn)
            {
                foreach (storyTreshold i2 in GM.key_Data.storyThresholds)
                    if (entry.Key == i2.c)
                        i2.reached = true;
            }
        }

        AudioManager.instance.PlaySound("button_sound");
        DialogManager.instance.ShowDialog(GM.testBranch);
    }

    public void ChangeLocaleCode(int id)
    {
        // A request made while a change is still running is dropped, not queued.
        if (!isLanguageBeingChanged)
        {
            settingLocaleCoroutine = StartCoroutine(SetLocale(id));
        }
    }

    public void ChangeLocaleCodeOverride(int id)
    {
        // When a language is already loaded the override does nothing; otherwise it stops any
        // running change and starts its own.
        if (!GM.loadedLanguage)
        {
            if (isLanguageBeingChanged)
            {
                StopCoroutine(settingLocaleCoroutine);
            }
            settingLocaleCoroutine = StartCoroutine(SetLocale(id));
        }
    }

    public void ChangeLocale(int id)
    {
        AudioManager.instance.PlaySound("button_sound");
        ChangeLocaleCode(id);
    }

    IEnumerator SetLocale(int id)
    {
        isLanguageBeingChanged = true;
        yield return LocalizationSettings.InitializationOperation;
        // Waits for localization setup before indexing AvailableLocales, which would not be filled
        // earlier; an id outside the list throws here.
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[id];
        // Stores the chosen index in the shared key data so other code can read the current
        // locale.
        GM.key_Data.locale_ID = id;
        isLanguageBeingChanged = false;
    }

    public void BackToMenu()
    {
        AudioManager.instance.PlaySound("button_sound");
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        Destroy(this.gameObject);
    }
}
