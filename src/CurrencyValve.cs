/*
 * Runs a lottery dial that picks a currency reward between a minimum and a maximum. GetCurrency
 * styles the dial for gold or the other currency, resets state and plays the intro animation; Spin
 * then lets Update roll. For timeOfRolling seconds Update picks a new random target every
 * timeBetweenRolls seconds and turns the arrow toward it. The number shown is read from the
 * arrow's actual angle. Afterwards it shows the claim button and fireworks; ClaimReward plays the
 * exit animation, and ValveOut hands the last shown value to the FlightManager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Diagnostics;
public class CurrencyValve : MonoBehaviour
{
    Animator anim;
    public TextMeshProUGUI textMin;
    public TextMeshProUGUI textMax;
    public TextMeshProUGUI textNow;
    public Image[] icons;
    public Sprite[] sprites;

    public float angleMax;
    public float timeOfRolling;
    public float timeBetweenRolls;
    public float rotateSpeed;
    float timeElapsed = 0f;

    float timeToNextRoll = 0f;
    int target;
    float targetAngle;
    Vector3 targetVector;
    Quaternion targetRotation;
    float currentRotVal;
    float singleStep;

    public RectTransform arrow;
    public Transform[] fireworkPlacements;
    public GameObject firework;
    public GameObject button;
    public GameObject buttonSpin;
    public FlightManager fm;

    bool canRoll = false;

    int rMin, rMax, rNow;
    public Image glow;
    public Sprite[] glowSprs;

    public void GetCurrency(int min, int max, bool gold)
    {
        // anim is only fetched here, so GetCurrency must run before ClaimReward.
        anim = GetComponent<Animator>();
        button.SetActive(false);
        buttonSpin.SetActive(false);
        if(gold)
        {
            foreach(Image img in icons)
            {
                img.sprite = sprites[0];
            }
            textMin.color = new Color32(229, 159, 59, 255);
            textMax.color = new Color32(229, 159, 59, 255);
            textNow.color = new Color32(229, 159, 59, 255);
            glow.sprite = glowSprs[0];
        }
        else
        {
            foreach (Image img in icons)
            {
                img.sprite = sprites[1];
            }
            textMin.color = new Color32(207, 96, 153, 255);
            textMax.color = new Color32(207, 96, 153, 255);
            textNow.color = new Color32(207, 96, 153, 255);
            glow.sprite = glowSprs[1];
        }
        textMin.text = min.ToString();
        textMax.text = max.ToString();
        textNow.text = "0";

        timeElapsed = 0;
        timeToNextRoll = 0f;
        target = min;
        rMin = min;
        rMax = max;

        anim.Play("currencyValve_In");
    }

    public void Slide()
    {
        AudioManager.instance.PlaySound("stoneSlide");
    }

    public void CenterArrow()
    {
        arrow.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
    }
    
    public void ValveInitiated()
    {
        buttonSpin.SetActive(true);
    }

    public void Spin()
    {
        AudioManager.instance.PlaySound("button_sound");
        AudioManager.instance.PlaySound("lottery");
        canRoll = true;
        buttonSpin.SetActive(false);
    }

    public void ValveOut()
    {
        fm.AfterCash(rNow);
    }

    public void ClaimReward()
    {
        button.SetActive(false);
        AudioManager.instance.PlaySound("button_sound");
        anim.Play("currencyValve_Out");
    }

    private void Update()
    {
        if(!canRoll)
        {
            return;
        }
        // Rolling ends on the first frame past timeOfRolling; the arrow stays wherever it stopped.
        if(timeElapsed>timeOfRolling)
        {
            canRoll = false;
            timeElapsed = 0;
            button.SetActive(true);
            anim.Play("currencyValve_Done");

            foreach (Transform placement in fireworkPlacements)
            {
                Instantiate(firework, placement.position, Quaternion.Euler(new Vector3(0, 0, 0)), placement);
            }

            return;
        }
        if(timeElapsed >= timeToNextRoll)
        {
            // The first roll always plays the sound; later rolls play it only for draws of 51 to
            // 99, 49 of the 100 values.
            if(Random.Range(0, 100) > 50 || timeToNextRoll == 0f)
            {
                AudioManager.instance.PlaySound("machine");
            }
            
            // rMax + 1 because integer Random.Range excludes its upper bound, which makes the
            // maximum reachable.
            target = Random.Range(rMin, rMax+1);
            // Maps rMin to +angleMax and rMax to -angleMax linearly. Example: angleMax 60, range
            // 10 to 20, target 15 gives 60 - 0.5 * 120 = 0.
            targetAngle = angleMax - (((float)target - (float)rMin) / ((float)rMax - (float)rMin)) * 2 * angleMax;

            targetRotation = Quaternion.Euler(0, 0, targetAngle);
            targetVector = new Vector3(0f, 0f, targetAngle);

            timeToNextRoll += timeBetweenRolls;
        }

        singleStep = rotateSpeed * Time.deltaTime;

        arrow.rotation = Quaternion.RotateTowards(arrow.rotation, targetRotation, singleStep);

        // eulerAngles.z lies in 0 to 360; wrapping to -180..180 and negating undoes the target
        // mapping. Example: z = 300 becomes -60, then 60, which with angleMax 60 gives (60 + 60) /
        // 120 = 1, so rMax.
        currentRotVal = arrow.rotation.eulerAngles.z;

        if (currentRotVal > 180f) currentRotVal -= 360f;
        currentRotVal *= -1;

        // rNow follows the arrow while it moves, so the claimed value is where the arrow stands
        // when rolling stops, not necessarily the last target.
        rNow = Mathf.RoundToInt((((currentRotVal + angleMax) / (2*angleMax)) * (rMax - rMin)) + rMin);
        textNow.text = rNow.ToString();
        
        timeElapsed += Time.deltaTime;
    }
}
