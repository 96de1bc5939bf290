/*
 * Shows current over maximum on a slider and in two TextMeshPro labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class HP_Equipment : MonoBehaviour
{
    public Slider slider;
    public GameObject textHolder1;
    public GameObject textHolder2;

    public void ChangeValue(int currentValue, int maxValue)
    {
        // Max goes first because the slider clamps value to its range: under an old max of 10, a
        // value of 30 would become 10.
        slider.maxValue = maxValue;
        slider.value = currentValue;
        textHolder1.GetComponent<TMPro.TextMeshProUGUI>().text = currentValue.ToString() + "/ " + maxValue.ToString();
        textHolder2.GetComponent<TMPro.TextMeshProUGUI>().text = currentValue.ToString() + "/ " + maxValue.ToString();
    }
}
