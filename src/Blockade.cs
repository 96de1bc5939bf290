/*
 * Models a destructible obstacle on one hex. Shields soak damage before hit points, bars and
 * floating numbers show the result, and when hit points run out it dissolves and frees its hex.
 * GetHit updates the values and plays the hit animation. MatWhite, MatNorm and EndOfHit are then
 * called from outside, and MatNorm either reports the hit to the level manager or starts
 * DissolvePrimal. InitializeHpBar sets maxhp and currenthp, which GetHit and ShieldMyself rely on.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Blockade : MonoBehaviour
{
    public int myHex;
    public int currenthp;
    public int maxhp;
    public int shields;

    public MapRenderer mapRenderer;
    public LevelManager levelManager;

    public GameObject hpBarObj;
    public GameObject hpBarBack;
    private GameObject mapRendererObj;
    public Material defaultMat;
    public Material dissolveMat;
    public Material whiteMat;
    private HpBar hpBar;
    private HpBar shieldBar;
    public GameObject spriteControllerObj;
    public GameObject shieldBarObj;
    public GameObject hpNumberHolder;
    private Animator anim;
    
    public GameObject damageValueObj;

    private Material currentMat;
    private float fade;
    private int alpha;
    /// <summary>
    /// Amount the dissolve fade drops per step, scaled by GM.gameSpeed; at 0.01 and speed 1 the
    /// fade takes about 100 steps of 0.01 seconds.
    /// </summary>
    public float dissolveTick = 0.01f;

    void Start()
    {
        mapRendererObj = GameObject.FindWithTag("levelManager");
        mapRenderer = mapRendererObj.GetComponent<MapRenderer>();
        levelManager = mapRendererObj.GetComponent<LevelManager>();
        anim = spriteControllerObj.GetComponent<Animator>();
        spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;
        anim.Play("Blockade_Idle");

    }

    /// <summary>
    /// Both bars get the full health as maximum, so the shield bar shares the hit point scale. The
    /// bars and number stay hidden until the first hit or shield.
    /// </summary>
    public void InitializeHpBar(float health)
    {
        maxhp = (int)health;
        currenthp = maxhp;
        hpBar = hpBarObj.GetComponent<HpBar>();
        hpBar.SetMaxHealth(health);
        hpBarObj.SetActive(false);
        
        shieldBar = shieldBarObj.GetComponent<HpBar>();
        shieldBar.SetMaxHealth(health);
        shieldBarObj.SetActive(false);
        
        hpNumberHolder.SetActive(false);
    }
    
    public void GetHit(int dmg, string type)
    {
        AudioManager.instance.PlaySound("blockade_hit");
        anim.speed = GM.gameSpeed;
        anim.Play("Blockade_GetHit");
        if (shieldBar == null)
        {
            shieldBar = shieldBarObj.GetComponent<HpBar>();
            shieldBar.SetMaxHealth(maxhp);
        }
        
        // Shields absorb first: with shields 8 a hit of 5 leaves shields 3, while a hit of 10
        // against shields 4 removes 6 hit points. A hit equal to the shields removes 0 hit points.
        if (dmg < shields)
        {
            shields -= dmg;
            shieldBarObj.SetActive(true);
            shieldBar.SetHealth(shields);
        }
        else
        {
            currenthp -= dmg - shields;
            shields = 0;
            shieldBarObj.SetActive(false);
            shieldBar.SetHealth(shields);
        }
        
        if (hpBar != null)
        {
            hpBarObj.SetActive(true);
            hpNumberHolder.SetActive(true);
            hpBar.SetHealth(currenthp);
        }
        else
        {
            hpBarObj.SetActive(true);
            hpNumberHolder.SetActive(true);
            hpBar = hpBarObj.GetComponent<HpBar>();
            hpBar.SetMaxHealth(maxhp);
            hpBar.SetHealth(currenthp);
        }
        StartCoroutine(ShowDamageValue(false, dmg));
    }

    /// <summary>
    /// Above normal game speed the white flash is skipped and the default material kept.
    /// </summary>
    public void MatWhite()
    {
        if (GM.gameSpeed > 1)
        {
            spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;
            return;
        }
        spriteControllerObj.GetComponent<SpriteRenderer>().material = whiteMat;
    }
    
    /// <summary>
    /// Decides the outcome once the flash ends. A dead blockade is reported and dissolved, and
    /// DissolvePrimal later decrements only numberOfPrimalsCalculating3. A living one decrements
    /// both counters and calls Attacked at once.
    /// </summary>
    public void MatNorm()
    {
        spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;
        if (currenthp <= 0)
        {
            levelManager.BlockadeDied(myHex);
            StartCoroutine(DissolvePrimal(false));
        }
        else
        {
            GM.numberOfPrimalsCalculating2--;
            GM.numberOfPrimalsCalculating3--;
            levelManager.Attacked();
        }
        EndOfHit();
    }

    /// <summary>
    /// With transfigure true the hex and counters are left untouched, and the object is only
    /// dissolved and destroyed.
    /// </summary>
    public IEnumerator DissolvePrimal(bool transfigure)
    {
        hpBarObj.SetActive(false);
        hpNumberHolder.SetActive(false);
        hpBarBack.SetActive(false);
        
        yield return new WaitForSeconds(0.1f);

        fade = 1f;
        currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = dissolveMat;

        while (fade > 0f)
        {
            fade -= dissolveTick * GM.gameSpeed;

            if (fade < 0f)
            {
                fade = 0f;
            }

            currentMat.SetFloat("_Fade", fade);

            yield return new WaitForSeconds(0.01f);
        }

        if (!transfigure)
        {
            // A blockade on a primal_h hex restores highground; any other hex becomes plain.
            if (mapRenderer.blockArray[myHex] == hexType.primal_h)
            {
                mapRenderer.blockArray[myHex] = hexType.highground;
                mapRenderer.TellTileItsNotTaken(myHex);
            }
            else
            {
                mapRenderer.blockArray[myHex] = hexType.plain;
                mapRenderer.TellTileItsNotTaken(myHex);
            }

            GM.numberOfPrimalsCalculating3--;
            levelManager.Attacked();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Restarts idle only when another state is playing, so an idle loop already running is not
    /// reset.
    /// </summary>
    public void EndOfHit()
    {
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Blockade_Idle"))
        {
            anim.Play("Blockade_Idle");
        }
    }

    public void ShieldMyself(int val)
    {
        hpNumberHolder.SetActive(true);
        shields += val;
        // Shields are capped at maxhp: with maxhp 20 and shields 15, adding 10 leaves 20. The
        // popup still shows the full value added.
        if (shields > maxhp) shields = maxhp;
        hpBarObj.SetActive(true);
        shieldBarObj.SetActive(true);
        shieldBar.SetHealth(shields);
        StartCoroutine(ShowDamageValue(true, val));
    }
    
    private IEnumerator ShowDamageValue(bool isShield, int value)
    {
        damageValueObj.SetActive(true);
        damageValueObj.GetComponent<RectTransform>().localPosition = new Vector3(0f, 27.5f, 0f);
        damageValueObj.GetComponent<TextMeshProUGUI>().text = value.ToString();
        // A negative x scale means the blockade is mirrored; flipping the text too keeps the
        // number readable.
        if (gameObject.transform.localScale.x < 0)
            damageValueObj.GetComponent<RectTransform>().localScale = new Vector3(-1f, 1f, 1f);
        else
            damageValueObj.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        
        if(!isShield)
            damageValueObj.GetComponent<TextMeshProUGUI>().color = new Color32(217, 70, 53, 255);
        else
            damageValueObj.GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, 255);
        
        // Rises from 27.5 by 3 per step and clamps at 38: 30.5, 33.5, 36.5, then 39.5 clamped to
        // 38, so four steps.
        while (damageValueObj.GetComponent<RectTransform>().localPosition.y < 38f)
        {
            damageValueObj.GetComponent<RectTransform>().localPosition += new Vector3(0f, 3f, 0f);
            if (damageValueObj.GetComponent<RectTransform>().localPosition.y > 38f) damageValueObj.GetComponent<RectTransform>().localPosition = new Vector3(0f, 38f, 0f);
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(0.5f);
        
        alpha = 0;
        
        
        // Alpha goes 0, 20, up to 240, thirteen steps, so the text ends near transparent before
        // being hidden.
        while (alpha < 255)
        {
            if (alpha > 255) alpha = 255;
            if(!isShield)
                damageValueObj.GetComponent<TextMeshProUGUI>().color = new Color32(217, 70, 53, (byte)(255-alpha));
            else
                damageValueObj.GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, (byte)(255-alpha));
            yield return new WaitForSeconds(0.05f);
            alpha += 20;
        }
        
        damageValueObj.GetComponent<RectTransform>().localPosition = new Vector3(0f, 27.5f, 0f);
        damageValueObj.SetActive(false);
    }
}
