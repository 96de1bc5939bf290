/*
 * Runs one tile of a hex board: it keeps the tile's kind as a string in type, keeps the kind to
 * fall back to in oldType, and copies terrain changes into MapRenderer's blockArray and hexArray
 * at index hexId. Spawn must run first because it caches mapRenderer, mapRendererObj and the
 * number text that later calls use. When an ability is being aimed, ShowHex sets inRange and
 * correctType. HoverStart then draws the hover icon and, for area abilities, TriggerOverride goes
 * through every tile under gridParent and calls HoverOverride or HoverEnd on it. HideHex and
 * HoverEnd undo this, and Click passes the id to LevelManager only after a valid hover.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class hexScript : MonoBehaviour
{
    /// <summary>
    /// Index into blockArray and hexArray; CalculateDir splits it into column hexId % gridSize and
    /// row hexId / gridSize.
    /// </summary>
    public int hexId;
    /// <summary>
    /// Base sorting order set by Sort; the overlays are layered at fixed offsets from it.
    /// </summary>
    public int sorting;
    /// <summary>
    /// Compared as case-sensitive literals such as "Plain", "Rock", "Water", "Stone", "Empty",
    /// "Taken", "Block" and "bossOverride"; any other spelling matches none of the branches below.
    /// </summary>
    public string type;
    public bool isElevated;
    /// <summary>
    /// -1 means nothing stands here, and CreateBlockade sets 2 for a bush. SwapToOldType sets 1 on
    /// hexes listed in a boss override list. ShowHex and HoverOverride compare this value with the
    /// acting team.
    /// </summary>
    public int takenByTeam = -1;
    public bool isIce;
    public Canvas myCanvas;
    /// <summary>
    /// Fetched in Spawn and CreateHex; SwapText and HideText use it without fetching it again.
    /// </summary>
    TextMeshProUGUI mytext;
    
    public GameObject textObj;
    public GameObject buttonObj;
    public GameObject highlightObj;
    public GameObject highlightObj3;
    public GameObject highlightObj4;
    /// <summary>
    /// Filled in by Sort or ShowHex; HideHex uses highlight4 without fetching it again.
    /// </summary>
    SpriteRenderer highlight4;
    SpriteRenderer highlight3;
    Image highlight;
    Image theButton;
    /// <summary>
    /// The three enemyDist markers are layered by Sort, raised or lowered with the tile by
    /// ChangeHighground, and switched on and off by ShowHex, HideHex and HideAdditionalDist.
    /// </summary>
    public GameObject enemyDist;
    public GameObject enemyDist2;
    public GameObject enemyDist3;
    public GameObject waterfallObj;
    public GameObject waterAnimObj;
    MapRenderer mapRenderer;
    GameObject mapRendererObj;
    /// <summary>
    /// Output of CalculateDir; callers read it right after each call, so each new call overwrites
    /// the previous direction.
    /// </summary>
    int finY;
    int finX;
    int x1;
    int x2;
    int y1;
    int y2;
    /// <summary>
    /// Walking state of a Line spell in TriggerOverride: the direction to keep and the last tile
    /// added.
    /// </summary>
    int refrenceX;
    int refrenceY;
    int lastCheckedId;
    /// <summary>
    /// Created on the first Line hover and cleared on later ones, so one list is reused across
    /// hovers.
    /// </summary>
    List<int> hexesToOverride;
    bool overrode;
    public GameObject hex;

    GameObject newHex;

    Transform primalsParent;
    /// <summary>
    /// Set by TriggerOverride so that HoverEnd knows it must run TriggerClear on the other tiles.
    /// </summary>
    bool overrideTriggered;
    /// <summary>
    /// Set when ShowHex turned on the enemyDist markers; HideAdditionalDist only acts while it is
    /// true.
    /// </summary>
    bool showingEnemyDist;

    public Material lavaMat;
    public Material baseMat;

    /// <summary>
    /// Click acts only while this is true; only valid hovers and TriggerOverride set it.
    /// </summary>
    bool hoverHexIdValid;
    /// <summary>
    /// Raised by ShowHex or ShowHexPrimalPlacement and lowered by HideHex. Together with
    /// correctType it decides whether HoverStart draws the normal icon or the "D" icon.
    /// </summary>
    bool inRange;
    bool correctType;
    /// <summary>
    /// Team passed to the last ShowHex; HideHex resets it to -1, and Click checks it against 0
    /// while the AI is playing.
    /// </summary>
    int currentTeam;
    Vector3 newPos;
    /// <summary>
    /// Alpha bytes from 0 to 255 used when the overlays are shown; 0 would keep them invisible.
    /// </summary>
    public byte highlight3Opacity;
    public byte highlight4Opacity;
    /// <summary>
    /// Kind that SwapToOldType and PluckBush put back. Spawn never stores "Taken" or "Block" here.
    /// </summary>
    public string oldType;
    /// <summary>
    /// Ability from the last ShowHex; HideHex clears it, and HoverStart falls back to
    /// LevelManager's current ability when it is null.
    /// </summary>
    public ability currentAbility;
    /// <summary>
    /// Tiles inside the last area override, including this one; HideHex ends their hover and then
    /// empties the list.
    /// </summary>
    List<Transform> hexChildren = new List<Transform>();
    bool smallIndicatorDoubleShow;
    MovePrimal primal;
    Blockade block;
    LevelManager levelManager;

    /// <summary>
    /// This function is called when a hex is spawned above water, swaps the type of the hex towards the given one.
    /// </summary>

    public void Spawn(int id, string newType, bool isLava)
    {

        // Finds the scene object tagged "levelManager" and keeps its MapRenderer; most methods
        // below use mapRenderer without a null check.
        mapRendererObj = GameObject.FindWithTag("levelManager");
        mapRenderer = mapRendererObj.GetComponent<MapRenderer>();
        myCanvas.worldCamera = GameObject.FindWithTag("ArenaCamera").GetComponent<Camera>();
        hexId = id;
        type = newType;
        // An occupied or bush-covered tile records "Plain" as what it falls back to, so restoring
        // it never brings back an occupant state.
        if (type == "Taken" || type == "Block")
        {
            oldType = "Plain";
        }
        else
        {
            oldType = type;
        }
        mytext = textObj.GetComponent<TextMeshProUGUI>();
        mytext.text = id.ToString();
        theButton = buttonObj.GetComponent<Image>();
        // With this threshold, clicks count only where the button image alpha is at least 0.6, so
        // the transparent corners of a hex don't catch clicks.
        theButton.alphaHitTestMinimumThreshold = .6f;
        inRange = false;
        // An Empty tile keeps its object but shows no number and a fully transparent sprite;
        // CreateHex later makes it opaque again.
        if (newType == "Empty")
        {
            mytext.text = "";
            GetComponent<SpriteRenderer>().color = new Color32(0, 0, 0, 0);
        }
        if (newType == "Water")
        {
            waterfallObj.SetActive(true);
            waterAnimObj.SetActive(true);
            // The animation state is chosen from the liquid sprite variant already assigned; any
            // other sprite name leaves the Animator as it is.
            if (this.gameObject.GetComponent<SpriteRenderer>().sprite.name == "hex_jungle_liquid")
            {
                waterAnimObj.GetComponent<Animator>().Play("waterMain");
            }
            else if (this.gameObject.GetComponent<SpriteRenderer>().sprite.name == "hex_jungle_liquidR")
            {
                waterAnimObj.GetComponent<Animator>().Play("waterRight");
            }
            else if (this.gameObject.GetComponent<SpriteRenderer>().sprite.name == "hex_jungle_liquidL")
            {
                waterAnimObj.GetComponent<Animator>().Play("waterLeft");
            }

            else if (this.gameObject.GetComponent<SpriteRenderer>().sprite.name == "hex_jungle_liquidT")
            {
                waterAnimObj.GetComponent<Animator>().Play("waterTop");
            }
            // On the left half of the board the water animation is mirrored horizontally and moved
            // 38.5 units right to make up for the flip.
            if (this.gameObject.transform.position.x < 0)
            {
                waterAnimObj.transform.localScale = new Vector3(-1,1,1);
                newPos = new Vector3(waterAnimObj.transform.position.x + 38.5f, waterAnimObj.transform.position.y, waterAnimObj.transform.position.z);
                waterAnimObj.transform.position = newPos;
            }
            // The children are collected first and their order is set in a second loop. The order
            // is ((int)y + 180) * -10 - (int)x: y = 20, x = 5 gives 200 * -10 - 5 = -2005, so
            // higher rows draw behind lower ones.
            List<GameObject> toDestroy = new List<GameObject>();
            foreach (Transform child in waterfallObj.transform)
            {
                toDestroy.Add(child.gameObject);
            }
            foreach (GameObject obj in toDestroy)
            {
                obj.GetComponent<SpriteRenderer>().sortingOrder = ((int)this.transform.position.y+180)*-10 -  (int)this.transform.position.x;
            }
        }
        else
        {
            
            waterfallObj.SetActive(false);
            waterAnimObj.SetActive(false);
        }
        // ChangeHighground reads isElevated to decide whether to lower or raise, so a Rock tile
        // starts out elevated.
        if (newType == "Rock" )
        {

            isElevated = true;
            
        }
        if (!GM.showHexNumbers)
        {
            // Hides the number by making it transparent; the text is still set and
            // HideText/SwapText change only this alpha.
            mytext.color = new Color32(0, 0, 0, 0);
        }
        // Kept from MapRenderer at spawn time.
        primalsParent = mapRenderer.primalsParent;
    }
    /// <summary>
    /// Sets the sorting order of the hex and its overlays.
    /// </summary>
    public void Sort(int order)
    {
        // Order 100 gives the water animation 99, highlight3 100, highlight4 101, enemyDist and
        // enemyDist3 102, enemyDist2 103 and the canvas 140. This also fills in the cached
        // highlight renderers.
        sorting = order;
        waterAnimObj.GetComponent<SpriteRenderer>().sortingOrder = sorting - 1;
        highlight3 = highlightObj3.GetComponent<SpriteRenderer>();
        highlight3.sortingOrder = sorting;
        highlight4 = highlightObj4.GetComponent<SpriteRenderer>();
        highlight4.sortingOrder = sorting + 1;
        enemyDist.GetComponent<SpriteRenderer>().sortingOrder = sorting + 2;
        enemyDist3.GetComponent<SpriteRenderer>().sortingOrder = sorting + 2;
        enemyDist2.GetComponent<SpriteRenderer>().sortingOrder = sorting + 3;
        myCanvas.sortingOrder = sorting + 40;
    }
    /// <summary>
    /// This function is called if above liquid hex type will be changed to taken by some effect, or to restore to old state.
    /// </summary>
    public void SwapToOldType()
    {
        // Only Empty and Water write blockArray here; any other restored kind leaves blockArray as
        // it was.
        type = oldType;
        
        if (type == "Empty")
        {
            mapRenderer.blockArray[hexId] = hexType.empty;
        }
        if (type == "Water")
        {
            mapRenderer.blockArray[hexId] = hexType.water;
        }
        
        // Each boss that is on the field and lists this hex in its override list makes the tile
        // count as team 1 again. Otherwise takenByTeam is left unchanged.
        if (GM.mechataurOnField)
        {
            if(GM.mechataurOverrodeHexes.Contains(hexId))
            {
                takenByTeam = 1;
            }
        }
        if (GM.hortensiusOnField)
        {
            if (GM.hortensiusOverrodeHexes.Contains(hexId))
            {
                takenByTeam = 1;
            }
        }
        if (GM.inferiaOnField)
        {
            if (GM.inferiaOverrodeHexes.Contains(hexId))
            {
                takenByTeam = 1;
            }
        }
        if (GM.absOnField)
        {
            if (GM.absOverrodeHexes.Contains(hexId))
            {
                takenByTeam = 1;
            }
        }
        if (GM.catusOnField)
        {
            // The tail list is checked first: a tail hex becomes team 1 only while GM.tailAlive,
            // and then the main catus list is not checked for it.
            if (GM.catusOverrodeHexesTail.Contains(hexId))
            {
                if (GM.tailAlive)
                {
                    takenByTeam = 1;
                }
            }
            else if (GM.catusOverrodeHexes.Contains(hexId))
            {
                takenByTeam = 1;
            }
        }
        if (GM.maestitiaOnField)
        {
            if (GM.maestitiaOverrodeHexes.Contains(hexId))
            {
                takenByTeam = 1;
            }
        }
    }
    /// <summary>
    /// This function is called when a tail is destroyed while covering a hex, as such returns the hex to an empty state.
    /// </summary>
    public void ScrapTail()
    {
        // Frees the tile completely: it becomes Empty, falls back to Plain, has no team and is
        // empty in blockArray; hexArray is not written.
        type = "Empty";
        oldType = "Plain";
        takenByTeam = -1;
        mapRenderer.blockArray[hexId] = hexType.empty;
    }
    ///<summary>
    /// Turns an elevated or water hex into ice.
    ///</summary>
    public void ChangeToIce(bool freezeOverride)
    {
        // Elevated, Stone and Empty tiles never freeze. Occupied and bush tiles freeze only when
        // freezeOverride is true, and a tile in any active boss override list never freezes.
        if (isElevated)
        {
            return;
        }
        if (type == "Stone")
        {
            return;
        }
        if (type == "Empty")
        {
            return;
        }
        if (!freezeOverride)
        {
            if (type == "Taken")
            {
                return;
            }
            if (type == "Block")
            {
                return;
            }
        }
        if (GM.mechataurOnField)
        {
            if (GM.mechataurOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        if (GM.hortensiusOnField)
        {
            if (GM.hortensiusOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        if (GM.inferiaOnField)
        {
            if (GM.inferiaOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        if (GM.absOnField)
        {
            if (GM.absOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        if (GM.catusOnField)
        {
            if (GM.catusOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        if (GM.maestitiaOnField)
        {
            if (GM.maestitiaOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        // Puts on the ice sprite and stops the water animation before the kind is rewritten.
        GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_icecave_ice");
        waterAnimObj.SetActive(false);

        // An occupied or bush tile keeps its type, but its oldType becomes Plain, so it turns into
        // plain ice once the occupant leaves.
        if (type != "Taken" && type != "Block")
        {
            type = "Plain";
            mapRenderer.blockArray[hexId] = hexType.plain;
        }
        oldType = "Plain";
        isIce = true;
        // A waterfall that is showing switches to the frozen waterfall animation instead of being
        // hidden.
        if (waterfallObj.activeSelf)
        {
            waterfallObj.GetComponent<Animator>().Play("Hex_icecave_Waterfall");
        }
        

    }
    /// <summary>
    /// Frees a frozen plain or water hex from ice.
    ///</summary>
    public void Defrost(string biomName)
    {
        // The int overload of Random.Range excludes 4, so one of three variants is loaded, e.g.
        // "hex_jungle_mainE2". blockArray and hexArray are not written here.
        GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_" + biomName + "_mainE"+ Random.Range(1, 4));
        if (type != "Taken" && type != "Block")
        {
            type = "Plain";            
        }
        oldType = "Plain";
        isIce = false;
    }
    /// <summary>
    /// Toggle the elevation of a landscape hex, can turn a stone or a rock into the other.
    ///</summary>
    public void ChangeHighground(string biomName)
    {
        // Empty, Water and Stone tiles can't change height, and neither can any tile held in an
        // active boss override list.
        if (type == "Empty" || type == "Water"|| type == "Stone")
        {
            return;
        }
        if (GM.mechataurOnField)
        {
            if (GM.mechataurOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        if (GM.hortensiusOnField)
        {
            if (GM.hortensiusOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        if (GM.inferiaOnField)
        {
            if (GM.inferiaOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        if (GM.absOnField)
        {
            if (GM.absOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        if (GM.catusOnField)
        {
            if (GM.catusOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        if (GM.maestitiaOnField)
        {
            if (GM.maestitiaOverrodeHexes.Contains(hexId))
            {
                return;
            }
        }
        // LevelManager is looked up on the same object as MapRenderer; its primal and blockade
        // lists are searched below.
        levelManager = mapRenderer.GetComponent<LevelManager>();
        if(isElevated)
        {
            // Lowering branch. The canvas, highlight and overlay moves here exactly undo the
            // raising branch (-12 and -10 against +12 and +10), so repeated toggles bring the
            // overlays back to where they started.
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_"+biomName+"_mainE"+Random.Range(1,4));
            isElevated = false;
            myCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(40,40);
            myCanvas.GetComponent<RectTransform>().localPosition = new Vector3(19.2f, 10.75f,0f);
            highlightObj.GetComponent<RectTransform>().localPosition = new Vector3(0f, -22f, 0f);
            enemyDist.GetComponent<Transform>().position = enemyDist.GetComponent<Transform>().position - new Vector3(0f, 12, 0f);
            enemyDist2.GetComponent<Transform>().position = enemyDist2.GetComponent<Transform>().position - new Vector3(0f, 12, 0f);
            enemyDist3.GetComponent<Transform>().position = enemyDist3.GetComponent<Transform>().position - new Vector3(0f, 12, 0f);
            highlightObj3.GetComponent<Transform>().position = highlightObj3.GetComponent<Transform>().position - new Vector3(0f, 10, 0f);
            highlightObj4.GetComponent<Transform>().position = highlightObj4.GetComponent<Transform>().position - new Vector3(0f, 10, 0f);

            // On an occupied tile both arrays become primal and the fallback becomes Plain. The
            // last primal whose myHex equals this hex is moved down by GM.tileSize*5/20 and its
            // sprite and shadow order drop by 20.
            if (type == "Taken")
            {
                mapRenderer.blockArray[hexId] = hexType.primal;
                mapRenderer.hexArray[hexId] = hexType.primal;
                oldType = "Plain";
                primal = null;
                foreach(primalOnBoard primalOnBoard in levelManager.primalsOnBoardList)
                {
                    if (primalOnBoard.primalObj.GetComponent<MovePrimal>().myHex == hexId)
                    {
                        primal = primalOnBoard.primalObj.GetComponent<MovePrimal>();
                    }
                }
                // With no matching primal the method returns here, so isIce is not reset on this
                // path.
                if(primal == null)
                {
                    return;
                }
                primal.elevated = false;
                primal.transform.position = new Vector3(primal.transform.position.x, primal.transform.position.y - GM.tileSize *5/20, 1f);
                primal.spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder -= 20;
                primal.shadow.GetComponent<SpriteRenderer>().sortingOrder -= 20;
            }
            else if (type == "Block")
            {
                mapRenderer.blockArray[hexId] = hexType.primal;
                mapRenderer.hexArray[hexId] = hexType.primal;
                oldType = "Plain";
                block = null;
                foreach (blockadeOnBoard blockadeOnBoard in levelManager.blockadesOnBoardList)
                {
                    if (blockadeOnBoard.blockadeObj.GetComponent<Blockade>().myHex == hexId)
                    {
                        block = blockadeOnBoard.blockadeObj.GetComponent<Blockade>();
                    }
                }
                if (block == null)
                {
                    return;
                }
                block.transform.position = new Vector3(block.transform.position.x, block.transform.position.y - GM.tileSize * 5 / 20, 1f);
                block.spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder -= 20;
            }
            else
            {
                // A bare tile becomes Plain in both arrays and in both kind fields.
                mapRenderer.blockArray[hexId] = hexType.plain;
                mapRenderer.hexArray[hexId] = hexType.plain;
                type = "Plain";
                oldType = "Plain";
            }
        }
        else
        {
            // Raising branch: top sprite, taller 40x48 canvas, and every overlay moved up to sit
            // on the raised surface.
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_" + biomName + "_top1");
            isElevated = true;
            myCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(40,48);
            myCanvas.GetComponent<RectTransform>().localPosition = new Vector3(19.2f, 16.6f, 0f);
            highlightObj.GetComponent<RectTransform>().localPosition = new Vector3(0f, -16f, 0f);
            enemyDist.GetComponent<Transform>().position = enemyDist.GetComponent<Transform>().position + new Vector3(0f, 12, 0f);
            enemyDist2.GetComponent<Transform>().position = enemyDist2.GetComponent<Transform>().position + new Vector3(0f, 12, 0f);
            enemyDist3.GetComponent<Transform>().position = enemyDist3.GetComponent<Transform>().position + new Vector3(0f, 12, 0f);
            highlightObj3.GetComponent<Transform>().position = highlightObj3.GetComponent<Transform>().position + new Vector3(0f, 10, 0f);
            highlightObj4.GetComponent<Transform>().position = highlightObj4.GetComponent<Transform>().position + new Vector3(0f, 10, 0f);
            if (type == "Taken")
            {
                // An occupant on a raised tile is stored as primal_h, and the tile falls back to
                // Rock instead of Plain.
                mapRenderer.blockArray[hexId] = hexType.primal_h;
                mapRenderer.hexArray[hexId] = hexType.primal_h;
                oldType = "Rock";
                primal = null;
                foreach (primalOnBoard primalOnBoard in levelManager.primalsOnBoardList)
                {
                    if (primalOnBoard.primalObj.GetComponent<MovePrimal>().myHex == hexId)
                    {
                        primal = primalOnBoard.primalObj.GetComponent<MovePrimal>();
                    }
                }
                if (primal == null)
                {
                    return;
                }
                primal.elevated = true;
                // For example, if GM.tileSize were 40, this moves the primal up by 40*5/20 = 10
                // units.
                primal.transform.position = new Vector3(primal.transform.position.x, primal.transform.position.y + GM.tileSize * 5 / 20, 1f);
                primal.spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder += 20;
                primal.shadow.GetComponent<SpriteRenderer>().sortingOrder += 20;
            }
            else if (type == "Block")
            {
                mapRenderer.blockArray[hexId] = hexType.primal_h;
                mapRenderer.hexArray[hexId] = hexType.primal_h;
                oldType = "Rock";
                block = null;
                foreach (blockadeOnBoard blockadeOnBoard in levelManager.blockadesOnBoardList)
                {
                    if (blockadeOnBoard.blockadeObj.GetComponent<Blockade>().myHex == hexId)
                    {
                        block = blockadeOnBoard.blockadeObj.GetComponent<Blockade>();
                    }
                }
                if (block == null)
                {
                    return;
                }
                block.transform.position = new Vector3(block.transform.position.x, block.transform.position.y + GM.tileSize * 5 / 20, 1f);
                block.spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder += 20;
            }
            else
            {
                // A bare raised tile becomes highground in both arrays and Rock in both kind
                // fields.
                mapRenderer.blockArray[hexId] = hexType.highground;
                mapRenderer.hexArray[hexId] = hexType.highground;
                type = "Rock";
                oldType = "Rock";
            }
        }
        // A height change always swaps the sprite, so the tile no longer counts as ice.
        isIce = false;
    }
    /// <summary>
    /// Removes a bush from a given hex, leaving it empty.
    ///</summary>
    public void PluckBush()
    {
        // Only bush tiles can be plucked; every other kind returns at once.
        if (type != "Block")
        {
            return;
        }

        // The tile goes back to what it was before the bush, as stored by CreateBlockade.
        type = oldType;
        // Both GM counters go up by one before the dissolve coroutine starts.
        GM.numberOfPrimalsCalculating3 = GM.numberOfPrimalsCalculating3 + 1;
        GM.numberOfPrimalsCalculating2 = GM.numberOfPrimalsCalculating2 + 1;
        foreach (blockadeOnBoard blockadeOnBoard in mapRendererObj.GetComponent<LevelManager>().blockadesOnBoardList)
        {
            if (blockadeOnBoard.blockadeHexNumber == hexId)
            {
                // The coroutine is started on this hex's MonoBehaviour, so it runs on this object;
                // it runs for every registered blockade on this hex, not just the first one.
                StartCoroutine(blockadeOnBoard.blockadeObj.GetComponent<Blockade>().DissolvePrimal(false));
            }
        }
        // LevelManager is told about the removal after the dissolve has been started.
        mapRendererObj.GetComponent<LevelManager>().BlockadeDied(hexId);
    }

    
    
    /// <summary>
    /// Destroys a hex, making it into a void hex, with no collider, or visible animation.
    /// </summary>
    public void DestroyHex()
    {
        // A raised tile is lowered first so that its overlays and any occupant go back to ground
        // level. ChangeHighground itself skips tiles held in boss override lists.
        if(isElevated)
        {
            ChangeHighground(mapRenderer.biomName);
        }
        // Hidden by making it transparent; the object and its number canvas remain.
        GetComponent<SpriteRenderer>().color = new Color32(0, 0, 0, 0);
        // A water tile with a showing waterfall keeps the waterfall active to play its end
        // animation; in every other case both water visuals are switched off.
        if (type == "Water"&& waterfallObj.activeSelf)
        {
            waterAnimObj.SetActive(false);
            waterfallObj.GetComponent<Animator>().Play("Hex_jungle_Waterfall_End");
        }
        else
        {
            waterfallObj.SetActive(false);
            waterAnimObj.SetActive(false);
        }
        type = "Empty";
        oldType = "Empty";
        isIce = false;
        isElevated= false;
        mapRenderer.blockArray[hexId] = hexType.empty;
        mapRenderer.hexArray[hexId] = hexType.empty;


    }
    
    public void DestroyHex2()
    {
        // Switches off both water visuals unconditionally, including a waterfall that DestroyHex
        // left running for its end animation.
        waterfallObj.SetActive(false);
        waterAnimObj.SetActive(false);
    }
    /// <summary>
    /// Based on the current environment, creates a new hex from the void.
    /// </summary>
    public void CreateHex(string biomName)
    {
        
        // Picks one of three ground variants and makes the sprite opaque white again, undoing the
        // transparency set by DestroyHex or Spawn.
        GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_" + biomName + "_mainE" + Random.Range(1, 4));
        GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 255);
        type = "Plain";
        oldType = "Plain";
        isElevated = false;
        mapRenderer.blockArray[hexId] = hexType.plain;
        mapRenderer.hexArray[hexId] = hexType.plain;
        // The text component is fetched again and the number restored, since Spawn blanks it for
        // tiles that start Empty.
        mytext = textObj.GetComponent<TextMeshProUGUI>();
        mytext.text = hexId.ToString();
    }
    /// <summary>
    /// Creates a blockade over a plain hex.
    /// </summary>
    public void CreateBlockade(string biomName)
    {
        // Bushes can only be placed on Plain tiles, which also stops a second bush on the same
        // tile.
        if (type != "Plain")
        {
            return;
        }
        oldType = "Plain";
        type = "Block";
        // Team 2 marks a bush; ShowHex and HoverOverride test for 2 to decide whether blockades
        // can be targeted.
        takenByTeam = 2;
        // Placed at this tile's x and y with z 0, under MapRenderer's blockade parent.
        newHex = Instantiate(mapRenderer.blockage, new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y), Quaternion.identity, mapRenderer.blockadesParent);
        newHex.GetComponent<Blockade>().spriteControllerObj.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_" + biomName + "_bush");
        newHex.GetComponent<Blockade>().myHex = hexId;
        newHex.GetComponent<Blockade>().InitializeHpBar(mapRenderer.blockHp);
        // Uses the same row formula as the tiles plus 20: at y = 20 that is -2000 + 20 = -1980,
        // above every tile of the same row.
        newHex.GetComponent<Blockade>().spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)newHex.transform.position.y + 180) * -10 + 20;
        // Only blockArray changes; hexArray keeps the terrain underneath.
        mapRenderer.blockArray[hexId] = hexType.block;
        // Registered so that PluckBush and ChangeHighground can find this blockade by hex id.
        mapRendererObj.GetComponent<LevelManager>().blockadesOnBoardList.Add(new blockadeOnBoard(hexId, newHex, false));
    }
    
    /// <summary>
    /// Turns the step from hex1 to hex2 into (finX, finY). finY is 1 when hex2's row index is
    /// smaller, -1 when larger and 0 when equal; finX is the sign of the column change. With
    /// gridSize 10, hex1 = 23 (col 3, row 2) and hex2 = 13 (col 3, row 1) give finY = 1 and, from
    /// the parity rule, finX = 1.
    /// </summary>
    void CalculateDir(int hex1, int hex2)
    {
        x1 = hex1 % mapRenderer.gridSize;
        y1 = hex1 / mapRenderer.gridSize;
        x2 = hex2 % mapRenderer.gridSize;
        y2 = hex2 / mapRenderer.gridSize;
        finY = 0;
        finX = 0;

        if (y1 == y2)
        {
            finY = 0;
        }
        if (y1 > y2)
        {
            finY = 1;
        }
        if (y1 < y2)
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
        
        // Same column: the sign comes from the parity of hex1's row, even giving 1 and odd giving
        // -1, so finX is always 1 or -1 and never 0.
        if (x1 == x2)
        {
            if (y1 % 2 == 0)
            {
                finX = 1;
            }
            else
            {
                finX = -1;
            }
        }
       
    }
    ///<summary>
    /// This function makes the hex highlighted with respect to its state. 
    ///</summary>
    public void ShowHex(bool displayFully, ability myAbility, int team, bool walkOnHighground, bool ShowEnemyDist)
    {
        highlight3 = highlightObj3.GetComponent<SpriteRenderer>();
        highlight4 = highlightObj4.GetComponent<SpriteRenderer>();
        // Enemy-distance mode only switches on the distance markers for in-range tiles that fit
        // the target rule, then returns without touching the highlights, inRange or
        // currentAbility.
        if (ShowEnemyDist)
        {
            if (displayFully)
            {
                // Target rule: exact type match; a Ring blockade spawn on an occupied tile; Hex
                // takes any non-Empty tile; HexManipulation takes ground, water or stone;
                // LandingZone takes Rock or Plain; a walk onto Rock when high ground is allowed;
                // FromEmpty takes Empty or boss tiles; ice rules; CanBeFrozen; CanBeElevated.
                if (myAbility.t_type.value == type || (myAbility.e_hexInteraction=="spawnBlockade" && myAbility.e_spellType.value=="Ring" && type == "Taken" && myAbility.t_type.value != "FromEmpty") || (myAbility.t_type.value == "Hex" && type != "Empty") || (myAbility.t_type.value == "HexManipulation" && (type == "Rock" || type == "Plain" || type == "Water" || type == "Stone")) || (myAbility.t_type.value == "LandingZone" && (type == "Rock" || type == "Plain")) || (myAbility.e_isWalk == true && myAbility.t_type.value == "Plain" && type == "Rock" && walkOnHighground != false) || (myAbility.t_type.value == "FromEmpty" && (type == "Empty" || (type == "bossOverride" && GM.mechataurOnField != true)))|| (myAbility.t_type.value == "FromIce" && isIce == true) || (myAbility.t_type.value == "EmptyIce" && isIce == true && (type == "Rock" || type == "Plain")) || (myAbility.t_type.value == "CanBeFrozen" && (type == "Plain" || type == "Water" || (myAbility.e_spellType.value == "Ring" && myAbility.t_range == 0))) || (myAbility.t_type.value == "CanBeElevated" && type != "Empty" && type != "Water" && type != "Stone" && type != "bossOverride"))
                {
                    // The markers stay off on story turns where the AI plays team 1's acting unit,
                    // but showingEnemyDist is still set, so HideAdditionalDist can turn everything
                    // off.
                    if (!GM.playingStory || mapRenderer.levelManager.primalsOnBoardList[mapRenderer.levelManager.listPointer].team != 1 || !GM.key_Data.aiPlaying)
                    {
                        enemyDist.SetActive(true);
                        enemyDist2.SetActive(true);
                    }
                    showingEnemyDist = true;
                }
            }
            return;
        }
        // A tile counts as in range only when it lies within reach and the ability can be
        // afforded; ShowHex never lowers inRange, only HideHex does.
        if (displayFully && GM.canAffordThisAblity)
        {
            highlight3.sprite = Resources.Load<Sprite>("hex_available5");
            inRange = true;
            highlight4.color = new Color32(255, 255, 255, highlight4Opacity);
        }
        else
        {
            highlight3.sprite = null;
            highlight4.color = new Color32(255, 255, 255, 0);
        }
        // For targets of kind "Taken", enemy abilities need a tile held by a different real team,
        // not -1 or 2. Boss spawn points are excluded only when the spell type is "BlockExchange".
        // Bushes (team 2) count only with t_includeBlockade.
        if (myAbility.t_type.value == "Taken")
        {
            if ((myAbility.t_enemies && team != takenByTeam && takenByTeam != -1 && takenByTeam != 2 && ((type != "bossOverride" && (GM.mechataurOnField != true|| hexId != GM.mechataurSpawnPoint) && (GM.hortensiusOnField != true || hexId != GM.hortensiusSpawnPoint) && (GM.inferiaOnField != true || hexId != GM.inferiaSpawnPoint) && (GM.absOnField != true || hexId != GM.absSpawnPoint) && (GM.catusOnField != true || (hexId != GM.catusSpawnPoint && (GM.tailAlive != true || hexId != GM.catusTailSpawnPoint))) && (GM.maestitiaOnField != true || hexId != GM.maestitiaSpawnPoint)) || myAbility.e_spellType.value != "BlockExchange"))
                        
                || ((myAbility.t_enemies && takenByTeam == 2) && myAbility.t_includeBlockade == true))
            {
                highlight3.color = new Color32(255, 255, 255, highlight3Opacity);
                correctType = true;
                if (inRange)
                {
                    TriggerPulse(true);
                    // A valid enemy target in range gets the "hex_available4" sprite instead of
                    // "hex_available5" and makes the primal standing there pulse.
                    highlight3.sprite = Resources.Load<Sprite>("hex_available4");
                }
            }
            else if (myAbility.t_enemies == false && (team == takenByTeam || (takenByTeam == 2 && myAbility.t_includeBlockade==true)))
            {
                highlight3.color = new Color32(255, 255, 255, highlight3Opacity);
                correctType = true;
                if (inRange)
                {
                    TriggerPulse(false);
                }
            }
            else
            {
                highlight3.color = new Color32(255, 255, 255, 0);
                highlight4.color = new Color32(255, 255, 255, 0);
                if (inRange) 
                {
                    enemyDist3.SetActive(true);
                }
            }
        }
        else if (myAbility.t_type.value == type || (myAbility.e_hexInteraction == "spawnBlockade" && myAbility.e_spellType.value == "Ring" && type == "Taken" && myAbility.t_type.value != "FromEmpty") || (myAbility.t_type.value == "Hex" && type != "Empty") || (myAbility.t_type.value == "HexManipulation" && (type == "Rock" || type == "Plain" || type == "Water" || type == "Stone")) || (myAbility.t_type.value == "LandingZone" && (type == "Rock" || type == "Plain")) || (myAbility.e_isWalk == true && myAbility.t_type.value == "Plain" && type == "Rock" && walkOnHighground != false) || (myAbility.t_type.value == "FromEmpty" && (type == "Empty" || (type == "bossOverride" && GM.mechataurOnField != true))) || (myAbility.t_type.value == "FromIce" && isIce == true) || (myAbility.t_type.value == "EmptyIce" && isIce == true && (type == "Rock" || type == "Plain")) || (myAbility.t_type.value == "CanBeFrozen" && (type == "Plain" || type == "Water" || (myAbility.e_spellType.value == "Ring" && myAbility.t_range == 0))) || (myAbility.t_type.value == "CanBeElevated" && type != "Empty" && type != "Water" && type != "Stone" && type != "bossOverride"))
        {
            highlight3.color = new Color32(255, 255, 255, highlight3Opacity);
            correctType = true;
        }
        else
        {
            highlight3.color = new Color32(255, 255, 255, 0);
            highlight4.color = new Color32(255, 255, 255, 0);
            if (inRange)
            {
                enemyDist3.SetActive(true);
            }
        }
        if(GM.playingStory)//make sure player cant select the hexes
        {
            // On team 1's story turns with the AI playing, every highlight is blanked whatever was
            // decided above.
            if (team == 1&& GM.key_Data.aiPlaying)
            {
                highlight3.color = new Color32(255, 255, 255, 0);
                highlight4.color = new Color32(255, 255, 255, 0);
                enemyDist3.SetActive(false);
            }
        }
        // Stored for HoverStart, TriggerOverride and Click.
        currentTeam = team;
        currentAbility = myAbility;
    }
    ///<summary>
    /// This function makes a hex highlighted during the initial placement step.
    ///</summary>
    public void ShowHexPrimalPlacement(bool displayFully)
    {
        // During placement every tile shown is treated as the right kind; displayFully alone
        // decides between the available sprite with a valid hover and the "hex_available4" sprite
        // with inRange false.
        highlight3 = highlightObj3.GetComponent<SpriteRenderer>();
        highlight4 = highlightObj4.GetComponent<SpriteRenderer>();
        highlight3.color = new Color32(255, 255, 255, highlight3Opacity);
        highlight4.color = new Color32(255,255,255, highlight4Opacity);
        correctType = true;
        if ( displayFully)
        {
            highlight3.sprite = Resources.Load<Sprite>("hex_available5");
            inRange = true;
        }
        else
        {
            highlight3.sprite = Resources.Load<Sprite>("hex_available4");
            inRange = false;
        }
    }
    public void HideHex()
    {
        // Ends the hover of every tile gathered by the last area override before resetting this
        // tile's own targeting state.
        foreach(Transform child in hexChildren)
        {
            child.GetComponent<hexScript>().HoverEnd(true);
        }
        hexChildren.Clear();
        inRange = false;
        correctType = false;
        currentTeam = -1;
        highlight3 = highlightObj3.GetComponent<SpriteRenderer>();
        highlight3.color = new Color32(0, 0, 0,0);
        highlight4.color = new Color32(255,255,255, 0);
        currentAbility = null;
        enemyDist3.SetActive(false);
        // Passes true so that GM.hoverOn is not cleared while the targeting display is being taken
        // down.
        HoverEnd(true);
    }
    /// <summary>
    /// This function is called if the mouse is hovering over the hex, and changes its state towards being hovered. 
    /// </summary>
    public void HoverStart()
    {
        // GM.hoverOn holds the hovered id; Override uses it as the origin for push arrows on the
        // surrounding tiles.
        GM.hoverOn = hexId;
        // While the right mouse button is held, hovering an occupied tile (not a bush) only opens
        // its info, and no hover icon is drawn.
        if(GM.rmbPressed)
        {
            if (type == "Taken" && takenByTeam != 2 && !GM.cannotAlterACtion)
            {
                mapRendererObj.GetComponent<LevelManager>().ShowPrimalInfo(hexId); 
            }
        }
        else
        {
            if (type == "Taken" && takenByTeam != 2 && !GM.cannotAlterACtion)
            {
                mapRendererObj.GetComponent<LevelManager>().HexHighlightOrderbarPiece(hexId);
                mapRendererObj.GetComponent<LevelManager>().ShowMoveDist(hexId);
            }
            if (!GM.cannotAlterACtion)
            {
                // A valid hover draws the walk icon during placement, a push arrow, or the
                // ability's own icon.
                if (inRange && correctType)
                {
                    highlight = highlightObj.GetComponent<Image>();
                    if (GM.primalsBeingPlaced)
                    {
                        highlight.sprite = Resources.Load<Sprite>("hex_walk");
                    }
                    else if (currentAbility.hexIcon == "hex_push")
                    {
                        // The arrow points from the acting unit's hex to this tile. (finX, finY)
                        // pairs (1,1), (1,0), (1,-1), (-1,-1), (-1,0), (-1,1) map to push1 to
                        // push6; since finX is always ±1, exactly one of them matches.
                        CalculateDir(mapRenderer.levelManager.primalsOnBoardList[mapRenderer.levelManager.listPointer].primalObj.GetComponent<MovePrimal>().myHex, hexId);
                        if (finX == 1 && finY == 1)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push1");
                        }
                        if (finX == 1 && finY == 0)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push2");
                        }
                        if (finX == 1 && finY == -1)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push3");
                        }
                        if (finX == -1 && finY == -1)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push4");
                        }
                        if (finX == -1 && finY == 0)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push5");
                        }
                        if (finX == -1 && finY == 1)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push6");
                        }
                    }
                    else
                    {
                        highlight.sprite = Resources.Load<Sprite>(currentAbility.hexIcon);
                    }
                    highlight.color = new Color32(255, 255, 255, 255);
                    hoverHexIdValid = true;
                    // Only outside placement and for abilities with t_size above 0 does the hover
                    // spread to other tiles.
                    if (GM.primalsBeingPlaced == false)
                    {
                        if (currentAbility.t_size > 0)
                        {
                            TriggerOverride(currentTeam);
                        }
                    }
                }
                else
                {
                    highlight = highlightObj.GetComponent<Image>();
                    // Without a stored ability, the LevelManager's current ability is used
                    // instead.
                    if (currentAbility == null)
                    {
                        currentAbility = GameObject.FindGameObjectsWithTag("levelManager")[0].GetComponent<LevelManager>().currentAbility;
                    }
                    // This writes "hex_walk" into the ability object itself, so the empty icon is
                    // replaced for every later use too.
                    if (currentAbility.hexIcon == "")
                    {
                        currentAbility.hexIcon = "hex_walk";
                    }
                    if (currentAbility.hexIcon == "hex_push")
                    {
                        CalculateDir(mapRenderer.levelManager.primalsOnBoardList[mapRenderer.levelManager.listPointer].primalObj.GetComponent<MovePrimal>().myHex, hexId);
                        if (finX == 1 && finY == 1)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push1D");
                        }
                        if (finX == 1 && finY == 0)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push2D");
                        }
                        if (finX == 1 && finY == -1)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push3D");
                        }
                        if (finX == -1 && finY == -1)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push4D");
                        }
                        if (finX == -1 && finY == 0)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push5D");
                        }
                        if (finX == -1 && finY == 1)
                        {
                            highlight.sprite = Resources.Load<Sprite>("hex_push6D");
                        }
                    }
                    else
                    {
                        // The "D" suffix picks the disabled variant of the icon. hoverHexIdValid
                        // stays false, so Click ignores this tile.
                        highlight.sprite = Resources.Load<Sprite>(currentAbility.hexIcon + "D");
                    }
                    highlight.color = new Color32(255, 255, 255, 255);
                    hoverHexIdValid = false;
                }
                // The range overlays are hidden while the tile is hovered; HoverEnd switches them
                // back on.
                highlightObj3.SetActive(false);
                highlightObj4.SetActive(false);
            }
        }
        if (GM.key_Data.aiPlaying ==true)
        {
            if (GM.playingStory)
            {
                // On team 1's story turns with the AI playing, every highlight is blanked again
                // after the code above. The first branch is for when the hover image was already
                // fetched, the second fetches it first.
                if (mapRenderer.levelManager.primalsOnBoardList[mapRenderer.levelManager.listPointer].team == 1 && GM.primalsBeingPlaced == false)
                {
                    if (highlight != null)
                    {
                        highlight.color = new Color32(255, 255, 255, 0);
                        highlight3.color = new Color32(255, 255, 255, 0);
                        highlight4.color = new Color32(255, 255, 255, 0);
                        enemyDist3.SetActive(false);

                        return;
                    }
                    highlight = highlightObj.GetComponent<Image>();
                    highlight.color = new Color32(255, 255, 255, 0);
                    highlight3.color = new Color32(255, 255, 255, 0);
                    highlight4.color = new Color32(255, 255, 255, 0);
                    enemyDist3.SetActive(false);
                }
            }
        }
    
    }
    /// <summary>
    /// This function makes a hex unhovered, with the visual representation of it.
    /// @param hidingHex is set to true if the target hex is part of a bigger area, thats also unhighlighted.
    /// </summary>
    public void HoverEnd(bool hidingHex)
    {
        // Brings the range overlays back and makes the hover icon transparent, so a later Click on
        // this tile does nothing until it is hovered again.
        highlightObj3.SetActive(true);
        highlightObj4.SetActive(true);
        highlight = highlightObj.GetComponent<Image>();
        highlight.color = new Color32(0, 0, 0, 0);
        hoverHexIdValid = false;
        // Guards against calls made before Spawn has cached mapRendererObj.
        if (mapRendererObj != null)
        {
            mapRendererObj.GetComponent<LevelManager>().HexStopHighlightingOrderbarPiece(hexId);
        }
        
        // Only the tile that spread the area clears the other tiles, and it does so once per
        // spread.
        if (overrideTriggered)
        {
            TriggerClear();
            overrideTriggered = false;
        }
        
        // GM.hoverOn is cleared only by the tile it points at, and not when the call comes from
        // hiding a whole area.
        if (GM.hoverOn == hexId)
        {
            if (!hidingHex)
            {
                GM.hoverOn = -1;
            }
        }
        
    }
    /// <summary>
    /// This function hides the extra information.
    /// </summary>
    public void HideAdditionalDist()
    {
        // Both markers go off once; later calls do nothing until ShowHex sets showingEnemyDist
        // again.
        if (showingEnemyDist)
        {
            showingEnemyDist = false;
            if (!smallIndicatorDoubleShow)
            {
                enemyDist2.SetActive(false);
                enemyDist.SetActive(false);
                return;
            }
            enemyDist2.SetActive(false);
            enemyDist.SetActive(false);
            

        }
    }
    /// <summary>
    /// This function selects the cells that will be affected by the ability, and calls them their new affected state.
    /// </summary>
    void TriggerOverride(int team)
    {
        // Line spells start at this tile. The direction from the acting unit to this tile becomes
        // the reference, and for each step up to t_size every tile within that distance is scanned
        // in gridParent order. A tile whose direction from the last added tile equals the
        // reference is added and becomes the new last tile.
        hexChildren.Clear();
        overrideTriggered = true;
        if(currentAbility.e_spellType.value == "Line")
        {
            if(hexesToOverride != null)
            {
                hexesToOverride.Clear();
            }
            else
            {
                hexesToOverride = new List<int>();
            }
            hexesToOverride.Add(hexId);
            CalculateDir(mapRendererObj.GetComponent<LevelManager>().primalsOnBoardList[mapRendererObj.GetComponent<LevelManager>().listPointer].primalObj.GetComponent<MovePrimal>().myHex, hexId);
            refrenceX = finX;
            refrenceY = finY;
            lastCheckedId = hexId;
            for (int i = 1; i <= currentAbility.t_size; i++)
            {
                foreach(Transform child in mapRenderer.gridParent)
                {
                    if(mapRenderer.CalculateDistanceFromOrigin( hexId,child.GetComponent<hexScript>().hexId) <= i)
                    {
                        CalculateDir(lastCheckedId, child.GetComponent<hexScript>().hexId);
                        if(finX == refrenceX && finY ==refrenceY)
                        {
                            refrenceX = finX;
                            refrenceY = finY;
                            lastCheckedId = child.GetComponent<hexScript>().hexId;
                            hexesToOverride.Add( child.GetComponent<hexScript>().hexId);
                        }
                    }
                }
            }
            // Second pass: every grid tile whose id is in the list gets HoverOverride, once per
            // time its id appears, and every other tile, this one included, gets HoverEnd(false).
            overrode =false;
            foreach (Transform child in mapRenderer.gridParent)
            {
                foreach (int ids in hexesToOverride)
                {
                    if(child.GetComponent<hexScript>().hexId == ids)
                    {
                        child.GetComponent<hexScript>().HoverOverride(currentAbility.t_type.value, currentAbility.hexIconOverride, currentAbility.t_enemies, team, currentAbility.t_includeBlockade, currentAbility.e_isPush);
                        overrode = true;
                    }
                }
                if(overrode)
                {
                    overrode =false;
                }
                else
                {
                    child.GetComponent<hexScript>().HoverEnd(false);
                }
                
            }
            // Line tiles are not added to hexChildren; they are reset through TriggerClear when
            // this tile's hover ends.
            hoverHexIdValid = true;
            return;
        }
        // Area spells: every tile within t_size of this one, this one included, goes into
        // hexChildren. Other tiles inside get HoverOverride, and tiles outside get
        // HoverEnd(false), so this tile keeps the icon drawn by HoverStart.
        foreach (Transform child in mapRenderer.gridParent)
        {
            if (mapRenderer.CalculateDistanceFromOrigin(this.hexId, child.GetComponent<hexScript>().hexId) <= currentAbility.t_size)
            {
                hexChildren.Add(child);
                if (child.GetComponent<hexScript>().hexId != hexId)
                {
                    child.GetComponent<hexScript>().HoverOverride(currentAbility.t_type.value, currentAbility.hexIconOverride, currentAbility.t_enemies, team, currentAbility.t_includeBlockade, currentAbility.e_isPush);
                }
            }
            else
            {
                if (child.GetComponent<hexScript>().hexId != hexId)
                {
                    child.GetComponent<hexScript>().HoverEnd(false);
                }
            }
        }
        hoverHexIdValid = true;
    }

    /// <summary>
    /// This function clears the cells that are not being hovered.
    /// </summary>
    void TriggerClear()
    {
        // Ends the hover on every other grid tile with false, so each of them also takes down any
        // spread of its own.
        foreach (Transform child in mapRenderer.gridParent)
        {

            if (child.GetComponent<hexScript>().hexId != hexId)
            {
                child.GetComponent<hexScript>().HoverEnd(false);
            }
        }
        hoverHexIdValid= false;
    }

    
    /// <summary>
    /// Called on tiles inside another tile's area or line. It first paints the disabled "D" icon
    /// and repaints the normal icon only when the tile passes the test, so tiles that don't fit
    /// still show the disabled icon.
    /// </summary>
    public void HoverOverride(string h_type, string indicator, bool t_enemies, int team, bool t_includeBlockade, bool isPush)
    {
        Override(indicator+"D");
        if (h_type == "Taken") //team wise cells are resolved if hover deemed valid by them
        {
            // For enemy abilities, any occupied or bush tile counts when it belongs to another
            // team or the spell pushes; `|` evaluates both sides but gives the same result as `||`
            // here.
            if (t_enemies && (team != takenByTeam | isPush) && takenByTeam != -1)
            {
                Override(indicator);
                return;
            }
            else if (t_enemies == false && (team == takenByTeam || (takenByTeam == 2 && t_includeBlockade != false)))

            {
                Override(indicator);
                return;
            }
        }
        else if (h_type == type || (h_type == "Hex" && (type != "Empty")) || (h_type == "LandingZone" && (type == "Rock" || type == "Plain")) || (h_type == "HexManipulation" && (type == "Rock" || type == "Plain" || type == "Water" || type == "Stone")) || (h_type == "Block" && type != "Empty") || (h_type == "FromEmpty" && type != "Empty") || (h_type == "FromIce" && isIce == true) || (h_type == "EmptyIce" && isIce == true && (type == "Rock" || type == "Plain")) || (h_type == "CanBeFrozen" && (type == "Plain" || type == "Water")) || (h_type == "CanBeElevated" && type != "Empty" && type != "Water" && type != "Stone"))
        {
            Override(indicator);
        }
    }

    void Override( string indicator)
    {
        if (GM.playingStory)//make sure player cant select the hexes
        {
            // On team 1's story turns with the AI playing, nothing is painted.
            if (mapRenderer.levelManager.primalsOnBoardList[mapRenderer.levelManager.listPointer].team == 1 && GM.key_Data.aiPlaying)
            {
                return;
            }
        }
        // The range overlays are hidden so that the icon stands alone; HoverEnd brings them back.
        highlightObj3.SetActive(false);
        highlightObj4.SetActive(false);
        highlight = highlightObj.GetComponent<Image>();
        if (indicator == "hex_push")
        {
            // Arrows on surrounding tiles point from the hovered tile stored in GM.hoverOn outward
            // to this tile, using the same six-way mapping as HoverStart.
            CalculateDir(GM.hoverOn, hexId);
            if (finX == 1 && finY == 1)
            {
                highlight.sprite = Resources.Load<Sprite>("hex_push1");
            }
            if (finX == 1 && finY == 0)
            {
                highlight.sprite = Resources.Load<Sprite>("hex_push2");
            }
            if (finX == 1 && finY == -1)
            {
                highlight.sprite = Resources.Load<Sprite>("hex_push3");
            }
            if (finX == -1 && finY == -1)
            {
                highlight.sprite = Resources.Load<Sprite>("hex_push4");
            }
            if (finX == -1 && finY == 0)
            {
                highlight.sprite = Resources.Load<Sprite>("hex_push5");
            }
            if (finX == -1 && finY == 1)
            {
               highlight.sprite = Resources.Load<Sprite>("hex_push6");
            }
        }
        else if (indicator == "hex_pushD")
        {
            // HoverOverride's first call appends "D", so the disabled push icon arrives as
            // "hex_pushD" and is mapped to the D arrow variants.
            CalculateDir(GM.hoverOn, hexId);
            if (finX == 1 && finY == 1)
            {
                highlight.sprite = Resources.Load<Sprite>("hex_push1D");
            }
            if (finX == 1 && finY == 0)
            {
                highlight.sprite = Resources.Load<Sprite>("hex_push2D");
            }
            if (finX == 1 && finY == -1)
            {
                highlight.sprite = Resources.Load<Sprite>("hex_push3D");
            }
            if (finX == -1 && finY == -1)
            {
                highlight.sprite = Resources.Load<Sprite>("hex_push4D");
            }
            if (finX == -1 && finY == 0)
            {
                highlight.sprite = Resources.Load<Sprite>("hex_push5D");
            }
            if (finX == -1 && finY == 1)
            {
                highlight.sprite = Resources.Load<Sprite>("hex_push6D");
            }
        }
        else
        {
            // Any other indicator is loaded as a sprite by its name, with or without the "D".
            highlight.sprite = Resources.Load<Sprite>(indicator);
        }
        highlight.color = new Color32(255, 255, 255, 255);
    }

    /// <summary>
    /// This function is called if a hex on which a primal stands is targeted, making the primal pulse.
    /// </summary>
    void TriggerPulse(bool enemies)
    {
        // Every primal under primalsParent whose myHex is this tile starts pulsing, not just the
        // first one found.
        foreach (Transform child in mapRenderer.primalsParent)
        {
            if (child.GetComponent<MovePrimal>().myHex == hexId)
            {
                child.GetComponent<MovePrimal>().StartPulse(false);
            }
        }
    }
    /// <summary>
    /// Stops the pulse of every primal under primalsParent whose myHex is this tile, matched the
    /// same way as TriggerPulse.
    /// </summary>
    public void StopPulse()
    {
        foreach (Transform child in mapRenderer.primalsParent)
        {
            if (child.GetComponent<MovePrimal>().myHex == hexId)
            {
                child.GetComponent<MovePrimal>().StopPulse();
            }
        }
    }

    

    /// <summary>
    /// Replaces the number with the given text and shows it at full alpha, even when
    /// GM.showHexNumbers is off.
    /// </summary>
    public void SwapText(string what)
    {
        mytext.text = what;
        mytext.color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// Puts the hex number back but leaves it transparent.
    /// </summary>
    public void HideText()
    {

        mytext.text = hexId.ToString();   
        mytext.color = new Color(1, 1, 1, 0);
        
    }
    /// <summary>
    /// Triggers either the move, or the ability's functions, based on the initial placement step
    /// </summary>
    public void Click()
    {
        // A click counts only after a valid hover and while actions can be changed. With the AI
        // playing, only the last ShowHex team 0 can click; HideHex sets -1, so a tile with its
        // highlight removed can't be clicked then.
        if(hoverHexIdValid && GM.cannotAlterACtion == false)
        {
            if (GM.key_Data.aiPlaying == false || (GM.key_Data.aiPlaying == true && currentTeam == 0))
            {
                // During placement the click goes to Clicked2. Otherwise Clicked gets the id and
                // whether the tile is raised.
                if (GM.primalsBeingPlaced)
                {
                    mapRendererObj.GetComponent<LevelManager>().Clicked2(hexId);
                }
                else
                {
                    mapRendererObj.GetComponent<LevelManager>().Clicked(hexId, isElevated);
                }
            }
        }
    }
}
