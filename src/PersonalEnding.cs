/*
 * Plays the chosen hero's ending: Start grants that hero's achievement, sets the three hero sprite
 * layers and starts the ending voice coroutine. Each FinishedPlayingVoiceline call shows the next
 * localized line, a left mouse press can skip voice lines, and after the last line FinishEnding
 * dissolves the screen and loads Menu or Base depending on GM.prologue.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;


[System.Serializable]
public class personalEndingText
{
    [TextArea(1,3)]
    public string[] lines;
}
public class PersonalEnding : MonoBehaviour
{
    /// <summary>
    /// When test is set, Start overwrites GM.key_Data.heroChosen with testVal before anything reads
    /// it.
    /// </summary>
    public bool test;
    public int testVal;
    
    public TextMeshProUGUI textBottom;

    public SpriteRenderer[] heroSpriteRenderer;

    public personalEndingText[] heroTexts;

    public Sprite[] heroSpritesBg;
    public Sprite[] heroSpritesCore;
    public Sprite[] heroSpritesFront;

    public GameObject dissolveObj;
    public GameObject dissolveObj2;

    int lineOn;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static action from calling this
    /// component while it is disabled or destroyed.
    /// </summary>
    private void OnEnable() {
        InputManager.LMBPressedAction.started += On_SkipVoiceLines;
    }

    private void OnDisable() {
        InputManager.LMBPressedAction.started -= On_SkipVoiceLines;
    }
    void Start()
    {
        if(test){
            GM.key_Data.heroChosen = testVal;
        }

        if(GM.key_Data.heroChosen == 3){
            OptionsManager.instance.AddAchievement(EAchievements.FinishJacobStory);
        }

        if(GM.key_Data.heroChosen == 2){
            OptionsManager.instance.AddAchievement(EAchievements.FinishAnStory);
        }

        if(GM.key_Data.heroChosen == 4){
            OptionsManager.instance.AddAchievement(EAchievements.FinishBlakeStory);
        }

        if(GM.key_Data.heroChosen == 1){
            OptionsManager.instance.AddAchievement(EAchievements.FinishInikoStory);
        }

        if(GM.key_Data.heroChosen == 0){
            OptionsManager.instance.AddAchievement(EAchievements.FinishSabineStory);
        }

        // Starting at -1 lets the first FinishedPlayingVoiceline call show lines[0].
        lineOn = -1;

        // heroChosen indexes all three sprite arrays and heroTexts, so each needs an entry for
        // every hero value.
        heroSpriteRenderer[0].sprite = heroSpritesBg[GM.key_Data.heroChosen];
        heroSpriteRenderer[1].sprite = heroSpritesCore[GM.key_Data.heroChosen];
        heroSpriteRenderer[2].sprite = heroSpritesFront[GM.key_Data.heroChosen];

        StartCoroutine(AudioManager.instance.PlayHeroEndingVoice(GM.key_Data.heroChosen));
    }

    void On_SkipVoiceLines(InputAction.CallbackContext context){
        if(!context.started){
            return;
        }

        // Presses are ignored while OptionsManager.layerOn is anything but -1, so clicks meant for
        // that layer do not skip voice lines.
        if(OptionsManager.instance.layerOn != -1){
            return;
        }

        AudioManager.instance.SkipVoiceLines();
        
    }

    public void FinishedPlayingVoiceline(){
        lineOn++;

        if(heroTexts[GM.key_Data.heroChosen].lines.Length-1 >= lineOn){
            textBottom.text = LocalizationHelper.GetLocalizedString("Ending_Table", heroTexts[GM.key_Data.heroChosen].lines[lineOn]);
        }else{
            StartCoroutine(FinishEnding());
        }
    }

    IEnumerator FinishEnding(){
        textBottom.text = "";

        yield return new WaitForSeconds(1);
        if(GM.prologue){
            dissolveObj2.SetActive(true);
            dissolveObj2.GetComponent<DissolveThisObject>().DissolveObject();
            yield return new WaitForSeconds(1);
            AudioManager.instance.PlayMusic(MusicType.menu);
            SceneManager.LoadScene("Menu");
        }else{
            dissolveObj.SetActive(true);
            dissolveObj.GetComponent<DissolveThisObject>().DissolveObject();
            yield return new WaitForSeconds(1);
            AudioManager.instance.PlayMusic(MusicType.hub);
            SceneManager.LoadScene("Base");
        }
    }
}
