/*
 * Serializable holder tying an overcharge challenge's id, maximum and current amount to the gem,
 * plus and minus buttons and text fields that display it, along with its name, effect and tooltip
 * strings.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

[System.Serializable]
class OverchargeChallenge{
	public int id;
	public int max;
    public TextMeshProUGUI amountField;
    public int overchargeAmount;
	public GameObject gem;
    public Button buttonPlus, buttonMinus;
    public TextMeshProUGUI nameField, effectField;
    public RectTransform overchargeParent;
	public string nameNew;
	public string[] effectsNew;
	public string tooltipNew;
    /// <summary>
    /// Private, so only code inside this class can call it; each argument is copied into the
    /// matching field without checks.
    /// </summary>
    private OverchargeChallenge(int id ,int max, TextMeshProUGUI amountField, int overchargeAmount, GameObject gem, Button buttonPlus, Button buttonMinus,TextMeshProUGUI nameField, TextMeshProUGUI effectField, 
	RectTransform overchargeParent, string nameNew, string[] effectsNew, string tooltipNew) 
	{
		this.id = id;
		this.max = max;
        this.amountField = amountField;
        this.overchargeAmount = overchargeAmount;
        this.gem = gem;
        this.buttonPlus = buttonPlus;
        this.buttonMinus = buttonMinus;
        this.nameField = nameField;
        this.effectField = effectField;
        this.overchargeParent = overchargeParent;
		this.nameNew = nameNew;
		this.effectsNew = effectsNew;
		this.tooltipNew = tooltipNew;
    }
}
