/*
 * Controls one unit on a hex grid: walking along a path, being pushed, flying, teleporting, melee
 * attacks, spells, shields, damage and death. Every move sets the separate target transform, and
 * Update slides the unit toward it with Vector3.MoveTowards. Flags such as finishedStep, flying
 * and isPushed tell WalkSteps and Update when a slide has ended and what comes next. Grid
 * occupancy lives in mapRenderer.blockArray, indexed y * gridSize + x, and each move rewrites the
 * cell left and the cell entered so the array matches x, y and myHex. When an action ends, control
 * goes back to levelManager through Moved, Attacked or SpellEnd, and pushes raise
 * GM.numberOfPrimalsCalculating2 and 3, which several later paths lower again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class MovePrimal : MonoBehaviour
{
    /// <summary>
    /// Prefix of every animator state name used here, such as primalName + "_IdleB"; GetHit also
    /// compares it with fixed boss names to pick the hit reaction.
    /// </summary>
    public string primalName;
    /// <summary>
    /// Slide speed toward target before scaling; Update multiplies it by Time.deltaTime,
    /// GM.sizeMultiplier and GM.gameSpeed, and doubles it for pushes.
    /// </summary>
    public float speed;
    /// <summary>
    /// Grid column; with y it gives the cell index y * gridSize + x into mapRenderer.blockArray.
    /// </summary>
    public int x;
    /// <summary>
    /// Grid row. A move with yMov 1 decreases it and world y falls as it grows, so row 0 is the top
    /// row; odd rows sit half a tile further right than even rows (see Fly).
    /// </summary>
    public int y;
    /// <summary>
    /// Flattened cell index, recomputed from x and y after each move; TeleportTo2 finds the unit
    /// standing on a cell by comparing this value.
    /// </summary>
    public int myHex;
    /// <summary>
    /// Side of the unit; team 0 starts facing back and is the only side the buffManager effects
    /// apply to, and team 1 counts toward the damage and push achievements in story play.
    /// </summary>
    public int team;
    public int currenthp;
    public int maxhp;
    public int shields;
    /// <summary>
    /// Identifier compared with GM.primalToMove: only the unit whose number matches slides on
    /// normal moves and shows the pulsing outline.
    /// </summary>
    public float primalNumber;
    /// <summary>
    /// Amount the dissolve fade drops per 0.01 s wait, times GM.gameSpeed; at 0.01 and speed 1 the
    /// fade from 1 to 0 takes 100 waits.
    /// </summary>
    public float dissolveTick = 0.01f;
    /// <summary>
    /// Amount the outline alpha changes per 0.01 s wait in Pulse, times GM.gameSpeed.
    /// </summary>
    public float outlineTick = 0.01f;
    /// <summary>
    /// Set once when death handling starts; later death triggers only release the calculation
    /// counters instead of starting a second dissolve.
    /// </summary>
    public bool isDead;
    /// <summary>
    /// Bosses sit much higher in the draw order, start no outline pulse unless forced, and play a
    /// death animation instead of dissolving.
    /// </summary>
    public bool boss;
    /// <summary>
    /// Amount MoveCanvas subtracts from the canvas y position.
    /// </summary>
    public int canvasAdjust;

    /// <summary>
    /// Fetched in Start from the object tagged levelManager; supplies blockArray, gridSize, the
    /// grid origin and the parents of tiles, units and blockades.
    /// </summary>
    public MapRenderer mapRenderer;

    /// <summary>
    /// Taken from the same object as levelManager; its shieldOfHurting and shieldOfGifting values
    /// change ShieldMyself for team 0.
    /// </summary>
    public BuffsManager buffManager;
    public LevelManager levelManager;

    /// <summary>
    /// Parent that target is moved under in Start.
    /// </summary>
    private Transform arena;
    private GameObject mapRendererObj;

    public Material outlineMat;
    public Material outlineMat2;
    public Material defaultMat;
    public Material dissolveMat;
    public Material whiteMat;

    /// <summary>
    /// Lowest alpha the outline fades to in Pulse.
    /// </summary>
    public float outline_brightness0;
    /// <summary>
    /// Starting alpha of the outline pulse; StartPulse also copies it into outline_brightnessM, the
    /// highest alpha.
    /// </summary>
    public float outline_brightness1;
    public float outline_brightness2;
    /// <summary>
    /// Upper alpha limit of the pulse, set by StartPulse.
    /// </summary>
    float outline_brightnessM;

    public GameObject shadow;
    public GameObject hpBarObj;
    public GameObject shieldBarObj;
    public GameObject hpBarBack;
    public GameObject hpNumberHolder;
    public GameObject spriteControllerObj;
    public GameObject damageValueObj;

    /// <summary>
    /// Point Update slides the unit toward; after Start it hangs under the arena rather than under
    /// this object, so moving the unit does not drag its own target along.
    /// </summary>
    public Transform target;
    public Canvas myCanvas;

    /// <summary>
    /// Filled by InitializeHpBar, or lazily in GetHit if that never ran.
    /// </summary>
    private HpBar hpBar;
    public HpBar shieldBar;

    private Animator anim;
    /// <summary>
    /// True once transform has reached target; WalkSteps waits on it between steps and MoveMe
    /// refuses to step while it is false.
    /// </summary>
    bool finishedStep;
    /// <summary>
    /// Facing after the last action: 1 back, 2 front, 3 side; chooses which idle animation plays
    /// when the action ends.
    /// </summary>
    private int dir;
    /// <summary>
    /// Column change a move applies to x, which for diagonal moves depends on row parity.
    /// </summary>
    private int xDif;

    public bool elevated;

    /// <summary>
    /// Cell index stored by MeleeAttack and used by EnemyHit when the blow lands.
    /// </summary>
    private int currentTarget;

    public OrderbarTokenHandler tokenHandler;

    /// <summary>
    /// Material last assigned to the sprite, compared by Update, Pulse and DissolvePrimal to know
    /// which effect is showing.
    /// </summary>
    Material currentMat;
    /// <summary>
    /// Current outline alpha while Pulse runs.
    /// </summary>
    float fade;
    /// <summary>
    /// Dissolve amount written to the _Fade property, from 1 down to 0.
    /// </summary>
    float fade2;

    /// <summary>
    /// Index into the path in WalkSteps.
    /// </summary>
    int counter;
    /// <summary>
    /// Set when WalkSteps has issued the step for the current path entry; cleared before the next
    /// entry.
    /// </summary>
    bool stepTaken;

    public SpriteRenderer[] bossLimbs;

    /// <summary>
    /// Direction output of CalculateDir: finX is -1 or 1 and finY is -1, 0 or 1, with finY 1
    /// meaning upward.
    /// </summary>
    int finX;
    int finY;

    public soundReference[] sounds;

    /// <summary>
    /// Cell index stored by CastSpell for SpellWasCast.
    /// </summary>
    private int spellId;

    /// <summary>
    /// True while a push slide runs; Update resolves the landing when it ends.
    /// </summary>
    bool isPushed;
    /// <summary>
    /// Index of the cell a push heads for, kept so Update can read that cell's type again on
    /// arrival.
    /// </summary>
    int blockArrayPointer;

    /// <summary>
    /// Set by Fly so Update calls EndFlight on arrival.
    /// </summary>
    bool flying;
    float flyX;
    float flyY;

    /// <summary>
    /// Set when a push carries an elevated unit onto lower ground; PushMe then drops the target a
    /// quarter tile.
    /// </summary>
    bool falling;

    /// <summary>
    /// Once set, Update keeps pulling the unit toward a target far below while turning it.
    /// </summary>
    bool fallingOffMap;
    /// <summary>
    /// Grows every frame while falling, so the drop speeds up.
    /// </summary>
    float fallingOffMapSpeed;

    private Quaternion startRotation;
    private Quaternion endRotation;
    /// <summary>
    /// Lerp factor of the falling rotation from startRotation to endRotation.
    /// </summary>
    private float rotationProgress = -1f;

    /// <summary>
    /// Chosen from the push direction; decides which way a falling unit turns.
    /// </summary>
    bool fallingLeft;

    /// <summary>
    /// Last x scale copied to the UI elements; starting at 0 it differs from both 1 and -1, so the
    /// first Update always copies it.
    /// </summary>
    float lastScale;

    /// <summary>
    /// Extra sorting order for the current step: 200 on upward steps, which in the order formula
    /// equals a target 20 world units lower.
    /// </summary>
    int adder;

    public GameObject anShield;

    public GameObject hitMark;

    /// <summary>
    /// Cell index and hex type string saved by TeleportTo for TeleportTo2.
    /// </summary>
    int tpTarget;
    string tpHexType;
    /// <summary>
    /// Set when TeleportTo2 finds a unit on the target cell and swaps it here.
    /// </summary>
    bool tpWasEnemy;
    /// <summary>
    /// Whether the teleport destination tile is elevated, read from its hexScript.
    /// </summary>
    bool tpElevated;

    /// <summary>
    /// Set when a push leaves the grid altogether.
    /// </summary>
    bool offMap;

    /// <summary>
    /// How the unit died; chosen in Update when a push lands and read by DissolvePrimal to decide
    /// what the freed cell becomes.
    /// </summary>
    enum diedToFall { no, water, empty, bossOverride, offEdge};

    /// <summary>
    /// Loop flag of Pulse; clearing it makes the running Pulse reset the material and exit.
    /// </summary>
    bool pulsing;
    Color pulseColor;
    /// <summary>
    /// True while a Pulse coroutine runs; StartPulse will not start another unless forced.
    /// </summary>
    bool pulsingCoroutine;
    bool pulsingCoroutine2;
    string currentMat2;
    bool wasPulsingBeforeHighlight;

    /// <summary>
    /// Fade progress of the damage number, 0 to 255.
    /// </summary>
    int alpha;
    /// <summary>
    /// True while a ShowDamageValue display is on screen; a new call during it sets
    /// damageValueOverride so the older one stops.
    /// </summary>
    bool damageValueStarted;
    bool damageValueOverride;

    /// <summary>
    /// Ability data; EnemyHit reads damage and element from abilityAttack1.
    /// </summary>
    public ability abilityMove1;
    public ability abilityMove2;
    public ability abilityAttack1;
    public ability abilityAttack2;
    
    /// <summary>
    /// Token slots from 2 to 5 that are below 1, gathered for the shield of gifting buff.
    /// </summary>
    List<int> tokensToGift;
    diedToFall iDiedToFall;

    /// <summary>
    /// True when a push will drop the unit off the board or into water or void; DissolvePrimal then
    /// skips its camera move and the white hit flash.
    /// </summary>
    bool willFallOffMap;

    /// <summary>
    /// Iteration counters that stop Pulse with a warning after 1000 rounds.
    /// </summary>
    int repNumber;
    int repNumber2;

    /// <summary>
    /// Health converted into shields by the shield of hurting buff.
    /// </summary>
    int shieldOfHurtingVal;

    /// <summary>
    /// Whether health was at least half of maxhp before the current hit, used to detect crossing
    /// below half.
    /// </summary>
    bool hpWasOverHalf;

    /// <summary>
    /// Last GM.gameSpeed copied to the animator; starting at 1 means nothing is copied until the
    /// speed first differs from 1.
    /// </summary>
    float previousSpeed = 1f;

    /// <summary>
    /// GM.gameSpeed saved by DissolvePrimal before it freezes the game.
    /// </summary>
    float previousGMSpeed;

    // Start is called before the first frame update
    void Start()
    {
        // Looks up the manager object by tag; mapRenderer and levelManager are components on it,
        // and buffManager is taken from levelManager's object.
        mapRendererObj = GameObject.FindWithTag("levelManager"); //The name of your gameobject with the manager script
        arena = GameObject.FindWithTag("arena").GetComponent<Transform>();
        mapRenderer = mapRendererObj.GetComponent<MapRenderer>(); //This will be the name of the script attached to gameobject
        levelManager = mapRendererObj.GetComponent<LevelManager>();
        buffManager = levelManager.GetComponent<BuffsManager>();
        anim = spriteControllerObj.GetComponent<Animator>();

        // Sorting order rises as world y falls, so lower sprites draw in front. For y = -50 a
        // plain unit gets 130 * -10 + 20 = -1280, an elevated one 120 * -10 + 40 = -1160 and a
        // boss 130 * -10 + 820 = -480; the shadow is one less so it sits just behind its sprite.
        if (boss)
        {
            spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)transform.position.y + 180) * (-10) + 820;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)transform.position.y + 180) * (-10) + 819;
        }
        else if (elevated)
        {
            spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)transform.position.y + 180 - 10) * (-10) + 40;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)transform.position.y + 180 - 10) * (-10) + 39;
        }
        else
        {
            spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)transform.position.y + 180) * (-10) + 20;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)transform.position.y + 180) * (-10) + 19;
        }
        
        // Marks the unit as at rest so the first MoveMe may step.
        finishedStep = true;
        target.transform.SetParent(arena);
        // Outline colour is white with the starting pulse alpha.
        pulseColor = new Color(1, 1, 1, outline_brightness1);

        // Team 0 starts facing back, other teams facing front.
        if (team == 0)
        {
            anim.Play(primalName + "_IdleB");
        }
        else
        {
            anim.Play(primalName + "_IdleF");
        }

        MoveCanvas();
    }

    public void InitializeHpBar(float health)
    {
        // Both bars get the same maximum, passed in as health, so the shield bar shows shields on
        // the health scale; the shield bar stays hidden while shields is 0.
        hpBar = hpBarObj.GetComponent<HpBar>();
        hpBar.team = team;
        hpBar.SetMaxHealth((float)health);
        hpBar.SetHealth(currenthp);

        shieldBar = shieldBarObj.GetComponent<HpBar>();
        shieldBar.team = team;
        shieldBar.SetMaxHealth((float)health);

        if (shields > 0)
        {
            shieldBar.SetHealth(shields);
            shieldBarObj.SetActive(true);
        }
        else
        {
            shieldBarObj.SetActive(false);
        }

    }

    public void SwapColor(Color myColor)
    {
        // Only the shadow is tinted; the unit sprite keeps its colour.
        shadow.GetComponent<SpriteRenderer>().color = myColor;
    }

    public void IWillMove()
    {
        // Puts target on the current position so no slide is pending and marks the step finished,
        // then re-fetches mapRenderer and recomputes myHex from x and y, leaving the unit ready
        // for a fresh walk.
        target.position = transform.position;
        finishedStep = true;
        mapRendererObj = GameObject.FindWithTag("levelManager"); //The name of your gameobject with the manager script
        mapRenderer = mapRendererObj.GetComponent<MapRenderer>(); //This will be the name of the script attached to gameobject
        myHex = mapRenderer.gridSize * y + x;
    }

    public void MoveCanvas()
    {
        // Shifts the canvas down by canvasAdjust from where it is now, so each call moves it again
        // by the same amount.
        myCanvas.GetComponent<RectTransform>().position = new Vector3(myCanvas.GetComponent<RectTransform>().position.x, myCanvas.GetComponent<RectTransform>().position.y - canvasAdjust, myCanvas.GetComponent<RectTransform>().position.z);
    }

    public void CoroutineStarter(List<movParameter> movList, hexType medium, bool freezeGround, bool destroyGround)
    {
        // Public entry point that runs WalkSteps as a coroutine; medium is the cell type the walk
        // travels on, and the two flags turn each cell left to ice or destroy it.
        StartCoroutine(WalkSteps(movList, medium, freezeGround, destroyGround));
    }

    IEnumerator WalkSteps(List<movParameter> movList, hexType medium, bool freezeGround, bool destroyGround)
    {
        // Stops the outline during the walk; StartPulse at the end brings it back.
        StopPulse();

        PlaySound(soundType.walk);

        // movList starts with the cell the unit stands on: entry 0 issues no step, and each later
        // entry is stepped to from the one before it.
        counter = 0;
        foreach (var mv in movList)
        {
            if (counter != 0)
            {
                // Polls every 0.0016 s until the previous slide has finished, then issues exactly
                // one step for this entry.
                while (stepTaken == false)
                {
                    if (finishedStep)
                    {
                        // Direction from the previous path cell to this one, e.g. (3,2) to (3,1)
                        // gives finX 1 and finY 1; MoveMe then takes finX and finY as its move.
                        CalculateDir(movList[counter - 1].x, movList[counter - 1].y, mv.x, mv.y);
                        MoveMe(finX, finY, medium);
                        stepTaken = true;
                        // The cell just left, movList[counter - 1], is found by a linear search
                        // over the grid tiles and turned to ice.
                        if (freezeGround)
                        {
                            foreach (Transform hex in mapRenderer.gridParent)
                            {
                                if (hex.GetComponent<hexScript>().hexId == movList[counter - 1].x + movList[counter - 1].y * mapRenderer.gridSize)
                                {
                                    hex.GetComponent<hexScript>().ChangeToIce(false);
                                    break;
                                }
                            }
                        }
                        // Same search, but the tile left behind is destroyed and mapRenderer is
                        // asked to handle its excess water afterwards.
                        if (destroyGround)
                        {
                            foreach (Transform hex in mapRenderer.gridParent)
                            {
                                if (hex.GetComponent<hexScript>().hexId == movList[counter - 1].x + movList[counter - 1].y * mapRenderer.gridSize)
                                {
                                    hex.GetComponent<hexScript>().DestroyHex();
                                    mapRenderer.GetRidOfExcessWater(true);
                                    break;
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.0016f);
                    }
                }
                
            }   

            counter++;
            stepTaken = false;
        }
        // Waits for the final slide to finish before closing the walk.
        while (finishedStep == false)
        {
            yield return new WaitForSeconds(0.0016f);
        }

        StopSound(soundType.walk);

        if (!anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleS") || !anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleF") || !anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleB"))
        {
            // Returns to the idle animation matching the facing of the last step.
            if(dir == 1)
            {
                anim.Play(primalName + "_IdleB");
            }
            if (dir == 2)
            {
                anim.Play(primalName + "_IdleF");
            }
            if (dir == 3)
            {
                anim.Play(primalName + "_IdleS");
            }
        }

        // Final depth uses the last target and whether the walk was on high ground, without the
        // upward-step bonus MoveMe adds.
        if (medium == hexType.highground)
        {
            spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180 - 10) * (-10) + 40;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180 - 10) * (-10) + 39;
        }
        else
        {
            spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180) * (-10) + 20;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180) * (-10) + 19;
        }

        // Reports the finished move to levelManager and lets the player act again.
        levelManager.Moved(false);
        GM.cannotAlterACtion = false;
        StartPulse();

    }

    public void MoveMe(int xMov, int yMov, hexType medium)
    {
        
        // Records the current cell before moving, for TellTileItsTaken.
        myHex = mapRenderer.gridSize * y + x;
        xDif = 0;

        // Rows are offset, with odd rows half a tile right. A sideways move always changes the
        // column, but a diagonal one changes it only leftward from an even row or rightward from
        // an odd row; otherwise the neighbour keeps the same column. From (3,2), xMov -1 and yMov
        // 1 reach (2,1), while xMov 1 and yMov 1 reach (3,1).
        if (yMov == 0)
            {
                xDif = xMov;
            }
            else
            {
                if (y % 2 == 0 && xMov < 0)
                {
                    xDif = xMov;
                }

                if (y % 2 != 0 && xMov > 0)
                {
                    xDif = xMov;
                }

            }

            // Steps only when the destination cell holds the walk's medium, e.g. plain for a
            // ground walk, and no slide is running; otherwise x, y and the grid stay unchanged.
            if (mapRenderer.blockArray[(y - yMov) * mapRenderer.gridSize + x + xDif] == medium && finishedStep)
            {
                // Gives the cell left behind its medium type back before marking the new one
                // occupied, as primal_h on high ground and primal elsewhere.
                mapRenderer.blockArray[y * mapRenderer.gridSize + x] = medium;

                if (yMov == 0)
                {
                    x += xMov;
                }
                else
                {
                    if (y % 2 == 0 && xMov < 0)
                    {
                        x += xMov;
                    }

                    if (y % 2 != 0 && xMov > 0)
                    {
                        x += xMov;
                    }

                }

                y -= yMov;


                if (medium == hexType.highground)
                {
                    mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.primal_h;
                }
                else
                {
                    mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.primal;
                }

                // Tells the tile objects which cell was left and which one this team now holds.
                mapRenderer.TellTileItsTaken(myHex, y * mapRenderer.gridSize + x, team);
            adder = 0;

            // Each of the six unit directions sets the target one neighbour away: half a tile
            // across and tileSize * heightProportion up or down for diagonals, a full tile for
            // sideways moves, all times GM.sizeMultiplier. The x scale mirrors the sprite, and
            // clearing finishedStep hands the slide to Update.
            if (xMov == 1 && yMov == 1) //up left
            {

                if (!anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_WalkBack"))
                {
                    anim.Play(primalName + "_WalkBack"); 
                }
                gameObject.transform.localScale = new Vector3(1, 1, 1);
                target.position = new Vector3((transform.position.x) + GM.tileSize * GM.sizeMultiplier/2, (transform.position.y) + GM.tileSize * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                finishedStep = false;
                dir = 1;
                adder += 200;
            }

                if (xMov == -1 && yMov == 1) //up right
                {
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_WalkBack"))
                    {
                        anim.Play(primalName + "_WalkBack");
                    }
                    gameObject.transform.localScale = new Vector3(-1, 1, 1);
                    target.position = new Vector3((transform.position.x) + (-1 * GM.tileSize) * GM.sizeMultiplier / 2, (transform.position.y) + GM.tileSize * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                    finishedStep = false;
                    dir = 1;
                    adder += 200;
                }  
                
                if (xMov == 1 && yMov == -1) //down left
                {
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_WalkFront"))
                    {
                        anim.Play(primalName + "_WalkFront");
                    }
                    gameObject.transform.localScale = new Vector3(-1, 1, 1);
                    target.position = new Vector3((transform.position.x) + (GM.tileSize) * GM.sizeMultiplier / 2, (transform.position.y) + (-1 * GM.tileSize) * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                    finishedStep = false;
                    dir = 2;
                }

                if (xMov == -1 && yMov == -1) //down right
                {
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_WalkFront"))
                    {
                        anim.Play(primalName + "_WalkFront");
                    }
                    gameObject.transform.localScale = new Vector3(1, 1, 1);
                    target.position = new Vector3((transform.position.x) + (-1 * GM.tileSize) * GM.sizeMultiplier / 2, (transform.position.y) + (-1 * GM.tileSize) * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                    finishedStep = false;
                    dir = 2;
                }

                if (xMov == 1 && yMov == 0) //right
                {
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_WalkSide"))
                    {
                        anim.Play(primalName + "_WalkSide");
                    }
                    gameObject.transform.localScale = new Vector3(1, 1, 1);
                    target.position = new Vector3((transform.position.x) + (GM.tileSize) * GM.sizeMultiplier, (transform.position.y), transform.position.z);
                    finishedStep = false;
                    dir = 3;
                }

                if (xMov == -1 && yMov == 0) //left
                {
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_WalkSide"))
                    {
                        anim.Play(primalName + "_WalkSide");
                    }
                    gameObject.transform.localScale = new Vector3(-1, 1, 1);
                    target.position = new Vector3((transform.position.x) + (-1 * GM.tileSize) * GM.sizeMultiplier, (transform.position.y), transform.position.z);
                    finishedStep = false;
                    dir = 3;
                }

                // Depth comes from the target y so the sprite already sorts as it will at the new
                // cell, with adder lifting it on upward steps.
                if (medium == hexType.highground)
                {
                    spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180 - 10) * (-10) + 40 + adder;
                    shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180 - 10) * (-10) + 39 + adder;
                }
                else
                {
                    spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180) * (-10) + 20 + adder;
                    shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180) * (-10) + 19 + adder;
                }
            }
            
        // Recomputed even when the step was refused, so it always matches x and y.
        myHex = mapRenderer.gridSize * y + x;

    }

    public void PushMe(int xMov, int yMov)
    {
        // Resets falling; it is set again below only when this push drops the unit from high
        // ground.
        falling = false;
        // Counts this push as in progress; the blocked branch below and the normal landing in
        // Update release both counters again.
        GM.numberOfPrimalsCalculating2++;
        GM.numberOfPrimalsCalculating3++;

        myHex = mapRenderer.gridSize * y + x;
        // Same row-parity rule as MoveMe for the column change.
        xDif = 0;

        if (yMov == 0)
        {
            xDif = xMov;
        }
        else
        {
            if (y % 2 == 0 && xMov < 0)
            {
                xDif = xMov;
            }

            if (y % 2 != 0 && xMov > 0)
            {
                xDif = xMov;
            }

        }

        // Index of the destination cell, used below and again in Update when the slide ends.
        blockArrayPointer = (y - yMov) * mapRenderer.gridSize + x + xDif;

        // This is the off-grid test. The index is out of range, or the creature would leave the
        // left or right edge. The edge tests stop a move at the row end from wrapping onto the
        // next row's first cell.
        if (blockArrayPointer >= mapRenderer.blockArray.Length || blockArrayPointer < 0 || x == mapRenderer.gridSize - 1 && xMov > 0 || x == 0 && xMov < 0) //into the nothingness
        {
            // The cell left behind gets its ground type back according to the unit's elevation.
            if (elevated)
            {
                mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.highground;
            }
            else
            {
                mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.plain;
            }
            

            if(yMov == 0)
            {
                x += xMov;
            }
            else
            {
                if (y % 2 == 0 && xMov < 0)
                {
                    x += xMov;
                }

                if (y % 2 != 0 && xMov > 0)
                {
                    x += xMov;
                }

            }

            y -= yMov;

            // Starts the double-speed push slide in Update.
            isPushed = true;

            // Only the old cell is released, since the destination lies outside the grid.
            mapRenderer.TellTileItsNotTaken(myHex);

            // Same six target offsets as MoveMe; fallingLeft records whether the push goes toward
            // xMov -1, so a fall rotates that way.
            if (xMov == 1 && yMov == 1) //up left
            {
                target.position = new Vector3((transform.position.x) + GM.tileSize * GM.sizeMultiplier /2, (transform.position.y) + GM.tileSize * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                dir = 1;
                fallingLeft = false;
            }

            if (xMov == -1 && yMov == 1) //up right
            {
                target.position = new Vector3((transform.position.x) + (-1 * GM.tileSize) * GM.sizeMultiplier / 2, (transform.position.y) + GM.tileSize * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                dir = 1;
                fallingLeft = true;
            }

            if (xMov == 1 && yMov == -1) //down left
            {
                target.position = new Vector3((transform.position.x) + (GM.tileSize) * GM.sizeMultiplier / 2, (transform.position.y) + (-1 * GM.tileSize) * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                dir = 2;
                fallingLeft = false;
            }

            if (xMov == -1 && yMov == -1) //down right
            {
                target.position = new Vector3((transform.position.x) + (-1 * GM.tileSize) * GM.sizeMultiplier / 2, (transform.position.y) + (-1 * GM.tileSize) * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                dir = 2;
                fallingLeft = true;
            }

            if (xMov == 1 && yMov == 0) //right
            {
                target.position = new Vector3((transform.position.x) + (GM.tileSize) * GM.sizeMultiplier, (transform.position.y), transform.position.z);
                dir = 3;
                fallingLeft = false;
            }

            if (xMov == -1 && yMov == 0) //left
            {
                target.position = new Vector3((transform.position.x) + (-1 * GM.tileSize) * GM.sizeMultiplier, (transform.position.y), transform.position.z);
                dir = 3;
                fallingLeft = true;
            }


            // offMap makes Update send the unit off the board on arrival; willFallOffMap keeps
            // DissolvePrimal from moving the camera again.
            offMap = true;
            willFallOffMap = true;
            if (GM.key_Data.cameraMovement)
            {
                levelManager.cameraMov.Follow(transform, levelManager.deathZoom, levelManager.fallLerpSpeed);
            }

        }
        else if ( //1st plain hexes
            
                (mapRenderer.blockArray[blockArrayPointer] == hexType.bossOverride && !GM.mechataurOnField  //for the Mechataur boss fight
                
                || mapRenderer.blockArray[blockArrayPointer] == hexType.empty
                || mapRenderer.blockArray[blockArrayPointer] == hexType.plain ||  //regular hexes
                (mapRenderer.blockArray[blockArrayPointer] == hexType.highground && elevated)
                || mapRenderer.blockArray[blockArrayPointer] == hexType.water)
                
                )

        {
            // Accepted destinations are plain, empty, water, high ground only for an elevated
            // unit, and bossOverride while GM.mechataurOnField is false; anything else, such as an
            // occupied cell or high ground for a ground unit, blocks the push.
            if (elevated)
            {
                mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.highground;

                // An elevated unit pushed onto anything but high ground loses its elevation and
                // drops.
                if (mapRenderer.blockArray[blockArrayPointer] != hexType.highground)
                {
                    elevated = false;

                    falling = true;
                }

            }
            else
            {
                mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.plain;
            }

            if (yMov == 0)
            {
                x += xMov;
            }
            else
            {
                if (y % 2 == 0 && xMov < 0)
                {
                    x += xMov;
                }

                if (y % 2 != 0 && xMov > 0)
                {
                    x += xMov;
                }

            }

            y -= yMov;

            // The new cell index equals blockArrayPointer. Only plain and high ground are marked
            // occupied; empty, water and bossOverride keep their type so Update can read it at
            // blockArrayPointer on arrival and pick the fall.
            if (mapRenderer.blockArray[blockArrayPointer] == hexType.plain)
            {
                mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.primal;
                mapRenderer.TellTileItsTaken(myHex, y * mapRenderer.gridSize + x, team);
            }
            else if (mapRenderer.blockArray[blockArrayPointer] == hexType.highground)
            {
                mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.primal_h;
                mapRenderer.TellTileItsTaken(myHex, y * mapRenderer.gridSize + x, team);
            }
            else if (mapRenderer.blockArray[blockArrayPointer] == hexType.bossOverride)
            {
                //this is the Mechataur
                mapRenderer.TellTileItsTaken(myHex, y * mapRenderer.gridSize + x, team);
                // The destination is released right after being taken, since the unit is going to
                // fall from it.
                mapRenderer.TellTileItsNotTaken(y * mapRenderer.gridSize + x);
                willFallOffMap = true;
                if (GM.key_Data.cameraMovement)
                {
                    levelManager.cameraMov.Follow(transform, levelManager.deathZoom, levelManager.fallLerpSpeed);
                }
            }
            else //void and water 
            {
                
                mapRenderer.TellTileItsTaken(myHex, y * mapRenderer.gridSize + x, team);
                mapRenderer.TellTileItsNotTaken(y * mapRenderer.gridSize + x);
                willFallOffMap = true;
                if (GM.key_Data.cameraMovement)
                {
                    levelManager.cameraMov.Follow(transform, levelManager.deathZoom, levelManager.fallLerpSpeed);
                }
            }


            // The target offsets below match the off-grid branch.
            isPushed = true;
            if (xMov == 1 && yMov == 1) //up left
            {
                target.position = new Vector3((transform.position.x) + GM.tileSize * GM.sizeMultiplier / 2, (transform.position.y) + GM.tileSize * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                dir = 1;
                fallingLeft = false;
            }

            if (xMov == -1 && yMov == 1) //up right
            {
                target.position = new Vector3((transform.position.x) + (-1 * GM.tileSize) * GM.sizeMultiplier / 2, (transform.position.y) + GM.tileSize * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                dir = 1;
                fallingLeft = true;
            }

            if (xMov == 1 && yMov == -1) //down left
            {
                target.position = new Vector3((transform.position.x) + (GM.tileSize) * GM.sizeMultiplier / 2, (transform.position.y) + (-1 * GM.tileSize) * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                dir = 2;
                fallingLeft = false;
            }

            if (xMov == -1 && yMov == -1) //down right
            {
                target.position = new Vector3((transform.position.x) + (-1 * GM.tileSize) * GM.sizeMultiplier / 2, (transform.position.y) + (-1 * GM.tileSize) * GM.sizeMultiplier * GM.heightProportion, transform.position.z);
                dir = 2;
                fallingLeft = true;
            }

            if (xMov == 1 && yMov == 0) //right
            {
                target.position = new Vector3((transform.position.x) + (GM.tileSize) * GM.sizeMultiplier, (transform.position.y), transform.position.z);
                dir = 3;
                fallingLeft = false;
            }

            if (xMov == -1 && yMov == 0) //left
            {
                target.position = new Vector3((transform.position.x) + (-1 * GM.tileSize) * GM.sizeMultiplier, (transform.position.y), transform.position.z);
                dir = 3;
                fallingLeft = true;
            }
            

        }
        else //something else - another monster / already waiting
        {
            // Blocked push: x and y stay as they were, the counters raised above are released at
            // once and levelManager.Attacked is called.
            GM.numberOfPrimalsCalculating2--;
            GM.numberOfPrimalsCalculating3--;
            levelManager.Attacked();
        }

        myHex = mapRenderer.gridSize * y + x;


        // A drop from high ground lands a quarter tile lower.
        if (falling)
        {
            target.position = new Vector3(target.position.x, target.position.y - GM.tileSize/4, target.position.z);
        }


        // Depth is set from the destination, using the elevation after a possible drop.
        if (elevated)
        {
            spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180 - 10) * (-10) + 40;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180 - 10) * (-10) + 39;
        }
        else
        {
            spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180) * (-10) + 20;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180) * (-10) + 19;
        }
    }

    public void Fly(movParameter movDest, bool elevate)
    {

        // Outline stops during the flight; EndFlight restarts it.
        StopPulse();

        PlaySound(soundType.fly);

        // finX and finY from here pick the flight animation and mirroring below.
        CalculateDir(x, y, movDest.x, movDest.y);

        // World x of the destination cell: even rows start half a tile in, odd rows a full tile.
        // With tileSize 32, beginning_x 0 and sizeMultiplier 1, column 2 gives 80 on an even row
        // and 96 on an odd one.
        if (movDest.y % 2 == 0)
        {
            flyX = (mapRenderer.beginning_x + GM.tileSize / 2 + movDest.x * (GM.tileSize)) * GM.sizeMultiplier;
        }
        else
        {
            flyX = (mapRenderer.beginning_x + GM.tileSize + movDest.x * (GM.tileSize)) * GM.sizeMultiplier;
        }
        // World y drops tileSize * heightProportion per row, and high ground sits tileSize * 5/20,
        // a quarter tile, higher. The cell left is restored to its type before the flight: plain
        // if the unit was on the ground, high ground if it was elevated.
        if(elevate != elevated)
        {
            if (elevate)
            {
                flyY = (mapRenderer.beginning_y + GM.tileSize * 5f/20f - movDest.y * (GM.tileSize * GM.heightProportion)) * GM.sizeMultiplier;
                elevated = true;
                mapRenderer.blockArray[myHex] = hexType.plain;
            }
            else 
            {
                flyY = (mapRenderer.beginning_y - movDest.y * (GM.tileSize * GM.heightProportion)) * GM.sizeMultiplier;
                elevated = false;
                mapRenderer.blockArray[myHex] = hexType.highground;
            }
        }
        else
        {
            if (elevate)
            {
                flyY = (mapRenderer.beginning_y + GM.tileSize * 5f / 20f - movDest.y * (GM.tileSize * GM.heightProportion)) * GM.sizeMultiplier;
                mapRenderer.blockArray[myHex] = hexType.highground;
                
            }
            else
            {
                flyY = (mapRenderer.beginning_y - movDest.y * (GM.tileSize * GM.heightProportion)) * GM.sizeMultiplier;
                mapRenderer.blockArray[myHex] = hexType.plain;
            }
        }
        // The destination is marked occupied at the new height.
        if (elevate)
        {
            mapRenderer.blockArray[movDest.y * mapRenderer.gridSize + movDest.x] = hexType.primal_h;
        }
        else
        {
            mapRenderer.blockArray[movDest.y * mapRenderer.gridSize + movDest.x] = hexType.primal;
        }

        
        target.position = new Vector3(flyX, flyY, transform.position.z);
        // Tile objects hear of the move before x, y and myHex are updated, so myHex still holds
        // the old index.
        mapRenderer.TellTileItsTaken(myHex, movDest.y * mapRenderer.gridSize + movDest.x, team);
        y = movDest.y;
        x = movDest.x;
        myHex = y * mapRenderer.gridSize + x;



        // finY 1 plays the back animation, -1 the front and 0 the side; finX -1 mirrors the sprite
        // for upward and side moves, while finX 1 mirrors it for downward ones.
        if (finX == 1 && finY == 1)
        {
            anim.Play(primalName + "_FlyB");
            gameObject.transform.localScale = new Vector3(1, 1, 1);
            dir = 1;
        }

        if (finX == -1 && finY == -1)
        {
            anim.Play(primalName + "_FlyF");
            gameObject.transform.localScale = new Vector3(1, 1, 1);
            dir = 2;
        }

        if (finX == 1 && finY == 0)
        {
            anim.Play(primalName + "_FlyS");
            gameObject.transform.localScale = new Vector3(1, 1, 1);
            dir = 3;
        }

        if (finX == -1 && finY == 1)
        {
            anim.Play(primalName + "_FlyB");
            gameObject.transform.localScale = new Vector3(-1, 1, 1);
            dir = 1;
        }

        if (finX == 1 && finY == -1)
        {
            anim.Play(primalName + "_FlyF");
            gameObject.transform.localScale = new Vector3(-1, 1, 1);
            dir = 2;
        }

        if (finX == -1 && finY == 0)
        {
            anim.Play(primalName + "_FlyS");
            gameObject.transform.localScale = new Vector3(-1, 1, 1);
            dir = 3;
        }

        // Update calls EndFlight once the target is reached.
        flying = true;

        // A fixed high order keeps the flyer above everything during the flight; EndFlight
        // recomputes it.
        spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = 1000;
        shadow.GetComponent<SpriteRenderer>().sortingOrder = 999;

    }

    void EndFlight()
    {
        // Runs from Update on arrival, so transform.position equals target here and the depth
        // formula uses the landing spot.
        StopSound(soundType.fly);

        if (!anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleS") || !anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleF") || !anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleB"))
        {
            if (dir == 1)
            {
                anim.Play(primalName + "_IdleB");
            }
            if (dir == 2)
            {
                anim.Play(primalName + "_IdleF");
            }
            if (dir == 3)
            {
                anim.Play(primalName + "_IdleS");
            }
        }

        if (elevated)
        {
            spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)transform.position.y + 180 - 10) * (-10) + 40;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)transform.position.y + 180 - 10) * (-10) + 39;
        }
        else
        {
            spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)transform.position.y + 180) * (-10) + 20;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)transform.position.y + 180) * (-10) + 19;
        }

        // Same hand-back as at the end of WalkSteps.
        levelManager.Moved(false);
        GM.cannotAlterACtion = false;
        StartPulse();
    }
    void Update()
    {
        // Animator speed follows GM.gameSpeed, but is only reassigned when the speed changes.
        if (GM.gameSpeed != previousSpeed)
        {
            previousSpeed = GM.gameSpeed;
            anim.speed = GM.gameSpeed;
        }

        if(pulsingCoroutine != pulsingCoroutine2)
        {
            pulsingCoroutine2 = pulsingCoroutine;
        }
        // Normal moves slide only for the active unit. MoveTowards lands exactly on the target
        // once within one step, which makes the equality test a reliable end of the slide.
        if (GM.primalToMove == primalNumber)
        {
            var step = speed * Time.deltaTime * GM.sizeMultiplier * GM.gameSpeed;
            if (transform.position != target.position)
            {
                transform.position = Vector3.MoveTowards(transform.position, target.position, step);
            }
            else
            {
                finishedStep = true;
                if (flying)
                {
                    flying = false;
                    EndFlight();
                }
            }

            // The active unit gets its outline back whenever it shows the plain material, and any
            // other unit loses the outline.
            if (currentMat == defaultMat)
            {
                StartPulse();
            }
        }
        else
        {
            if (currentMat == outlineMat || currentMat == outlineMat2)
            {
                currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;
                pulsing = false;
            }

        }


        //if hit

        if (isPushed)
        {
            // Push slides run at twice the move speed and for any unit, not only the active one.
            var step = speed * 2 * Time.deltaTime * GM.sizeMultiplier * GM.gameSpeed;
            if (transform.position != target.position)
            {

                transform.position = Vector3.MoveTowards(transform.position, target.position, step);

            }
            else
            {
                // On arrival, offMap or the cell type at blockArrayPointer decides the outcome.
                isPushed = false;
                if (offMap)
                {
                    fallingOffMap = true;
                    damageValueObj.SetActive(false);
                    // Off the board: the unit falls 600 units and turns 180 degrees toward the
                    // push side. A unit already dead releases the two counters here; otherwise it
                    // is reported dead and dissolves.
                    target.position = new Vector3(transform.position.x, transform.position.y - 600, transform.position.z);
                    if (isDead)
                    {
                        GM.numberOfPrimalsCalculating2--;
                        GM.numberOfPrimalsCalculating3--;
                    }
                    else
                    {
                        isDead = true;
                        levelManager.SomeoneDied(primalNumber);
                        GM.someoneDied = true;
                        iDiedToFall = diedToFall.offEdge;
                        StartCoroutine(DissolvePrimal());
                    }

                    startRotation = transform.rotation;
                    if (fallingLeft)
                    {
                        endRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z - 180);
                    }
                    else
                    {
                        endRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z + 180);
                    }
                    rotationProgress = 0f;

                    SpriteRenderer sprite = spriteControllerObj.GetComponent<SpriteRenderer>();

                    sprite.sortingOrder -=  (int)(GM.heightProportion * GM.tileSize);

                }
                else if(mapRenderer.blockArray[blockArrayPointer] == hexType.empty || mapRenderer.blockArray[blockArrayPointer] == hexType.bossOverride && !GM.mechataurOnField) //onto the empty
                {
                    fallingOffMap = true;
                    damageValueObj.SetActive(false);
                    target.position = new Vector3(transform.position.x, transform.position.y - 600, transform.position.z);
                    if (isDead)
                    {
                        GM.numberOfPrimalsCalculating2--;
                        GM.numberOfPrimalsCalculating3--;
                    }
                    else
                    {
                        isDead = true;
                        levelManager.SomeoneDied(primalNumber);
                        GM.someoneDied = true;

                        if (mapRenderer.blockArray[blockArrayPointer] == hexType.empty)
                        {
                            iDiedToFall = diedToFall.empty;
                        }
                        else
                        {
                            iDiedToFall = diedToFall.bossOverride; //so that it won't stay there upon death - Mechataur variant
                        }
                        
                        StartCoroutine(DissolvePrimal());
                    }

                    startRotation = transform.rotation;
                    if (fallingLeft)
                    {
                        endRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z - 180);
                    }
                    else
                    {
                        endRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z + 180);
                    }
                    rotationProgress = 0f;

                    SpriteRenderer sprite = spriteControllerObj.GetComponent<SpriteRenderer>();

                    sprite.sortingOrder -= GM.tileSize;
                }

                else if (mapRenderer.blockArray[blockArrayPointer] == hexType.water)
                {
                    fallingOffMap = true;
                    damageValueObj.SetActive(false);
                    target.position = new Vector3(transform.position.x, transform.position.y - 20, transform.position.z);
                    if (isDead)
                    {
                        GM.numberOfPrimalsCalculating2--;
                        GM.numberOfPrimalsCalculating3--;
                    }
                    else
                    {
                        isDead = true;
                        levelManager.SomeoneDied(primalNumber);
                        GM.someoneDied = true;
                        iDiedToFall = diedToFall.water;
                        StartCoroutine(DissolvePrimal());
                    }
                    startRotation = transform.rotation;
                    if (fallingLeft)
                    {
                        endRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z + 30);
                    }
                    else
                    {
                        endRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z - 30);
                    }
                    rotationProgress = 0f;
                }
                else
                {
                    GM.numberOfPrimalsCalculating2--;
                    GM.numberOfPrimalsCalculating3--;
                    levelManager.Attacked();
                }
            }
        }


        if (fallingOffMap)
        {
            // The step grows by 0.1 * speed * deltaTime * sizeMultiplier each frame, so the fall
            // accelerates; the rotation completes after one second because Quaternion.Lerp clamps
            // its factor at 1.
            fallingOffMapSpeed += 0.1f * speed * Time.deltaTime * GM.sizeMultiplier;
            transform.position = Vector3.MoveTowards(transform.position, target.position, fallingOffMapSpeed);

            rotationProgress += Time.deltaTime * 1f; // Adjust the speed of the rotation
            transform.rotation = Quaternion.Lerp(startRotation, endRotation, rotationProgress);
        }

        //change hp bars upon flipping/looking left

        if (transform.localScale.x != lastScale)
        {
            hpNumberHolder.GetComponent<RectTransform>().localScale = new Vector3(transform.localScale.x, 1, 1);
            hpBarObj.GetComponent<RectTransform>().localScale = new Vector3(transform.localScale.x, 1, 1);
            shieldBarObj.GetComponent<RectTransform>().localScale = new Vector3(transform.localScale.x, 1, 1);

            lastScale = transform.localScale.x;
        }


    }

    IEnumerator Pulse()
    {
        // Fades the outline alpha down to outline_brightness0, then up to outline_brightnessM, and
        // repeats while pulsing. Each 0.01 s wait moves it by outlineTick * (outline_brightnessM /
        // outline_brightness1) * GM.gameSpeed, a ratio of 1 after StartPulse; with alphas 0.8 and
        // 0.2 and outlineTick 0.01 each half takes 60 waits at speed 1.
        pulsingCoroutine = true;
        pulsing = true;
        fade = outline_brightness1;
        repNumber2 = 0;


        while (pulsing)
        {
            repNumber = 0;

            while (fade > outline_brightness0)
            {

                // StopPulse is noticed here: alpha goes to 0, the flag clears and the sprite gets
                // the default material before exiting.
                if (!pulsing)
                {
                    pulseColor.a = 0;
                    currentMat.SetColor("_Color", pulseColor);
                    pulsingCoroutine = false;
                    if (wasPulsingBeforeHighlight)
                    {
                      currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;
                    }
                    else
                    {
                        currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;
                    }
                    yield break;
                }

                fade -= outlineTick * (outline_brightnessM / outline_brightness1) * GM.gameSpeed;
                if (fade < outline_brightness0)
                    fade = outline_brightness0;

                // Only materials with a _Color property take the new alpha, and the sprite is
                // switched to the outline material afterwards.
                if (currentMat.HasProperty("_Color"))
                {
                    pulseColor.a = fade;
                    currentMat.SetColor("_Color", pulseColor);
                    currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = outlineMat;
                }

                yield return new WaitForSeconds(0.01f);

                repNumber++;
                repNumber2 = 0;
                // Caps each half at 1000 waits, logging a warning and leaving the loop.
                if (repNumber > 1000)
                {
                    Debug.LogWarning("pulse_while1");
                    yield break;
                }
            }

            repNumber = 0;
            while (fade < outline_brightnessM)
            {

                if (!pulsing)
                {
                    pulseColor.a = 0;
                    currentMat.SetColor("_Color", pulseColor);
                    pulsingCoroutine = false;
                    if (wasPulsingBeforeHighlight)
                    {
                        currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;
                    }
                    else
                    {
                        currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;
                    }
                    yield break;
                }

                fade += outlineTick * (outline_brightnessM / outline_brightness1) * GM.gameSpeed;
                if (fade > outline_brightnessM)
                {
                    fade = outline_brightnessM;
                }

                if (currentMat.HasProperty("_Color"))
                {
                    pulseColor.a = fade;
                    currentMat.SetColor("_Color", pulseColor);
                    currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = outlineMat;
                }

                yield return new WaitForSeconds(0.01f);

                repNumber++;
                repNumber2 = 0;
                if (repNumber > 1000)
                {
                    Debug.LogWarning("pulse_while2");
                    yield break;
                }
            }

            if (repNumber2 > 1000)
            {
                Debug.LogWarning("pulse_whileM");
                yield break;
            }
            repNumber2++;
        }
        // Reached once pulsing is false at the end of a cycle; clears the outline as the early
        // exits do.
        pulseColor.a = 0;
        currentMat.SetColor("_Color", pulseColor);
        pulsingCoroutine = false;

        if (wasPulsingBeforeHighlight)
        {
            currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;
        }
        else
        {
            currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;
        }

    }
    public void StartPulse(bool overridePulse = false)
    {
        // StartPulse does nothing for dead units. Otherwise a pulse starts when none runs and the
        // unit is no boss, or whenever overridePulse is set, and in both cases only for the unit
        // matching GM.primalToMove.
        if(isDead)
            return;

        if (!pulsingCoroutine && !boss || overridePulse)
        {
            if (GM.primalToMove == primalNumber)
            {
                // Resets colour and upper limit, so the ratio in Pulse is 1, and shows the outline
                // material right away.
                pulseColor = Color.white;
                pulseColor.a = outline_brightness1;
                outline_brightnessM = outline_brightness1;
                currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = outlineMat;
                StartCoroutine(Pulse());
            }
        }
    }
    public void StopPulse()
    {
        // Only clears the flag; the running Pulse removes the outline itself at its next check, up
        // to one wait later.
        pulsing = false;
    }
    public void MeleeAttack(int hex)
    {
        StopPulse();

        // Kept for EnemyHit, which applies the damage later.
        currentTarget = hex;

        // The target index splits into column hex % gridSize and row hex / gridSize; with gridSize
        // 9, hex 22 is column 4, row 2.
        CalculateDir(x, y , hex % mapRenderer.gridSize, hex / mapRenderer.gridSize);

        // Same mirroring rule as Fly: finX -1 mirrors upward and side attacks, finX 1 mirrors
        // downward ones.
        if (finX == 1 && finY == 1)
        {
            gameObject.transform.localScale = new Vector3(1, 1, 1);
            anim.Play(primalName + "_AttackBack");
            dir = 1;
        }

        if (finX == -1 && finY == 1)
        {
            gameObject.transform.localScale = new Vector3(-1, 1, 1);
            anim.Play(primalName + "_AttackBack");
            dir = 1;
        }

        if (finX == 1 && finY == -1)
        {
            gameObject.transform.localScale = new Vector3(-1, 1, 1);
            anim.Play(primalName + "_AttackFront");
            dir = 2;
        }

        if (finX == -1 && finY == -1)
        {
            gameObject.transform.localScale = new Vector3(1, 1, 1);
            anim.Play(primalName + "_AttackFront");
            dir = 2;
        }

        if (finX == 1 && finY == 0)
        {
            gameObject.transform.localScale = new Vector3(1, 1, 1);
            anim.Play(primalName + "_AttackSide");
            dir = 3;
        }

        if (finX == -1 && finY == 0)
        {
            gameObject.transform.localScale = new Vector3(-1, 1, 1);
            anim.Play(primalName + "_AttackSide");
            dir = 3;
        }
    }

    public void EnemyHit()
    {
        // Applies abilityAttack1's damage and element to the stored target, passing this unit's
        // cell as the source.
        levelManager.HitPrimal(currentTarget, abilityAttack1.e_damage, abilityAttack1.e_element, myHex, false);
    }

    public void EndOfAttack()
    {
        // Restores the outline and idle, then sets attackEndCondition1 before calling
        // levelManager.Attacked.
        StartPulse();

        
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleS") || !anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleF") || !anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleB"))
        {
            if (dir == 1)
            {
                anim.Play(primalName + "_IdleB");
            }
            if (dir == 2)
            {
                anim.Play(primalName + "_IdleF");
            }
            if (dir == 3)
            {
                anim.Play(primalName + "_IdleS");
            }
        }
        levelManager.attackEndCondition1 = true;
        levelManager.Attacked();

    }

    public void CastSpell(int id, int whichBossSpell)
    {
        StopPulse();

        // The spell's target cell, kept for SpellWasCast.
        spellId = id;

        if (whichBossSpell > 0) //boss - takes preference
        {
            // Plays _BossSpell followed by the number, e.g. _BossSpell2, and records a front
            // facing.
            anim.Play(primalName + "_BossSpell" + whichBossSpell);
            dir = 2;
        }
        else
        {
            // A unit whose animator has a single _Spell state uses it whatever the target, keeping
            // its current idle facing as dir.
            int index = Animator.StringToHash(primalName + "_Spell");
            if (anim.HasState(0, index)) //monster has 1 spell
            {
                if (anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleB"))
                {
                    dir = 1;
                }

                if (anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleF"))
                {
                    dir = 2;
                }
                if (anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleS"))
                {
                    dir = 3;
                }

                anim.Play(primalName + "_Spell");
            }
            else
            {
                if (id == myHex) //targets himself - has to go first
                {

                    // Picks the spell animation that matches the current idle facing, without
                    // turning.
                    if (anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleB"))
                    {
                        anim.Play(primalName + "_SpellBack");
                        dir = 1;
                    }

                    if (anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleF"))
                    {
                        anim.Play(primalName + "_SpellFront");
                        dir = 2;
                    }
                    if (anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleS"))
                    {
                        anim.Play(primalName + "_SpellSide");
                        dir = 3; 
                    }

                }
                else
                {
                    //rotate for general purposes

                    if (id % mapRenderer.gridSize == x)
                    {
                        // Same column: from an even row the target lies half a tile right, so
                        // scale stays 1; from an odd row it lies half a tile left and the sprite
                        // mirrors.
                        if (y % 2 == 0) //left
                        {
                            gameObject.transform.localScale = new Vector3(1, 1, 1);
                        }
                        else //right
                        {
                            gameObject.transform.localScale = new Vector3(-1, 1, 1);
                        }
                    }
                    else if (id % mapRenderer.gridSize > x) //right
                    {
                        gameObject.transform.localScale = new Vector3(1, 1, 1);
                    }
                    else //left
                    {
                        gameObject.transform.localScale = new Vector3(-1, 1, 1);
                    }




                    // Row decides the animation: same row side, higher row index front, lower
                    // back. The front animation flips the mirroring chosen above; with gridSize 9,
                    // a unit at (4,2) targeting 31 (column 4, row 3) gets scale 1, then -1 with
                    // _SpellFront.
                    if (id / mapRenderer.gridSize == y) //side
                    {
                        anim.Play(primalName + "_SpellSide");
                        dir = 3;
                    }
                    else if (id / mapRenderer.gridSize > y) //front
                    {
                        anim.Play(primalName + "_SpellFront");
                        dir = 2;
                        gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * -1, 1, 1);
                    }
                    else //back
                    {
                        anim.Play(primalName + "_SpellBack");
                        dir = 1;
                    }

                    }
            }
        }
    }

    public void SpellWasCast()
    {
        // Hands the stored target to levelManager so the spell's effect resolves.
        levelManager.SpellEffect(spellId);
    }

    public void EndOfSpell()
    {
        // Restores the outline and idle, then sets spellEndCondition2 before calling
        // levelManager.SpellEnd.
        StartPulse();

        if (!anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleS") || !anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleF") || !anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleB"))
        {
            if (dir == 1)
            {
                anim.Play(primalName + "_IdleB");
            }
            if (dir == 2)
            {
                anim.Play(primalName + "_IdleF");
            }
            if (dir == 3)
            {
                anim.Play(primalName + "_IdleS");
            }
        }
        levelManager.spellEndCondition2 = true;
        levelManager.SpellEnd();
    }

    public void ShieldMyself(int val)
    {
        //shield of hurting goes first

        if (buffManager.shieldOfHurting > 0 && team == 0)
        {
            // Team 0 with shield of hurting pays health for extra shields. With shieldOfHurting 1,
            // val 10 and 30 health, 20 health stays and shields grow by 10 * 2 * 1 + 10 = 30. With
            // only 8 health the cost of 10 is too high, so 7 is paid, health stays at 1 and
            // shields grow by 7 * 2 + 10 = 24.
            if(buffManager.shieldOfHurting*val > currenthp)
            {
                shieldOfHurtingVal = currenthp -1;
                currenthp = 1;
                shields += shieldOfHurtingVal * 2 * buffManager.shieldOfHurting + val;
                StartCoroutine(ShowDamageValue(true, shieldOfHurtingVal * 2 * buffManager.shieldOfHurting + val));
            }
            else
            {
                shieldOfHurtingVal = buffManager.shieldOfHurting * val;
                currenthp -= val * buffManager.shieldOfHurting;
                shields +=   shieldOfHurtingVal * 2 * buffManager.shieldOfHurting + val;
                StartCoroutine(ShowDamageValue(true, shieldOfHurtingVal * 2 * buffManager.shieldOfHurting + val));
            }
        }
        else
        {
            shields += val;
            StartCoroutine(ShowDamageValue(true, val));
        }

        // Shields never exceed maxhp after this.
        if (shields > maxhp)
        {
            shields = maxhp;
        }

        // Shield of gifting gives this unit one random token among slots 2 to 5 that are still
        // below 1; when all four are at 1 or more nothing is added. Random.Range with int bounds
        // excludes the upper bound, so the index is always valid.
        if(team == 0 && buffManager.shieldOfGifting)
        {
            tokensToGift = new List<int>();
            foreach (primalOnBoard primal in levelManager.primalsOnBoardList)
            {
                if (primal.primalNumber == primalNumber)
                {
                    for (int i = 2; i < 6; i++)
                    {
                        if (primal.tokens[i] < 1)
                        {
                            tokensToGift.Add(i);
                        }
                    }

                    if (tokensToGift.Count > 0)
                    {
                        primal.tokens[tokensToGift[Random.Range(0, tokensToGift.Count)]]++;
                    }
                }
            }
        }

        // Both bars are switched on and refreshed with the new values.
        hpBarObj.SetActive(true);
        shieldBarObj.SetActive(true);
        shieldBar.SetHealth(shields);
        hpBar.SetHealth(currenthp);
    }

    public void TeleportTo(int id, string hexType)
    {
        StopPulse();

        // Saves the destination and its type; TeleportTo2 later performs the swap.
        tpTarget = id;
        tpHexType = hexType;

        anim.Play(primalName + "_Teleport");

    }

    public void TeleportTo2()
    {
        tpWasEnemy = false;

        // Scans every tile for the destination to read its elevation; tpElevated keeps its
        // previous value if no tile matches.
        foreach (Transform hex in mapRenderer.gridParent) //get the exact isElevated of the targeted hex
        {
            if (hex.GetComponent<hexScript>().hexId == tpTarget)
            {
                if (hex.GetComponent<hexScript>().isElevated == true)
                {
                    tpElevated = true;
                }
                else
                {
                    tpElevated = false;
                }
            }
        }

        // Block: the blockade and unit swap cells. The blockade moves onto this unit's position,
        // half a tile left; blockArray marks the old unit cell as primal or primal_h and the
        // destination as block, and the tile objects and blockadesOnBoardList are updated to
        // match.
        if (tpHexType == "Block")
        {

            foreach (Transform block in mapRenderer.blockadesParent)
            {
                if (block.GetComponent<Blockade>().myHex == tpTarget)
                {
                    block.GetComponent<Blockade>().myHex = myHex;

                    block.position = new Vector3(transform.position.x - GM.tileSize / 2, transform.position.y, transform.position.z);

                    if (elevated)
                    {
                        block.GetComponent<Blockade>().spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)block.transform.position.y + 180 - 10) * (-10) + 40;
                        mapRenderer.blockArray[myHex] = hexType.primal_h; //for pushing primals on / off
                    }
                    else
                    {
                        block.GetComponent<Blockade>().spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)block.transform.position.y + 180) * (-10) + 20;
                        mapRenderer.blockArray[myHex] = hexType.primal; //for pushing primals on / off
                    }

                    foreach (Transform hex in mapRenderer.gridParent)
                    {
                        if (hex.GetComponent<hexScript>().hexId == tpTarget)
                        {
                            hex.GetComponent<hexScript>().type = "Taken";
                            hex.GetComponent<hexScript>().takenByTeam = team;
                        }

                        if (hex.GetComponent<hexScript>().hexId == myHex)
                        {
                            hex.GetComponent<hexScript>().type = "Block";
                            hex.GetComponent<hexScript>().takenByTeam = 2;
                        }
                    }

                    mapRenderer.blockArray[tpTarget] = hexType.block; 

                    foreach (blockadeOnBoard blockade in levelManager.blockadesOnBoardList)
                    {
                        if (blockade.blockadeHexNumber == tpTarget)
                        {
                            blockade.blockadeHexNumber = myHex;
                        }
                    }

                }


            }

        }
        
        
        else if (tpHexType == "Taken")
        {

            //targeted enemy is copied here
            foreach (Transform item in mapRenderer.primalsParent)
            {
                // Taken: the unit on the destination is moved into this cell, takes over x, y,
                // myHex, draw order and elevation, and the two tiles swap their takenByTeam
                // values.
                if (item.GetComponent<MovePrimal>().myHex == tpTarget)
                {
                    tpWasEnemy = true;

                    item.GetComponent<MovePrimal>().myHex = myHex;
                    item.GetComponent<MovePrimal>().x = myHex % mapRenderer.gridSize;
                    item.GetComponent<MovePrimal>().y = (int)(myHex / mapRenderer.gridSize);

                    item.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);

                    item.GetComponent<MovePrimal>().spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder;
                    item.GetComponent<MovePrimal>().shadow.GetComponent<SpriteRenderer>().sortingOrder = spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder - 1;

                    if (elevated)
                    {
                        item.GetComponent<MovePrimal>().elevated = true;
                    }

                    else
                    {
                        item.GetComponent<MovePrimal>().elevated = false;
                    }

                    foreach (Transform hex in mapRenderer.gridParent)
                    {
                        if (hex.GetComponent<hexScript>().hexId == tpTarget)
                        {
                            hex.GetComponent<hexScript>().takenByTeam = team;
                        }

                        if (hex.GetComponent<hexScript>().hexId == myHex)
                        {
                            hex.GetComponent<hexScript>().takenByTeam = item.GetComponent<MovePrimal>().team;
                        }
                    }
                }
            }

            //but may be a block
            if (!tpWasEnemy)
            {

                // With no unit found on the destination, a blockade standing there is swapped into
                // this cell instead.
                foreach (Transform block in mapRenderer.blockadesParent)
                {
                    
                    if (block.GetComponent<Blockade>().myHex == tpTarget)
                    {
                        block.GetComponent<Blockade>().myHex = myHex;

                        block.position = new Vector3(transform.position.x - GM.tileSize / 2, transform.position.y, transform.position.z);
                        block.GetComponent<Blockade>().spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = (int)block.transform.position.y * (-1) + 2 * GM.sizeMultiplier;


                        foreach (Transform hex in mapRenderer.gridParent)
                        {
                            if (hex.GetComponent<hexScript>().hexId == tpTarget)
                            {
                                hex.GetComponent<hexScript>().type = "Taken";
                                hex.GetComponent<hexScript>().takenByTeam = team;
                            }

                           if (hex.GetComponent<hexScript>().hexId == myHex)
                           {
                                hex.GetComponent<hexScript>().type = "Block";
                                hex.GetComponent<hexScript>().takenByTeam = 2;
                            }
                        }
                    }
                }

            }
        }

        else if (tpHexType == "EmptyIce")
        {
            // EmptyIce: the destination tile is defrosted for the current biome before being
            // marked taken; the old tile returns to its previous type with takenByTeam -1.
            foreach (Transform hex in mapRenderer.gridParent)
            {
                if (hex.GetComponent<hexScript>().hexId == tpTarget)
                {
                    hex.GetComponent<hexScript>().Defrost(levelManager.mapRenderer.biomName);

                    hex.GetComponent<hexScript>().type = "Taken";
                    hex.GetComponent<hexScript>().takenByTeam = team;

                    if (elevated)
                    {
                        mapRenderer.blockArray[tpTarget] = hexType.primal_h;
                    }
                    else
                    {
                        mapRenderer.blockArray[tpTarget] = hexType.primal;
                    }
                }

                if (hex.GetComponent<hexScript>().hexId == myHex)
                {
                    hex.GetComponent<hexScript>().SwapToOldType();
                    hex.GetComponent<hexScript>().takenByTeam = -1;
                    if (elevated)
                    {
                        mapRenderer.blockArray[myHex] = hexType.highground;
                    }
                    else
                    {
                        mapRenderer.blockArray[myHex] = hexType.plain;
                    }
                }
            }
        }

        else
        {
            // Any other type: handled like EmptyIce, without the defrost.
            foreach (Transform hex in mapRenderer.gridParent)
            {
                if (hex.GetComponent<hexScript>().hexId == tpTarget)
                {
                    hex.GetComponent<hexScript>().type = "Taken";
                    hex.GetComponent<hexScript>().takenByTeam = team;

                    if (elevated)
                    {
                        mapRenderer.blockArray[tpTarget] = hexType.primal_h;
                    }
                    else
                    {
                        mapRenderer.blockArray[tpTarget] = hexType.primal;
                    }
                }

                if (hex.GetComponent<hexScript>().hexId == myHex)
                {
                    hex.GetComponent<hexScript>().SwapToOldType();
                    hex.GetComponent<hexScript>().takenByTeam = -1;
                    if (elevated)
                    {
                        mapRenderer.blockArray[myHex] = hexType.highground;
                    }
                    else
                    {
                        mapRenderer.blockArray[myHex] = hexType.plain;
                    }
                }
            }
        }


        // World position uses the same formula as Fly: x from column and row parity, y from row,
        // plus a quarter tile on high ground.
        if (tpElevated)
        {
            elevated = true;
            if ((int)(tpTarget / mapRenderer.gridSize) % 2 == 0)
            {
                target.position = new Vector3((mapRenderer.beginning_x + GM.tileSize / 2 + (tpTarget % mapRenderer.gridSize) * (GM.tileSize)) * GM.sizeMultiplier, (mapRenderer.beginning_y + GM.tileSize * 5f / 20f - (int)(tpTarget / mapRenderer.gridSize) * ((GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
            }
            else
            {
                target.position = new Vector3((mapRenderer.beginning_x + (GM.tileSize) + (tpTarget % mapRenderer.gridSize) * (GM.tileSize)) * GM.sizeMultiplier, (mapRenderer.beginning_y + GM.tileSize * 5f / 20f - (int)(tpTarget / mapRenderer.gridSize) * ((GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
            }

            spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180 - 10) * (-10) + 40;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180 - 10) * (-10) + 39;
        }
        else
        {
            elevated = false;
            if ((int)(tpTarget / mapRenderer.gridSize) % 2 == 0)
            {
                target.position = new Vector3((mapRenderer.beginning_x + GM.tileSize / 2 + (tpTarget % mapRenderer.gridSize) * (GM.tileSize)) * GM.sizeMultiplier, (mapRenderer.beginning_y - (int)(tpTarget / mapRenderer.gridSize) * ((GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
            }
            else
            {
                target.position = new Vector3((mapRenderer.beginning_x + (GM.tileSize) + (tpTarget % mapRenderer.gridSize) * (GM.tileSize)) * GM.sizeMultiplier, (mapRenderer.beginning_y - (int)(tpTarget / mapRenderer.gridSize) * ((GM.tileSize * GM.heightProportion))) * GM.sizeMultiplier, transform.position.z);
            }

            spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180) * (-10) + 20;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = ((int)target.position.y + 180) * (-10) + 19;
        }




        // The unit jumps there directly, so target and position match and Update starts no slide.
        gameObject.transform.position = target.position;


        // x and y come from the index: with gridSize 9, tpTarget 31 gives column 4, row 3.
        myHex = tpTarget;
        x = myHex % mapRenderer.gridSize;
        y = (int)(myHex / mapRenderer.gridSize);


        anim.Play(primalName + "_Teleport2");

    }

    public void TeleportToOver()
    {
        // Ends facing front and hands control back as after a walk.
        anim.Play(primalName + "_IdleF");
        levelManager.Moved(false);

        GM.cannotAlterACtion = false;

        StartPulse();

    }

    public void GetHit(int dmg, string type)
    {

        // Remembers the facing of the current idle so EndOfHit can return to it.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleB"))
        {
            dir = 1;
        }

        if (anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleF"))
        {
            dir = 2;
        }
        if (anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleS"))
        {
            dir = 3;
        }

        // The listed bosses flash their limbs in BossGetsHit, AX_Mechataur has its own hit
        // animation and every other unit shares Primal_GetHit.
        if (primalName == "AX_Mechataur")
        {
            anim.Play("AX_Mechataur_GetHit");
            //Mechataur
        }
        else if (primalName == "AW_NatureBoss")
        {
            StartCoroutine(BossGetsHit());
            //nature boss
        }
        else if (primalName == "AG_Inferia")
        {
            StartCoroutine(BossGetsHit());
        }
        else if (primalName == "AF_Abs")
        {
            StartCoroutine(BossGetsHit());
        }
        else if (primalName == "AE_CatusH")
        {
            StartCoroutine(BossGetsHit());
        }
        else if (primalName == "AD_CatusT")
        {
            StartCoroutine(BossGetsHit());
        }
        else if (primalName == "AC_Maestitia")
        {
            StartCoroutine(BossGetsHit());
        }
        else
        {
            anim.Play("Primal_GetHit");
        }

        // Integer halving: with maxhp 25 the limit is 12, so 12 health still counts as over half.
        if (currenthp >= (int)(maxhp/2))
        {
            hpWasOverHalf = true;
        }
        else
        {
            hpWasOverHalf = false;
        }

        // Shields take the hit first. Damage below shields only reduces them; otherwise the rest
        // goes to health and shields empty, e.g. 5 shields and 12 damage cost 7 health. Death is
        // not handled here but in MatNorm.
        if (dmg < shields)
        {
            shields -= dmg;
            shieldBarObj.SetActive(true);
            shieldBar.SetHealth(shields);
        }
        else
        {
            currenthp -= (dmg - shields);
            shields = 0;
            shieldBarObj.SetActive(false);
            shieldBar.SetHealth(shields);
        }

        // Creates the health bar on first use if InitializeHpBar never ran.
        if (hpBar != null)
        {
            hpBar.SetHealth(currenthp);
        }
        else
        {
            hpBar = hpBarObj.GetComponent<HpBar>();
            hpBar.SetMaxHealth(maxhp);
            hpBar.SetHealth(currenthp);
        }

        // When this hit takes a team 0 unit below half with protection blood, token slot 5 goes
        // from -1 to 0, or is set to 1 from any other value.
        if(currenthp < maxhp / 2 && hpWasOverHalf && levelManager.buffsManager.protectionBlood && team == 0)
        {
            foreach (primalOnBoard item in levelManager.primalsOnBoardList)
            {
                if (item.primalNumber == primalNumber)
                {   
                     if(item.tokens[5] == -1)
                    {
                        item.tokens[5] = 0;
                    }
                     else
                    {
                        item.tokens[5] = 1;
                    }
                }
            }
        }

        // Shows the full damage, including the part shields absorbed.
        StartCoroutine(ShowDamageValue(false, dmg));

        if (dmg >= 100 && team == 1)
        {
            OptionsManager.instance.AddAchievement(EAchievements.Deal100DamageorMoreWithaSingleAttack);
        }
    }

    IEnumerator BossGetsHit()
    {
        Debug.Log("Boss hit");
        // Every boss limb turns white for 0.15 s with the hit sound, then returns to default, and
        // MatNorm settles health and death.
        foreach (SpriteRenderer limb in bossLimbs)
        {
            limb.material = whiteMat;
        }
        PlaySound(soundType.gethit);
        yield return new WaitForSeconds(0.15f);
        foreach (SpriteRenderer limb in bossLimbs)
        {
            limb.material = defaultMat;
        }
        MatNorm();
    }

    public void MatWhite()
    {
        AudioManager.instance.PlaySound("hit_1");
        // Plays the hit sound and turns the sprite white.
        currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = whiteMat;
    }

    public void MatHighlight()
    {
        // Only a unit that is not pulsing gets the white highlight, so a running outline is not
        // replaced.
        if (!pulsing)
        {
            wasPulsingBeforeHighlight = false;
            currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = whiteMat; //dull highlight from Attack Button
        }
    }

    public void MatReturn()
    {
        // Either resumes the pulse or puts back the default material.
        if (wasPulsingBeforeHighlight)
        {
            StartPulse();//continue the forever pulse AND outline
            wasPulsingBeforeHighlight = false;
        }
        else
        {
            currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;
        }
    }

    public void MatNorm()
    {
        currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = defaultMat;

        // Revive: in story play with heroChosen 2, once per GM.reviveTriggered, a dying team 0
        // unit is set to 1 health and gets an anShield child; the death check below then no longer
        // applies.
        if (currenthp <= 0 && GM.playingStory && GM.key_Data.heroChosen == 2 && !GM.reviveTriggered && team == 0) //unbreakable with 1hp/shield only once
        {
            GM.reviveTriggered = true;
            currenthp = 1;

            if (hpBar != null)
            {
                hpBar.SetHealth(currenthp);
            }

            Instantiate(anShield, transform, false);
            AudioManager.instance.PlaySound("shine_1");
        }

        // Death: a fire death also ends the attack and sets GM.diedToFire, and a unit already dead
        // only releases the counters.
        if (currenthp <= 0)
        {
            if (GM.calculatingFire) //last primal that has moved was on fire - ends the attack
            {
                levelManager.attackEndCondition1 = true;
                GM.diedToFire = true;
                GM.diedToFire2 = true;
                StopPulse();
            }

            if (isDead)
            {
                GM.numberOfPrimalsCalculating2--;
                GM.numberOfPrimalsCalculating3--;
            }
            else
            {
                isDead = true;
                levelManager.SomeoneDied(primalNumber);
                GM.someoneDied = true;
                StartCoroutine(DissolvePrimal());
            }
            
        }

        else
        {
            // Survived: counters released, and the turn continues with a pulse during fire
            // calculation or with levelManager.Attacked otherwise.
            GM.numberOfPrimalsCalculating2--;
            GM.numberOfPrimalsCalculating3--;

            if (GM.calculatingFire) //last primal that has moved was on fire - ends the attack
            {
                StartPulse();
            }
            else
            {
                levelManager.Attacked();
            }
        }

        // Returns to idle in every case.
        EndOfHit();
    }

    public IEnumerator DissolvePrimal()
    {
        // Hides all bars first.
        hpBarObj.SetActive(false);
        shieldBarObj.SetActive(false);
        hpBarBack.SetActive(false);

        if (GM.key_Data.cameraMovement && !willFallOffMap) //so that we don't focus on the killed monster twice - once here, then in FallingOffMapa loop
        {
            levelManager.cameraMov.Follow(transform, levelManager.deathZoom, levelManager.deathLerpSpeed);
        }

        // Bosses play their death animation for 2.5 s after a 0.5 s pause, release counter 3 and
        // report, but are not destroyed or cleared from the grid in this coroutine.
        if (boss)
        {
            yield return new WaitForSeconds(0.5f);
            anim.Play(primalName + "_Death");
            yield return new WaitForSeconds(2.5f);

            GM.numberOfPrimalsCalculating3--;
            levelManager.Attacked();

            yield break;
            
        }

        

        // The shadow goes before the dissolve.
        shadow.GetComponent<SpriteRenderer>().enabled = false;
        shadow.SetActive(false);
        previousGMSpeed = GM.gameSpeed;
        

        // Unless falling, shows the hit mark and a white flash with the game frozen: GM.gameSpeed
        // goes to 0 unless GM.slowed is already set.
        if (!willFallOffMap)
        {
            hitMark.SetActive(true);

            currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = whiteMat;

            if (!GM.slowed)
            {
                GM.gameSpeed = 0f;
            }

            hitMark.GetComponent<Animator>().speed = GM.gameSpeed;

            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.1f);

        // After the flash the game runs at half the saved speed until the end of this coroutine,
        // which doubles it back while GM.slowed is set: speed 1 becomes 0, then 0.5, then 1.
        if (!GM.slowed && previousGMSpeed > 0)
        {
            GM.gameSpeed = previousGMSpeed/2;
            GM.slowed = true;
        }
        hitMark.GetComponent<Animator>().speed = GM.gameSpeed;

        fade2 = 1;
        currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = dissolveMat; 
        PlaySound(soundType.die);

        // The dissolve shader's _Fade runs from 1 to 0, and the material is reapplied if something
        // else swapped it. At GM.gameSpeed 0.5 and dissolveTick 0.01 this takes 200 waits.
        while (fade2 > 0)
        {
            if (currentMat != dissolveMat)
            {
                currentMat = spriteControllerObj.GetComponent<SpriteRenderer>().material = dissolveMat;
            }

            fade2 -= dissolveTick * GM.gameSpeed;
            if (fade2 < 0)
                fade2 = 0;
            currentMat.SetFloat("_Fade", fade2);

            yield return new WaitForSeconds(0.01f);
        }

        // The freed cell is left alone when the stored coordinates are off the array.
        if ((y * mapRenderer.gridSize + x + 1 > mapRenderer.blockArray.Length || y * mapRenderer.gridSize + x < 0)) //we only set the ground underneath the primal to become default when it has not fallen into the void
        {

        }
        else
        {
            // On a normal death the cell returns to high ground or plain by elevation; after a
            // water or void fall it becomes water or empty again, counting the push achievement
            // for team 1 in story play or for any side outside it. A bossOverride cell is left as
            // it is.
            if (iDiedToFall == diedToFall.no)
            {
                if (elevated) //died on the high ground
                {
                    mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.highground;
                    mapRenderer.TellTileItsNotTaken(myHex);
                }
                else //didn't die in the water
                {
                    mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.plain;
                    mapRenderer.TellTileItsNotTaken(myHex);
                }
            }
            else if (iDiedToFall == diedToFall.water)
            {
                mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.water;
                mapRenderer.TellTileItsNotTaken(myHex);

                if (GM.playingStory && team == 1 || !GM.playingStory)
                {
                    OptionsManager.instance.AddAchievement(EAchievements.PushanEnemytotheWater);
                }
            }
            else if (iDiedToFall == diedToFall.empty)
            {
                mapRenderer.blockArray[y * mapRenderer.gridSize + x] = hexType.empty;
                mapRenderer.TellTileItsNotTaken(myHex);

                if (GM.playingStory && team == 1 || !GM.playingStory)
                {
                    OptionsManager.instance.AddAchievement(EAchievements.PushanEnemyoftheMap);
                }
            }
            else //bossOverride - we have already resettled the primal
            {

            }
        }

        // Releases counter 3, reports to levelManager, restores the game speed if it was halved
        // and destroys the unit.
        GM.numberOfPrimalsCalculating3--;
        levelManager.Attacked();

        if (GM.slowed)
        {
            GM.gameSpeed = GM.gameSpeed * 2;
            GM.slowed = false;
        }

        Destroy(gameObject);

    }

    public void EndOfHit()
    {
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleS") || !anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleF") || !anim.GetCurrentAnimatorStateInfo(0).IsName(primalName + "_IdleB"))
        {
            // Plays the idle for the facing recorded in dir.
            if (dir == 1)
            {
                anim.Play(primalName + "_IdleB");
            }
            if (dir == 2)
            {
                anim.Play(primalName + "_IdleF");
            }
            if (dir == 3)
            {
                anim.Play(primalName + "_IdleS");
            }
        }
    }

    IEnumerator ShowDamageValue(bool isShield, int value)
    {
        if (value == 0) //avoid the input of floating bonuses such as inflame and so on
            yield break;

        else if (damageValueStarted)
        {
            // A display already running is told to stop at its fade stage; both share
            // damageValueObj, so the new text replaces the old at once.
            damageValueOverride = true;
        }
        else
        {
            damageValueStarted = true;
        }

        damageValueObj.SetActive(true);

        // Starts at local y 24.5 and rises 3 per 0.05 s, clamped at 35: 27.5, 30.5, 33.5, then 35,
        // four steps.
        damageValueObj.GetComponent<RectTransform>().localPosition = new Vector3(0, 24.5f, 0);

        damageValueObj.GetComponent<TextMeshProUGUI>().text = value.ToString();

        // The number's x scale follows the unit's facing.
        if(gameObject.transform.localScale.x < 0)
        {
            damageValueObj.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            damageValueObj.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }

        if (isShield == false)
        {
            damageValueObj.GetComponent<TextMeshProUGUI>().color = new Color32(217, 70, 53, 255); //red for damage

            while (damageValueObj.GetComponent<RectTransform>().localPosition.y < 35)
            {
                RectTransform temp = damageValueObj.GetComponent<RectTransform>();

                temp.localPosition = temp.localPosition + new Vector3(0, 3.0f, 0);

                if (damageValueObj.GetComponent<RectTransform>().localPosition.y > 35)
                {
                    damageValueObj.GetComponent<RectTransform>().localPosition = new Vector3(0, 35, 0);
                }

                yield return new WaitForSeconds(0.05f);
            }

        }
        else
        {
            damageValueObj.GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, 255); //white for shield

            while (damageValueObj.GetComponent<RectTransform>().localPosition.y < 35)
            {
                RectTransform temp = damageValueObj.GetComponent<RectTransform>();

                temp.localPosition = temp.localPosition + new Vector3(0, 3.0f, 0);

                if (damageValueObj.GetComponent<RectTransform>().localPosition.y > 35)
                {
                    damageValueObj.GetComponent<RectTransform>().localPosition = new Vector3(0, 35, 0);
                }

                yield return new WaitForSeconds(0.05f);
            }
        }

        // Holds 0.5 s, then fades: alpha rises by 20 * (int)GM.gameSpeed every 0.05 s and the
        // colour alpha is 255 minus it, so at speed 1 the fade takes 13 steps (0 to 240, then 260
        // ends it).
        yield return new WaitForSeconds(0.5f);

        alpha = 0;
        while (alpha < 255)
        {
            // Exits without hiding the object when a newer display took over, leaving
            // damageValueStarted set for that one.
            if (damageValueOverride)
            {
                alpha = 0;
                damageValueOverride = false;
                yield break;
            }

            if (alpha > 255)
                alpha = 255;

            if (!isShield)
            {
                damageValueObj.GetComponent<TextMeshProUGUI>().color = new Color32(217, 70, 53, (byte)(255 - alpha)); //red for damage
            }
            else
            {
                damageValueObj.GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, (byte)(255 - alpha)); //white for shield
            }

            yield return new WaitForSeconds(0.05f);

            alpha += 20 * (int)GM.gameSpeed;

            if (damageValueOverride)
            {
                alpha = 0;
                damageValueOverride = false;
                yield break;
            }
        }

        // Resets position, hides the number and frees the slot for the next display.
        damageValueObj.GetComponent<RectTransform>().localPosition = new Vector3(0, 24.5f, 0);

        damageValueObj.SetActive(false);

        damageValueStarted = false;

    }

    void CalculateDir(int x1, int y1, int x2, int y2) //(x1,y1) current, (x2,y2) next
    {
        // finY is 1 when the second row index is smaller (upward), -1 when larger, 0 when equal.
        // finX is the sign of the column change; for the same column the row parity decides, since
        // odd rows sit half a tile right: from an even row it is 1, from an odd row -1. E.g. (3,2)
        // to (3,1) gives finX 1, finY 1.
        finY = 0;
        finX = 0;

        if (y1 == y2) //medium height
        {
            finY = 0;
        }

        if (y1 > y2) //moving up
        {
            finY = 1;
        }

        if (y1 < y2) //moving down
        {
            finY = -1;
        }

        if (x1 > x2)
        {
            finX = -1;
        }

        if (x1 < x2)
        {
            finX = 1;
        }

        if (x1 == x2)
        {
            if (y1 % 2 == 0) //left
            {
                finX = 1;
            }
            else //right
            {
                finX = -1;
            }
        }
    }

    public void ToggleTokensView(int[] tokens, bool turnOn)
    {
        // Shows the given tokens, or hides the view by passing null.
        if (turnOn)
        {
            tokenHandler.UpdateTokenVisuals(true, tokens);
        }
        else
        {
            tokenHandler.UpdateTokenVisuals(false, null);
        }

    }

    public void PlaySound(soundType type)
    {
        // Finds the first sounds entry whose s_type matches and plays its s_name through
        // AudioManager.
        AudioManager.instance.PlaySound(System.Array.Find(sounds, item => item.s_type == type).s_name);
    }
    public void StopSound(soundType type)
    {
        // Stops the sound found the same way.
        AudioManager.instance.StopSound(System.Array.Find(sounds, item => item.s_type == type).s_name);
    }
}
