/*
 * Builds and runs the hex battle board: GenerateMap reads map parameters, fills hexArray from a
 * hand-written digit string or from a 5 by 5 chunk layout expanded to 10 by 10, creates a tile per
 * cell and reserves spawn cells. Unless primals are hand-placed it spawns them and calls
 * GenerateMap2, which derives blockArray and starts the level manager and AI. Cells are indexed
 * row * gridSize + column with odd rows shifted half a tile right, and every neighbour and
 * distance method depends on that. Pathfinding and lake methods read and edit blockArray during
 * play. Fields such as counter, x and y are scratch values shared across methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// EXTREMELY IMPORTANT (this class is basically the entire "backend" of the game):
/// Explanation regarding map grid sorting:
/// down and left should be the same for things as you sort them
/// think of it as
/// y == x * xSize + ySize
///
/// i.e. the origin
/// ------
/// -0,0-   (0,0) = arrayNum 0
/// ------
/// occupies the middle of 3x3 grid
/// ----------
/// |X- - - -|
/// |- - - - |
/// |- - - O |
/// |- - - - |
/// |F - - - |
/// ----------
/// the grid x, y coordinates would look accordingly, X: our position / F: maximum position
/// (0,2) [2,2] (it can be  -this- x +this+), 
/// (0,0) [2,0]
/// positive ints on X take you down until end and then to next X level [Left to Right]
/// positive ints on Y take you left until end and then to next Y level [Down to Up]
/// FLIP axis ? (actually it isn't up just very left)
/// </summary>
/// 

[System.Serializable]
public class MapRenderer : MonoBehaviour
{
    /// <summary>
    /// Scene collaborators: levelManager receives the primal and blockade registries and drives
    /// placement and spell flow, while stats, mapSo and primalsSo are data looked up by name during
    /// generation and spawning.
    /// </summary>
    public LevelManager levelManager;
    public StatKeeperSO stats;
    public MapSO mapSo;
    public PrimalsSO primalsSo;

    /// <summary>
    /// Outcome flag shared by FindPath and CanReach; FindPath returns nothing, so its callers read
    /// this and movList after the call.
    /// </summary>
    public bool pathPossible;

    /// <summary>
    /// Scratch lists owned by CanReach: every candidate cell of the wanted medium, the open
    /// frontier and the visited cells. Each CanReach call clears them, so they only describe the
    /// most recent search.
    /// </summary>
    public List<hexParameters> hexAllArray = new List<hexParameters>();
    public List<hexParameters> hexOpenArray = new List<hexParameters>();
    public List<hexParameters> hexClosedArray = new List<hexParameters>();
    /// <summary>
    /// Result of the last successful FindPath, ordered from start to goal with both ends included;
    /// a failed search leaves the previous path here and only clears pathPossible.
    /// </summary>
    public List<movParameter> movList = new List<movParameter>();

    public GameObject camObj;
    public GameObject arena;
    /// <summary>
    /// Layout of the 5 by 5 chunk grid, indexed row * 5 + column; each chunk later becomes a 2 by 2
    /// block of hexArray. chunkValArray holds the GetValues scores, recomputed on every fill step.
    /// </summary>
    chunk[] chunkArray = new chunk[25];
    int[] chunkValArray = new int[25];
    /// <summary>
    /// hexArray is the generation-time type of every cell, indexed row * gridSize + column;
    /// blockArray is the coarser walkability view built from it by CreateBlockArray and edited
    /// during play by later spawns, freezing and the ice biome.
    /// </summary>
    public hexType[] hexArray;
    public hexType[] blockArray;
    /// <summary>
    /// Tile prefabs: hexH is used only for highground cells and hex for all others; blockage is
    /// placed over block cells as a separate object with its own health bar.
    /// </summary>
    public GameObject hex; 
    public GameObject hexH;
    public GameObject blockage;
    public Transform gridParent;
    public Transform primalsParent;
    public Transform blockadesParent;
    /// <summary>
    /// Side length of the square grid, set by ChooseBiom or ChooseBiomArena; every index conversion
    /// in this class divides by it or takes the remainder.
    /// </summary>
    public int gridSize;

    public string biomName; 

    /// <summary>
    /// World position of cell 0, set by CalculateBeginnigns; tiles and primals are laid out from
    /// here rightward by column and downward by row.
    /// </summary>
    public float beginning_x; public float beginning_y;

    public Sprite[] pillarsSprites;
    public GameObject pillarsObj;

    /// <summary>
    /// Current node and best open node of CanReach's search loop.
    /// </summary>
    hexParameters myCandidate;
    hexParameters potentialCandidate;

    public GameObject beam;
    public Transform beamsParent;

    /// <summary>
    /// Used only by Shuffle; every other random choice in this class goes through
    /// UnityEngine.Random.
    /// </summary>
    System.Random rng = new System.Random();
    

    public Color[] biomColors;
    [HideInInspector]
    bool alreadyOn;

    /// <summary>
    /// Size of the closed list when CanReach starts backtracking; it bounds the number of
    /// backtracking steps.
    /// </summary>
    int hexClosedSize;

    /// <summary>
    /// Cell index to tile transform, rebuilt from scratch on every generateGrid call.
    /// </summary>
    public Dictionary<int, Transform> hexDictionary = new Dictionary<int, Transform>();

    Camera cam;

    /// <summary>
    /// currentCol becomes the camera background; shadowCol, picked per biome from biomColors, is
    /// passed to each non-boss primal's SwapColor.
    /// </summary>
    Color currentCol;
    Color shadowCol;

    GameObject newPrimal;
    GameObject primal;

    /// <summary>
    /// Best candidate cell and its score while PrepareSpawnHexes scans for one spawn cell.
    /// </summary>
    int lowestHexID;
    int lowestHexVal;

    /// <summary>
    /// Scratch column and row shared by the spawn methods; FindPath, GetNeighbors and a stats loop
    /// in SpawnASinglePrimal declare locals named x that hide this field inside them.
    /// </summary>
    int x;
    int y;

    /// <summary>
    /// Position in spawnList during spawning; SpawnAllPrimalsRandomly also uses it to index
    /// levelManager.primalsOnBoardList.
    /// </summary>
    int counter2;

    /// <summary>
    /// Values copied from the matching primalInfo before the primal is instantiated; the four
    /// abilities are cloned per primal rather than assigned directly.
    /// </summary>
    ability ability1;
    ability ability2;
    ability ability3;
    ability ability4;
    soundReference[] sounds;

    MovePrimal mv;
    int hp;

    /// <summary>
    /// Hand-made map settings from the chosen map parameters: when mapMadeByHand is set, HexArray
    /// reads one digit per cell from mapOverrideString instead of building chunks.
    /// </summary>
    bool mapMadeByHand;
    string mapOverrideString;
    int myStringNumber;

    GameObject newHex;
    int adder;
    /// <summary>
    /// Passed to hexScript.Spawn for every water-variant tile; all other tile kinds pass false.
    /// </summary>
    bool willSpawnLava;

    /// <summary>
    /// Entry point for a new map. The steps run in a fixed order: biome parameters first, since
    /// they set gridSize, biomName and the colours everything later reads; then the layout origin,
    /// chunk templates, hexArray, tiles, sorting orders and spawn cells. hexArray must be complete
    /// before generateGrid, and tiles must exist before PrepareSpawnHexes, which rewrites tiles for
    /// bosses.
    /// </summary>
    public void GenerateMap(string biomeToGenerate, List<primalToSpawn> spawnList)
    {
        // Stays false until GenerateMap2 sets it, so anything waiting on it also waits through
        // hand placement.
        GM.genComplete = false;

        if (biomeToGenerate == "arena")
        {
            ChooseBiomArena();
        }
        else
        {
            ChooseBiom(biomeToGenerate); //order matters because of color picking
        }
        
        // Uses currentCol, which the biome methods have just set.
        ChangeCameraColor();

        // Needs gridSize, which the biome method above has just set.
        CalculateBeginnigns();       
        InitChunkList();
        // InitChunkList must run before this, because ConvertChunksToHexes draws its templates
        // from the lists it fills.
        HexArray();
        generateGrid(gridSize);
        // Sorting reads the positions of tiles that generateGrid has just created.
        SetOrder();
        PrepareSpawnHexes(spawnList);
        

        if (GM.key_Data.handPlacePrimals)
        {
            

            // Hand placement: random spawning and GenerateMap2 are not called here; the level
            // manager's coroutine is started instead, and the map stays incomplete until
            // GenerateMap2 runs.
            StartCoroutine(levelManager.WaitForBar_MapGen());
        }
        else
        {
            // Spawning writes hexType.primal into hexArray, which CreateBlockArray turns into
            // blocking cells, so it has to come before GenerateMap2.
            SpawnAllPrimalsRandomly(spawnList);
            GenerateMap2();
        }

        
    }

    /// <summary>
    /// Second half of generation, run once primals are on the board. It derives blockArray, hides
    /// part of the waterfalls, scales the arena, freezes all water on the ice biome, then flags
    /// completion, tells the level manager and switches on the AI.
    /// </summary>
    public void GenerateMap2()
    {        
        // Must come first: CullWaterfalls and the ice pass both list water from blockArray, and
        // CanReach searches it.
        CreateBlockArray();
        // With ratio 0.30 each lake tile hides its waterfall when Random.Range(0f, 1f) returns
        // 0.30 or more, roughly 70% of them, except one middle tile per lake.
        CullWaterfalls(0.30f);
        arena.transform.localScale = new Vector3(GM.sizeMultiplier, GM.sizeMultiplier, 1);

        if (biomName == "ice")
        {
            // Ice biome: every water cell, not just one lake as in FreezeLake, becomes ice on its
            // tile and plain in blockArray, so water doesn't block movement on this biome.
            Debug.Log("frozen");
            AudioManager.instance.PlaySound("shine_1");
            // counter is the shared field and serves as the blockArray index in this loop.
            counter = 0;
            List<int> myHexList = new List<int>();
            foreach(hexType currHex in blockArray)
            {
                if(currHex == hexType.water)
                {
                    myHexList.Add(counter);

                }
                counter++;
            }

            List<GameObject> myGoList = new List<GameObject>();
            // Each tile is compared with every collected water index, so the cost grows with tiles
            // times water cells.
            foreach (Transform child in gridParent)
            {
                foreach(int whichHex in myHexList)
                {
                    if (child.GetComponent<hexScript>().hexId == whichHex)
                    {
                        child.GetComponent<hexScript>().ChangeToIce(false);
                        blockArray[whichHex] = hexType.plain;
                    }
                }
            }
        }


        GM.genComplete = true;
        levelManager.FinishGeneratingMap();

        // The AI is switched on last, after blockArray exists and the level manager has been told
        // the map is finished.
        GetComponent<AI>().TurnAIOn(gridSize);
    }

    /// <summary>
    /// Removes everything a previous map created: tiles, primals, blockades and indicator-tagged
    /// children of the arena, then restores the arena's scale. The children of each parent are
    /// first copied into a list and then destroyed.
    /// </summary>
    private void ClearMap()
    {
        // Distance display is stopped before its tiles are removed.
        levelManager.StopShowingDistance();

        List<GameObject> myGoList = new List<GameObject>();
        //clear map of hexes
        foreach (Transform child in gridParent)
        {
            myGoList.Add(child.gameObject);
        }
        myGoList.ForEach(child => Destroy(child));

        //clear map of primals
        myGoList = new List<GameObject>();
        foreach (Transform child in primalsParent)
        {
            myGoList.Add(child.gameObject);
        }
        myGoList.ForEach(child => Destroy(child));

        //clear map of blockades
        myGoList = new List<GameObject>();
        foreach (Transform child in blockadesParent)
        {
            myGoList.Add(child.gameObject);
        }
        myGoList.ForEach(child => Destroy(child));

        //clear ui of UNUSED spell tiles

        myGoList = new List<GameObject>();
        foreach (Transform child in arena.transform)
        {
            myGoList.Add(child.gameObject);
        }

        foreach (GameObject child in myGoList)
        {
            // Only children tagged indicator are removed from the arena; other arena children
            // stay.
            if (child.tag == "indicator")
            {
                Destroy(child);
            }
        }

        // Undoes the GM.sizeMultiplier scaling applied in GenerateMap2.
        arena.transform.localScale = new Vector3(1, 1, 1);

    }

    void ChangeCameraColor()
    {
        // Makes the camera clear to a flat colour, so the background shows currentCol.
        cam = camObj.GetComponent<Camera>();
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = currentCol;
    }


    /// <summary>
    /// Fills hexArray for the current map. Generated maps are built from a 5 by 5 chunk layout
    /// expanded to 100 cells; hand-made maps read one digit per cell. Both paths end by turning
    /// each water cell into a corner variant that decides its sprite.
    /// </summary>
    private void HexArray()
    {
        if (!mapMadeByHand)
        {
            // 1.5 chunks per primal to fetch, truncated and clamped to 5..25: 6 primals give 9, 2
            // give 3 raised to 5, and 20 give 30 cut to 25.
            howManyChunks = (int)(1.5f * GM.primalsToFetch.Count);
            if (howManyChunks < 5) howManyChunks = 5;
            if (howManyChunks > 25) howManyChunks = 25;


            // =========
            // make map
            // ========

            // set values of chunks and calculate min max values
            for (int i = 0; i < 25; i++)
            {
                // Every chunk starts empty with a zero score, so nothing from a previous map
                // survives.
                chunkArray[i] = chunk.empty;
                chunkValArray[i] = 0;
            }

            //5 start chunks
            chunkArray[8] = chunk.flat;   //i 1 i           x x
            chunkArray[12] = chunk.flat;  //i 2 i   ==      x x 
            chunkArray[16] = chunk.flat;  //i 3 i

            // Each coin flip adds one side chunk, a left one at 7 or 11 or a right one at 13 or
            // 17, so exactly five chunks are seeded.
            if(UnityEngine.Random.Range(0, 2) == 0)
                chunkArray[7] = chunk.left;
            else
                chunkArray[13] = chunk.right;

            if(UnityEngine.Random.Range(0, 2) == 0)
                chunkArray[11] = chunk.left;
            else
                chunkArray[17] = chunk.right;

            // The five seeded chunks are paid for from the budget.
            howManyChunks = howManyChunks - 5;

            // if primal number is high enough include special 11th map structure
            /*currently
             * 
             *  xx x x xx
             *  x- x x -x
             *  x- x x -x
             *  x- x x -x
             *  xx x x xx
             * 
             */
            if (howManyChunks >= 8)
            {
                // Only reached when at least 8 remained after seeding, which needs a budget of 13
                // or more, that is 9 or more primals (1.5 * 9 = 13.5 truncates to 13).
                chunkArray[4] = chunk.flat;
                chunkArray[20] = chunk.flat;
            }

            // These two flips run for every budget and add one chunk each, at 3 or 9 and at 21 or
            // 15; 4 more are then deducted, and a negative remainder makes the fill loop run zero
            // times.
            if (UnityEngine.Random.Range(0, 2) == 0)
                chunkArray[3] = chunk.left;
            else
                chunkArray[9] = chunk.right;

            if (UnityEngine.Random.Range(0, 2) == 0)
                chunkArray[21] = chunk.right;
            else
                chunkArray[15] = chunk.left;

            howManyChunks = howManyChunks - 4;

            // fill out rest of map
            for (int j = 0; j < howManyChunks; j++)
            {
                // Each fill step rescores all 25 cells and takes the highest score; the strict >
                // keeps the lowest index among ties, and occupied cells score 0, so they lose to
                // any empty cell touching the map.
                int maxNum = 0;
                int maxID = 0;
                for (int k = 0; k < 25; k++)
                {
                    chunkValArray[k] = GetValues(k, chunkArray);
                    if (chunkValArray[k] > maxNum)
                    {
                        maxNum = chunkValArray[k];
                        maxID = k;
                    }
                }

                // The chunk kind depends on position: cells 7 and 11 get left, 13 and 17 right, 4
                // and 20 flat, and all others any.
                if (maxID == 7 || maxID == 11) chunkArray[maxID] = chunk.left;
                else if (maxID == 13 || maxID == 17) chunkArray[maxID] = chunk.right;
                else if (maxID == 4 || maxID == 20) chunkArray[maxID] = chunk.flat;
                else chunkArray[maxID] = chunk.any;
            }
            
            // convert chunks into grid
            ConvertChunksToHexes();

            // enclose water with blocks
            EncloseWater();

            // Runs after EncloseWater, so only water that survived becomes corners. hexArray is
            // rewritten in index order, so cells above have already become waterL, waterR or
            // waterT; that is why CalculateWaterCorner counts all four water kinds as water.
            counter = 0;
            foreach(hexType hex in hexArray)
            {
                if(hexArray[counter] == hexType.water)
                    hexArray[counter] = CalculateWaterCorner(gridSize, counter, hexArray);
                counter++;
            }
        }
        else
        {
            // Hand-made map: cell i takes the type of digit i, 0 empty, 1 plain, 2 highground, 3
            // water, 4 stone, 5 block. char.GetNumericValue gives -1 for a non-digit, which
            // matches no branch and leaves the cell at hexType's default value; the string must
            // not be longer than gridSize squared.
            hexArray = new hexType[gridSize * gridSize];
            for(int i = 0; i<mapOverrideString.Length; i++)
            {
                myStringNumber = (int)char.GetNumericValue(mapOverrideString[i]);
                if (myStringNumber == 0)
                {
                    hexArray[i] = hexType.empty;
                }
                else if (myStringNumber == 1)
                {
                    hexArray[i] = hexType.plain;
                }
                else if (myStringNumber == 2)
                {
                    hexArray[i] = hexType.highground;
                }
                else if (myStringNumber == 3)
                {
                    hexArray[i] = hexType.water;
                }
                else if (myStringNumber == 4)
                {
                    hexArray[i] = hexType.stone;
                }
                else if (myStringNumber == 5)
                {
                    hexArray[i] = hexType.block;
                }
            }

            // The same corner pass as for generated maps; hand-made maps skip EncloseWater, so
            // their water layout is kept as written.
            counter = 0;
            foreach (hexType hex in hexArray)
            {
                if (hexArray[counter] == hexType.water)
                    hexArray[counter] = CalculateWaterCorner(gridSize, counter, hexArray);
                counter++;
            }
        }  
    }

    /// <summary>
    /// Scores one cell of the 5 by 5 chunk grid by how many of its eight surrounding cells hold a
    /// chunk, so the fill loop grows the map next to existing chunks. An occupied cell always
    /// scores 0. Example: with 7, 8, 11, 12 and 16 filled, cell 6 checks 5, 7, 1, 11, 0, 10, 2 and
    /// 12 and scores 3, for 7, 11 and 12.
    /// </summary>
    private int GetValues(int indicator, chunk[] chunkAr)
    {
        bool isTopRow = false;
        bool isLowRow = false;
        bool isLeftOne = false;
        bool isRightOne = false;

        int why = 0;

        //positive on x = left
        //positive on y = down

        // go through chunks
        //      - check if ID is different than 0 (free spot)
        //          - if so, increment a value of this particular spot
        // output maximum value out of all chunks
        // allow user to call a chunk based on maximum value

        if (indicator % 5 == 0) isLeftOne = true;

        // The edge flags stop a neighbour offset from wrapping into the next or previous row or
        // past either end of the 25-cell array; a cell in column 0 never reads indicator - 1.
        if ((indicator + 1) % 5 == 0) isRightOne = true;

        if (indicator < 5) isTopRow = true;

        if (indicator > 19) isLowRow = true;

        // Offsets of 1 are the row neighbours, offsets of 5 the column neighbours, and -6, +4, -4
        // and +6 the four diagonals.
        if (!isLeftOne && chunkAr[indicator - 1] != chunk.empty) why += 1; //right

        if (!isRightOne && chunkAr[indicator + 1] != chunk.empty) why += 1; //left

        if (!isTopRow && chunkAr[indicator - 5] != chunk.empty) why += 1; //up

        if (!isLowRow && chunkAr[indicator + 5] != chunk.empty) why += 1; //down

        if (!isLeftOne && !isTopRow && chunkAr[indicator - 6] != chunk.empty) why += 1; //left up

        if (!isLeftOne && !isLowRow && chunkAr[indicator + 4] != chunk.empty) why += 1; //left down

        if (!isRightOne && !isTopRow && chunkAr[indicator - 4] != chunk.empty) why += 1; //right up

        if (!isRightOne && !isLowRow && chunkAr[indicator + 6] != chunk.empty) why += 1; //right down


        // Overrides the count for occupied cells so they lose the fill loop's maximum to any
        // scored empty cell.
        if (chunkAr[indicator] != chunk.empty) why = 0;

        return why;

    }

    /// <summary>
    /// Fills the 2 by 2 chunk templates. Each array lists top-left, top-right, bottom-left and
    /// bottom-right, the order ConvertChunksToHexes writes them in. Left-side and right-side chunks
    /// both draw from leftChunks, right ones reversed; anyChunks holds the same 21 templates plus
    /// three all-water entries.
    /// </summary>
    private void InitChunkList()
    {
        // Recreated on each call, so building another map doesn't stack duplicate templates.
        leftChunks = new List<chunkRepo>();
        /*
         * x x | x x
         * x E | O x
         * x x | x x
         * 
         * we put same as flat because it copies and creates empty on the other side
         * 
         */
        //make a different piece specific to this only
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.highground, hexType.plain, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.highground, hexType.highground, hexType.plain })); // 2 piece special
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.stone, hexType.plain, hexType.plain }));

        leftChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.block, hexType.block, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.plain, hexType.block, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.plain, hexType.block, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.plain, hexType.highground, hexType.plain }));
        //make a different piece specific to this only
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.plain, hexType.plain, hexType.water }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.stone, hexType.plain, hexType.plain, hexType.water }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.block, hexType.plain, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.water, hexType.water, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.block, hexType.empty, hexType.plain, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.water, hexType.water, hexType.water, hexType.plain }));  // 3 piece special
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.stone, hexType.plain, hexType.block, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.highground, hexType.plain, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.water, hexType.water, hexType.plain }));
        
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.block, hexType.block, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.highground, hexType.block, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.plain, hexType.empty, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.plain, hexType.empty, hexType.plain }));
        leftChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.plain, hexType.plain, hexType.empty }));
        





        anyChunks = new List<chunkRepo>();
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.highground, hexType.plain, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.highground, hexType.highground, hexType.plain })); // 2 piece special
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.stone, hexType.plain, hexType.plain }));

        anyChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.block, hexType.block, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.plain, hexType.block, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.plain, hexType.block, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.plain, hexType.highground, hexType.plain }));
        //make a different piece specific to this only
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.plain, hexType.plain, hexType.water }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.stone, hexType.plain, hexType.plain, hexType.water }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.block, hexType.plain, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.water, hexType.water, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.block, hexType.empty, hexType.plain, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.water, hexType.water, hexType.water, hexType.plain }));  // 3 piece special
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.stone, hexType.plain, hexType.block, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.highground, hexType.plain, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.water, hexType.water, hexType.plain }));

        anyChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.block, hexType.block, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.highground, hexType.block, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.highground, hexType.plain, hexType.empty, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.plain, hexType.empty, hexType.plain }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.plain, hexType.plain, hexType.plain, hexType.empty }));

        // Three identical all-water entries make a full water chunk three times as likely: with 24
        // templates an any chunk is all water 3 times in 24, one in eight.
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.water, hexType.water, hexType.water, hexType.water }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.water, hexType.water, hexType.water, hexType.water }));
        anyChunks.Add(new chunkRepo(new hexType[] { hexType.water, hexType.water, hexType.water, hexType.water }));
    }
    
    /// <summary>
    /// Expands each of the 25 chunks into a 2 by 2 block of a new 100-cell hexArray, so generated
    /// maps always use a 10 by 10 grid. Chunk c starts at row (c / 5) * 2 and column (c % 5) * 2;
    /// offsets 0, +1, +10 and +11 are top-left, top-right, bottom-left and bottom-right.
    /// </summary>
    private void ConvertChunksToHexes()
    {
        hexArray = new hexType[100];
        counter = 0;
        int whichHexY = 0;
        int whichHexX = 0;

        int rndm = 0;
        foreach (chunk singleChunk in chunkArray)
        {
            // Example: chunk 12 gives row 4 and column 4, so it fills cells 44, 45, 54 and 55.
            whichHexY = (counter / 5) * 2;
            whichHexX = (counter % 5) * 2;

            if (singleChunk == chunk.empty)
            {
                hexArray[whichHexY * 10 + whichHexX] = hexType.empty;
                hexArray[whichHexY * 10 + whichHexX + 1] = hexType.empty;
                hexArray[whichHexY * 10 + whichHexX + 10] = hexType.empty;
                hexArray[whichHexY * 10 + whichHexX + 11] = hexType.empty;
            }
            else if (singleChunk == chunk.flat)
            {
                hexArray[whichHexY * 10 + whichHexX] = hexType.plain;
                hexArray[whichHexY * 10 + whichHexX + 1] = hexType.plain;
                hexArray[whichHexY * 10 + whichHexX + 10] = hexType.plain;
                hexArray[whichHexY * 10 + whichHexX + 11] = hexType.plain;
            }
            else if (singleChunk == chunk.left)
            {
                rndm = UnityEngine.Random.Range(0, leftChunks.Count);
                hexArray[whichHexY * 10 + whichHexX] = leftChunks[rndm].hexes[0];
                hexArray[whichHexY * 10 + whichHexX + 1] = leftChunks[rndm].hexes[1];
                hexArray[whichHexY * 10 + whichHexX + 10] = leftChunks[rndm].hexes[2];
                hexArray[whichHexY * 10 + whichHexX + 11] = leftChunks[rndm].hexes[3];
            }
            else if (singleChunk == chunk.right)
            {
                // Right chunks write a left template in reverse order, 3, 2, 1, 0, which turns it
                // half a turn.
                rndm = UnityEngine.Random.Range(0, leftChunks.Count);
                hexArray[whichHexY * 10 + whichHexX] = leftChunks[rndm].hexes[3];
                hexArray[whichHexY * 10 + whichHexX + 1] = leftChunks[rndm].hexes[2];
                hexArray[whichHexY * 10 + whichHexX + 10] = leftChunks[rndm].hexes[1];
                hexArray[whichHexY * 10 + whichHexX + 11] = leftChunks[rndm].hexes[0];
            }
            else if (singleChunk == chunk.any)
            {
                // Any chunks pick from anyChunks and, on a coin flip, also use the reversed order.
                rndm = UnityEngine.Random.Range(0, anyChunks.Count);

                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    hexArray[whichHexY * 10 + whichHexX] = anyChunks[rndm].hexes[0];
                    hexArray[whichHexY * 10 + whichHexX + 1] = anyChunks[rndm].hexes[1];
                    hexArray[whichHexY * 10 + whichHexX + 10] = anyChunks[rndm].hexes[2];
                    hexArray[whichHexY * 10 + whichHexX + 11] = anyChunks[rndm].hexes[3];
                }
                else
                {
                    hexArray[whichHexY * 10 + whichHexX] = anyChunks[rndm].hexes[3];
                    hexArray[whichHexY * 10 + whichHexX + 1] = anyChunks[rndm].hexes[2];
                    hexArray[whichHexY * 10 + whichHexX + 10] = anyChunks[rndm].hexes[1];
                    hexArray[whichHexY * 10 + whichHexX + 11] = anyChunks[rndm].hexes[0];
                }

                //create 2 versions: 0123 and 3210 where 3210 is just reverved 0123
                //for it to generate well in the middle
                //or an option to do so if rand 2 is 1
            }

            counter++;
        }
    }

    /// <summary>
    /// Instantiates one tile per cell under gridParent and rebuilds hexDictionary. Row i, column j
    /// maps to index i * size + j; each row sits tileSize * heightProportion below the previous
    /// one, and odd rows are shifted right by half a tile. hexArray must hold at least size * size
    /// cells.
    /// </summary>
    public void generateGrid(int size)
    {
        hexDictionary = new Dictionary<int, Transform>();

        for (int i = 0; i < size; i++)
        {
            // Half-tile shift for odd rows; GetNeighbors, CalculateDistanceFromOrigin,
            // IsTouchingType and CalculateWaterCorner all assume this shape.
            float offset = (i % 2 == 0) ? 0 : GM.tileSize / 2f;
            for (int j = 0; j < size; j++)
            {
                int arrayNum = i * size + j;
                GameObject newHex = null;

                //instantiate new tile
                if (hexArray[arrayNum] != hexType.highground)
                {
                    // Highground cells use the hexH prefab; every other type uses hex.
                    newHex = Instantiate(hex, new Vector3(beginning_x + j * GM.tileSize + offset, beginning_y - i * (GM.tileSize * GM.heightProportion), 0),
                                Quaternion.identity,
                                gridParent);
                }
                else
                {
                    newHex = Instantiate(hexH, new Vector3(beginning_x + j * GM.tileSize + offset, beginning_y - i * (GM.tileSize * GM.heightProportion), 0),
                                Quaternion.identity,
                                gridParent);
                }


                //add sprite
                if (hexArray[arrayNum] == hexType.plain)
                {
                    // Sprites are loaded by name from Resources; the integer Random.Range excludes
                    // its maximum, so plain tiles use variants 1 to 3 while stone and block tiles
                    // use 1 to 2.
                    newHex.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_" + biomName +  "_mainE"+ Random.Range(1, 4));
                    newHex.GetComponent<hexScript>().Spawn(arrayNum, "Plain", false);
                }
                else if (hexArray[arrayNum] == hexType.highground)
                {
                    newHex.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_" + biomName + "_top1");
                    newHex.tag = "Rock";
                    newHex.GetComponent<hexScript>().Spawn(arrayNum, "Rock", false);
                }
                else if (hexArray[arrayNum] == hexType.water)
                {
                    // Water sprites use fixed names whatever the biome; the corner variant chosen
                    // by CalculateWaterCorner picks among the four.
                    newHex.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_jungle_liquid");
                    newHex.GetComponent<hexScript>().Spawn(arrayNum, "Water", willSpawnLava);
                }
                else if (hexArray[arrayNum] == hexType.waterL)
                {
                    newHex.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_jungle_liquidL");
                    newHex.GetComponent<hexScript>().Spawn(arrayNum, "Water", willSpawnLava);
                }
                else if (hexArray[arrayNum] == hexType.waterR)
                {
                    newHex.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_jungle_liquidR");
                    newHex.GetComponent<hexScript>().Spawn(arrayNum, "Water", willSpawnLava);
                }
                else if (hexArray[arrayNum] == hexType.waterT)
                {
                    newHex.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_jungle_liquidT");
                    newHex.GetComponent<hexScript>().Spawn(arrayNum, "Water", willSpawnLava);
                }
                else if (hexArray[arrayNum] == hexType.stone)
                {
                    newHex.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_"+ biomName + "_stone" + Random.Range(1, 3));
                    newHex.GetComponent<hexScript>().Spawn(arrayNum, "Stone", false);
                    newHex.tag = "Stone";
                }
                else if (hexArray[arrayNum] == hexType.addon)
                {
                    newHex.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_" + biomName + "_mainE" + Random.Range(1, 4));
                    newHex.GetComponent<hexScript>().Spawn(arrayNum, "Plain", false);
                }
                else if (hexArray[arrayNum] == hexType.empty)
                {
                    newHex.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_empty");
                    newHex.GetComponent<hexScript>().Spawn(arrayNum, "Empty", false);
                }
                else if (hexArray[arrayNum] == hexType.block)
                {
                    // Block cells become a Block tile marked as team 2 plus a separate blockade
                    // object, registered with the level manager and given blockHp. Types with no
                    // branch here, such as primal or bossOverride, get a tile with no sprite
                    // change and no Spawn call.
                    newHex.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_" + biomName + "_mainE" + Random.Range(1, 3));
                    newHex.GetComponent<hexScript>().Spawn(arrayNum, "Block", false);
                    newHex.GetComponent<hexScript>().takenByTeam = 2; // doesn't change color, not really taken, but TeleportForaward works

                    hexDictionary[arrayNum] = newHex.transform;

                    // The blockade sits at the tile's own position but under blockadesParent,
                    // where SetOrder gives it its sorting order.
                    GameObject newBlockage = Instantiate(blockage, new Vector3(beginning_x + j * GM.tileSize + offset, beginning_y - i * (GM.tileSize * GM.heightProportion), 0),
                               Quaternion.identity,
                               blockadesParent);

                    levelManager.blockadesOnBoardList.Add(new blockadeOnBoard(arrayNum, newBlockage, false));

                    
                    newBlockage.GetComponent<Blockade>().spriteControllerObj.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_" + biomName + "_bush");
                    newBlockage.GetComponent<Blockade>().myHex = arrayNum;
                    newBlockage.GetComponent<Blockade>().InitializeHpBar(blockHp);
                }
                // Every cell, block or not, ends up in hexDictionary.
                hexDictionary[arrayNum] = newHex.transform;
            }      
        }
    }

    /// <summary>
    /// Chooses candidate spawn cells for both teams. Bosses first mark their listed cells as
    /// bossOverride on the tile and in hexArray, so the search below skips them. Then each
    /// spawnList entry adds two free plain or addon cells to its team's list, picked by a row rule
    /// when a boss is present and by a diagonal rule otherwise; finally a quarter of each list is
    /// dropped from its end.
    /// </summary>
    private void PrepareSpawnHexes(List<primalToSpawn> spawnList)
    {
        //--------------------------
        // LEGEND
        //---------------------------

        //SpawnHexesTAKEN = team 0
        //spawnHexLIST = team 1

        //decide if this map has any boss
        bossAmongPrimals = false;
        // Any entry with boss set switches on the row rule, whether or not its name matches one of
        // the override branches.
        foreach(primalToSpawn currentPrimal in spawnList)
        {
            if (currentPrimal.boss == true)
            {
                bossAmongPrimals = true;

                //overwrite specific tiles with hole for boss
                if (currentPrimal.primalName == "AX_Mechataur")
                {
                    // For each listed cell id every tile is scanned; the matching tile becomes
                    // bossOverride, owned by team 1, and gets this boss's sprite.
                    foreach (int id in GM.mechataurOverrodeHexes)
                    {
                        foreach (Transform child in gridParent)
                        {
                            if (child.GetComponent<hexScript>().hexId == id)
                            {
                                child.GetComponent<hexScript>().type = "bossOverride";
                                child.GetComponent<hexScript>().takenByTeam = 1; // this is probably why map code is the way it is (bosses assign to spawn list 2). This leads to "Wahazar bug"
                                child.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_" + biomName + "_mechataur");
                            }

                        }

                        // hexArray is updated too, so the spawn search skips the cell and
                        // CreateBlockArray keeps it as bossOverride rather than plain.
                        hexArray[id] = hexType.bossOverride;
                    }
                }
                if (currentPrimal.primalName == "AW_NatureBoss")
                {
                    foreach (int id in GM.hortensiusOverrodeHexes)
                    {
                        foreach (Transform child in gridParent)
                        {
                            if (child.GetComponent<hexScript>().hexId == id)
                            {
                                child.GetComponent<hexScript>().type = "bossOverride";
                                // Unlike the first boss branch, oldType is also set to
                                // bossOverride, and the tile gets the empty sprite with a fully
                                // transparent colour.
                                child.GetComponent<hexScript>().oldType = "bossOverride";
                                child.GetComponent<hexScript>().takenByTeam = 1;
                                child.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_empty");
                                child.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
                            }

                        }

                        hexArray[id] = hexType.bossOverride;
                    }
                }
                if (currentPrimal.primalName == "AG_Inferia")
                {
                    foreach (int id in GM.inferiaOverrodeHexes)
                    {
                        foreach (Transform child in gridParent)
                        {
                            if (child.GetComponent<hexScript>().hexId == id)
                            {
                                child.GetComponent<hexScript>().type = "bossOverride";
                                child.GetComponent<hexScript>().oldType = "bossOverride";
                                child.GetComponent<hexScript>().takenByTeam = 1;
                                child.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_empty");
                                child.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
                            }

                        }

                        hexArray[id] = hexType.bossOverride;
                    }
                }
                if (currentPrimal.primalName == "AF_Abs")
                {
                    foreach (int id in GM.absOverrodeHexes)
                    {
                        foreach (Transform child in gridParent)
                        {
                            if (child.GetComponent<hexScript>().hexId == id)
                            {
                                child.GetComponent<hexScript>().type = "bossOverride";
                                child.GetComponent<hexScript>().oldType = "bossOverride";
                                child.GetComponent<hexScript>().takenByTeam = 1;
                                child.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_empty");
                                child.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
                            }

                        }

                        hexArray[id] = hexType.bossOverride;
                    }
                }
                if (currentPrimal.primalName == "AE_CatusH")
                {
                    foreach (int id in GM.catusOverrodeHexes)
                    {
                        foreach (Transform child in gridParent)
                        {
                            if (child.GetComponent<hexScript>().hexId == id)
                            {
                                child.GetComponent<hexScript>().type = "bossOverride";
                                child.GetComponent<hexScript>().oldType = "bossOverride";
                                child.GetComponent<hexScript>().takenByTeam = 1;
                                child.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_empty");
                                child.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
                            }

                        }

                        hexArray[id] = hexType.bossOverride;
                    }

                    // This branch clears the flag again, so unless a later boss entry sets it, the
                    // map uses the diagonal rule below.
                    bossAmongPrimals = false;
                }
                if (currentPrimal.primalName == "AC_Maestitia")
                {
                    foreach (int id in GM.maestitiaOverrodeHexes)
                    {
                        foreach (Transform child in gridParent)
                        {
                            if (child.GetComponent<hexScript>().hexId == id)
                            {
                                child.GetComponent<hexScript>().type = "bossOverride";
                                child.GetComponent<hexScript>().oldType = "bossOverride";
                                child.GetComponent<hexScript>().takenByTeam = 1;
                                child.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("hex_empty");
                                child.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
                            }

                        }

                        hexArray[id] = hexType.bossOverride;
                    }
                }
            }
        }


        //generate tiles to spawn (K still means closer to camera)
        counter2 = 0;
        

        // Both lists are rebuilt from scratch; a cell chosen for either team is excluded from
        // every later pick.
        spawnHexes0 = new List<int>();
        spawnHexes1 = new List<int>();

        if (bossAmongPrimals)
        {
            foreach (primalToSpawn currentPrimal in spawnList)
            {
                // Row rule, team 0: the free plain or addon cell in the largest row wins, and the
                // strict > keeps the first such cell in scan order.
                if(spawnList[counter2].team == 0)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        lowestHexID = 0;
                        lowestHexVal = 0;
                        counter = 0;
                        foreach (hexType hex in hexArray)
                        {
                            x = (counter - counter / gridSize) % gridSize;
                            y = counter / gridSize;
                            if (hexArray[y * gridSize + x] == hexType.plain || hexArray[y * gridSize + x] == hexType.addon)
                            {
                                //grid coordinate is "y * gridSize + x"
                                if (y > lowestHexVal && spawnHexes0.Contains(y * gridSize + x) == false && spawnHexes1.Contains(y * gridSize + x) == false)
                                {
                                    lowestHexVal = y;
                                    lowestHexID = counter;
                                    //found a good lowest X

                                }
                            }
                            counter++;
                        }

                        x = (lowestHexID - lowestHexID / gridSize) % gridSize;
                        y = lowestHexID / gridSize;
                        spawnHexes0.Add(y * gridSize + x);
                    }
                }
                else
                {
                    for (int i = 0; i < 2; i++)
                    {
                        // Row rule, team 1: the smallest row wins; <= lets later cells in the same
                        // row replace earlier ones, so the last free cell of the topmost usable
                        // row is taken.
                        lowestHexID = 9999;
                        lowestHexVal = 9999;
                        counter = 0;
                        foreach (hexType hex in hexArray)
                        {
                            x = (counter - counter / gridSize) % gridSize;
                            y = counter / gridSize;
                            if (hexArray[y * gridSize + x] == hexType.plain || hexArray[y * gridSize + x] == hexType.addon)
                            {
                                //grid coordinate is "y * gridSize + x"
                                if (y <= lowestHexVal && spawnHexes0.Contains(y * gridSize + x) == false && spawnHexes1.Contains(y * gridSize + x) == false)
                                {
                                    lowestHexVal = y;
                                    lowestHexID = counter;
                                    //found a good lowest X

                                }
                            }
                            counter++;
                        }

                        x = (lowestHexID - lowestHexID / gridSize) % gridSize;
                        y = lowestHexID / gridSize;
                        spawnHexes1.Add(y * gridSize + x);
                    }
                }
                
                counter2++;
            }
        }
        else
        {
            foreach (primalToSpawn currentPrimal in spawnList)
            {
                if (spawnList[counter2].team == 0)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        // Diagonal rule, team 0: the score row minus column is maximised,
                        // favouring the bottom-left corner.
                        lowestHexID = -1;
                        lowestHexVal = -1;
                        counter = 0;
                        foreach (hexType hex in hexArray)
                        {
                            x = (counter - counter / gridSize) % gridSize;
                            y = counter / gridSize;
                            if (hexArray[y * gridSize + x] == hexType.plain || hexArray[y * gridSize + x] == hexType.addon)
                            {
                                //grid coordinate is "y * gridSize + x"
                                if (-1 * x + y > lowestHexVal && spawnHexes0.Contains(y * gridSize + x) == false && spawnHexes1.Contains(y * gridSize + x) == false)
                                {
                                    lowestHexVal = -1 * x + y;
                                    lowestHexID = counter;
                                    //found a good lowest X

                                }
                            }
                            counter++;
                        }

                        x = (lowestHexID - lowestHexID / gridSize) % gridSize;
                        y = lowestHexID / gridSize;
                        spawnHexes0.Add(y * gridSize + x);
                    }
                }
                else
                {
                    for (int i = 0; i < 2; i++)
                    {
                        // Diagonal rule, team 1: row minus column is minimised while scanning from
                        // the last cell back, favouring the top-right corner.
                        lowestHexID = 9999;
                        lowestHexVal = 9999;
                        counter = hexArray.Length - 1;
                        for (int reverseCounter = hexArray.Length -1; reverseCounter > -1; reverseCounter--)
                        {
                            x = (counter - counter / gridSize) % gridSize;
                            y = counter / gridSize;
                            if (hexArray[y * gridSize + x] == hexType.plain || hexArray[y * gridSize + x] == hexType.addon)
                            {
                                //grid coordinate is "y * gridSize + x"
                                if (-1 * x + y < lowestHexVal && spawnHexes0.Contains(y * gridSize + x) == false && spawnHexes1.Contains(y * gridSize + x) == false)
                                {
                                    lowestHexVal = -1 * x + y;
                                    lowestHexID = counter;
                                    //found a good lowest X

                                }
                            }
                            counter--;
                        }

                        x = (lowestHexID - lowestHexID / gridSize) % gridSize;
                        y = lowestHexID / gridSize;
                        spawnHexes1.Add(y * gridSize + x);
                    }
                }

                counter2++;
            }
        }

        // Drops the last quarter of each list, rounded down: 8 cells lose 2, 6 lose 1 and 3 lose
        // none. Since each entry added two cells, every list still holds at least as many cells as
        // its team has entries.
        spawnHexes0.RemoveRange(spawnHexes0.Count - spawnHexes0.Count / 4, spawnHexes0.Count / 4);
        spawnHexes1.RemoveRange(spawnHexes1.Count - spawnHexes1.Count / 4, spawnHexes1.Count / 4);
    }

    

    /// <summary>
    /// Fisher–Yates shuffle in place: walking n down from Count - 1, it swaps element n with a
    /// random index from 0 to n. Lists of 0 or 1 items are left as they are.
    /// </summary>
    void Shuffle(IList<int> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            int value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    int origin;
    int smallOrigin;

    /// <summary>
    /// Shared loop index reused by many methods, CanReach included, so a loop that relies on its
    /// value must not call CanReach between uses.
    /// </summary>
    int counter;

    int counterRocks;

    bool canExit;
    bool left;
    bool right;

    int counter3;

    int hexesTakenNumber;

    int dist_xA;
    int dist_yA;

    int dist_xO;
    int dist_yO;

    int diff_x;
    int diff_y;

    int shortcut;

    int final_distance;

    /// <summary>
    /// Hit points given to each blockade's health bar in generateGrid; set from the map parameters.
    /// </summary>
    public int blockHp;

    int canvasAdjust;

    /// <summary>
    /// Candidate spawn cells for team 0 and team 1, filled by PrepareSpawnHexes, then shuffled and
    /// consumed in order by SpawnAllPrimalsRandomly.
    /// </summary>
    public List<int> spawnHexes0;
    public List<int> spawnHexes1;

    /// <summary>
    /// lakeIdStart is the water cell CullWaterfalls grows the current lake from; lakeMiddle is the
    /// position in that lake's list whose waterfall is always kept.
    /// </summary>
    int lakeMiddle;
    int lakeIdStart;

    /// <summary>
    /// Chooses between the row rule and the diagonal rule for spawn cells in PrepareSpawnHexes.
    /// </summary>
    bool bossAmongPrimals;

    float diff;
    /// <summary>
    /// Story hp scaling for friendly primals: diff is the upgrade multiplier and hpDiffBosses the
    /// bonus added from defeated-boss flags.
    /// </summary>
    float hpDiffBosses;

    /// <summary>
    /// Chunk budget of HexArray and the template pools filled by InitChunkList; right chunks reuse
    /// leftChunks in reverse.
    /// </summary>
    int howManyChunks;
    List<chunkRepo> leftChunks;
    List<chunkRepo> anyChunks;

    /// <summary>
    /// Candidate primalNumber in SpawnASinglePrimal, lowered until no board entry shares it.
    /// </summary>
    float proposedNumber;

    /// <summary>
    /// Places every spawnList entry on a random candidate cell of its team: team 0 entries take
    /// spawnHexes0 in shuffled order via counter, team 1 entries take spawnHexes1 via counter3.
    /// Each entry adds one board entry to levelManager.primalsOnBoardList, which is then indexed by
    /// counter2, so that list must start empty and each name must match exactly one primalInfo.
    /// </summary>
    private void SpawnAllPrimalsRandomly(List<primalToSpawn> spawnList)
    {
        Shuffle(spawnHexes0);
        Shuffle(spawnHexes1);

        counter3 = 0;
        counter2 = 0;
        counter = 0;

        foreach (primalToSpawn currentPrimal in spawnList)
        {
            //pick primal to spawn
            foreach (primalInfo pI in primalsSo.primalsInfo)
            {
                // The board entry is built from this primalInfo's movDist and isBoss together with
                // the entry's team.
                if (pI.primalName == spawnList[counter2].primalName)
                {
                    primal = pI.primal;
                    ability1 = pI.ability1;
                    ability2 = pI.ability2;
                    ability3 = pI.ability3;
                    ability4 = pI.ability4;
                    hp = pI.hp;
                    sounds = pI.sounds;
                    canvasAdjust = pI.canvasAdjust;

                    levelManager.primalsOnBoardList.Add(new primalOnBoard(pI.primalName,
                                                                          0,
                                                                          primal,
                                                                          currentPrimal.team,
                                                                          pI.movDist,
                                                                          false,
                                                                          false,
                                                                          pI.isBoss,
                                                                          1,
                                                                          1,
                                                                          new int[] { 0, 0, 0, 0, 0, 0}
                                                                          ));
                }
            }



            //spawn primal and evaluate coordinates
            if (spawnList[counter2].team == 0)
            {
                // Marks the cell as primal in hexArray so CreateBlockArray blocks it later; x and
                // y come straight from the index.
                hexArray[spawnHexes0[counter]] = hexType.primal;
                x = spawnHexes0[counter] % gridSize;
                y = spawnHexes0[counter] / gridSize;
                counter++;

            }
            else
            {
                hexArray[spawnHexes1[counter3]] = hexType.primal;
                x = spawnHexes1[counter3] % gridSize;
                y = spawnHexes1[counter3] / gridSize;
                counter3++;
            }


            //adjust position given offsets
            if (y % 2 == 0)
            {
                // Primals sit half a tile right of their tile's position from generateGrid on both
                // row parities: even rows add tileSize / 2, odd rows a full tile against the
                // tile's own half-tile shift.
                newPrimal = Instantiate(primal, new Vector3(beginning_x + x * GM.tileSize + GM.tileSize / 2, beginning_y - y * (GM.tileSize * GM.heightProportion), 0),
                                            Quaternion.identity, primalsParent);
            }
            else
            {
                newPrimal = Instantiate(primal, new Vector3(beginning_x + (x + 1) * GM.tileSize, beginning_y - y * (GM.tileSize * GM.heightProportion), 0),
                                            Quaternion.identity, primalsParent);
            }

            // Links the board entry made for this spawn to the new object.
            levelManager.primalsOnBoardList[counter2].primalObj = newPrimal;


            //adjust primalScripts so they have right setups
            // can be added only if controlled 
            // create prefab with default Abilities ? aka what pasive Abilities do you apply

            mv = newPrimal.GetComponent<MovePrimal>();
            mv.canvasAdjust = canvasAdjust;
            mv.primalName = spawnList[counter2].primalName;        

            // Each ability is copied so the primal can change its own without touching the entries
            // in primalsSo.
            mv.abilityMove1 = CloneAbility(ability1);
            mv.abilityMove2 = CloneAbility(ability2);
            mv.abilityAttack1 = CloneAbility(ability3);
            mv.abilityAttack2 = CloneAbility(ability4);

            mv.sounds = new soundReference[6];
            mv.sounds = sounds;

            //setValues
            mv.x = x;
            mv.y = y;
            mv.maxhp = hp;

            // Full health when maxHealth is set, otherwise the health stored on the entry.
            if (spawnList[counter2].maxHealth == true)
            {
                mv.currenthp = hp;
            }
            else
            {
                mv.currenthp = spawnList[counter2].health;
            }
            mv.myHex = gridSize * y + x;

            mv.team = spawnList[counter2].team;
            mv.isDead = false;

            // Ordering key: movDist minus a hundredth of the spawn position, so movDist 3 at
            // position 2 gives 2.98 and earlier spawns with equal movDist keep a larger value.
            mv.primalNumber = levelManager.primalsOnBoardList[counter2].movDist - ((float)counter2 / 100);
            levelManager.primalsOnBoardList[counter2].primalNumber = levelManager.primalsOnBoardList[counter2].movDist - ((float)counter2 / 100);

            // Non-boss shadow colour from the biome.
            mv.SwapColor(shadowCol);
            mv.InitializeHpBar(hp);

            // After the loop this holds the index of the last spawned primal.
            GM.primalToMove = counter2;

            // -1 as the old cell matches no tile, so only the new tile is marked as taken by the
            // team.
            TellTileItsTaken(-1, y * gridSize + x, spawnList[counter2].team);

            //update square
            counter2++;
        }
    }
    /// <summary>
    /// Places one primal on hexID, used for hand placement and for later spawns; whichPrimalIsIt
    /// must be the index of the board entry this call adds. In story mode friendly hp is scaled by
    /// upgrades and defeated bosses and enemy hp by overload, then a unique primalNumber is found.
    /// Later spawns update blockArray and buffs; initial placements advance the story bar or the
    /// placement flow.
    /// </summary>
    public void SpawnASinglePrimal(primalToSpawn primalTS, int hexID, int whichPrimalIsIt, bool laterSpawn)
    {
        //pick primal to spawn
        foreach (primalInfo pI in primalsSo.primalsInfo)
        {
            if (pI.primalName == primalTS.primalName)
            {
                primal = pI.primal;
                ability1 = pI.ability1;
                ability2 = pI.ability2;
                ability3 = pI.ability3;
                ability4 = pI.ability4;
                hp = pI.hp;

                sounds = pI.sounds;
                canvasAdjust = pI.canvasAdjust;

                // For heroChosen 0 or 5 in story mode, friendly primals get one more movDist than
                // their primalInfo; every other case uses it unchanged.
                if(GM.key_Data.heroChosen == 0 || GM.key_Data.heroChosen == 5)
                {
                    if ( GM.playingStory == true && primalTS.team == 0)
                    {
                        levelManager.primalsOnBoardList.Add(new primalOnBoard(pI.primalName,
                                                                          0,
                                                                          primal,
                                                                          primalTS.team,
                                                                          pI.movDist + 1,
                                                                          false,
                                                                          false,
                                                                          pI.isBoss,
                                                                          1,
                                                                          1,
                                                                          
                                                                      new int[6]));
                    }
                    else
                    {
                        levelManager.primalsOnBoardList.Add(new primalOnBoard(pI.primalName,
                                                                          0,
                                                                          primal,
                                                                          primalTS.team,
                                                                          pI.movDist,
                                                                          false,
                                                                          false,
                                                                          pI.isBoss,
                                                                          1,
                                                                          1,
                                                               new int[6]));
                    }
                }
                else
                {
                    levelManager.primalsOnBoardList.Add(new primalOnBoard(pI.primalName,
                                                                      0,
                                                                      primal,
                                                                      primalTS.team,
                                                                      pI.movDist,
                                                                      false,
                                                                      false,
                                                                      pI.isBoss,
                                                                      1,
                                                                      1,
                                                           new int[6]));
                    
                }
            }
        }

        
        // Only friendly primals in story mode are scaled up here.
        if (GM.playingStory == true && primalTS.team == 0)
        {
            hpDiffBosses = 0f;
            foreach (PrimalStats x in stats.allPrimalsStats)
            {
                if (primalTS.primalName == x.codeName)
                {
                    // Bonuses from the matching stats entry: +0.10 and +0.05 are added to the
                    // multiplier.
                    if (x.hortensiusDefeated) hpDiffBosses = hpDiffBosses + 0.10f;
                    if (x.maestitiaDefeated) hpDiffBosses = hpDiffBosses + 0.05f;

                }
            }

            //apppropriate scaling of primals hp if overload is placing increased numbers they are already sourcing from stats

            diff = 1;
            // Unless overload[9] is 3, the highest owned upgrade among slots 8 to 11 of ability1's
            // mana block sets the multiplier from 1.1 to 1.4; each mana type owns 13 slots, so
            // mana type 2 uses 34 to 37.
            if(GM.key_Data.overload[9] != 3)
            {
                if (GM.key_Data.upgrades[11 + 13 * ability1.mana_type] == true)
                   diff = 1.4f;
                else if (GM.key_Data.upgrades[10 + 13 * ability1.mana_type] == true)
                    diff = 1.3f;
                else if (GM.key_Data.upgrades[9 + 13 * ability1.mana_type] == true)
                    diff = 1.2f;
                else if (GM.key_Data.upgrades[8 + 13 * ability1.mana_type] == true)
                    diff = 1.1f;
            }

            // Example: hp 100 with slot 10 owned (1.3) and the +0.10 bonus gives (int)(100 * 1.4)
            // = 140.
            hp = (int)(hp * (diff + hpDiffBosses));
        }

        if (GM.playingStory == true && primalTS.team == 1 && !primalTS.boss)
        {
            // Story enemies that aren't bosses gain 15% per overload[1] level: hp 100 at level 2
            // becomes 130.
            hp = hp + (int)(hp * GM.key_Data.overload[1] * 0.15f);
        }




        x = hexID % gridSize;
        y = hexID / gridSize;
        // Marks the cell as primal in hexArray; blockArray is updated separately below for later
        // spawns.
        hexArray[hexID] = hexType.primal;


        //adjust position given offsets
        if (y % 2 == 0)
        {
            // Same half-tile placement as in SpawnAllPrimalsRandomly, and the beam below uses the
            // same position.
            newPrimal = Instantiate(primal, new Vector3(beginning_x + x * GM.tileSize + GM.tileSize / 2, beginning_y - y * (GM.tileSize * GM.heightProportion), 0),
                                        Quaternion.identity, primalsParent);

            //stylized and logical enough to put beam creation logic here. split after exit is more organized but whatever
            if (primalTS.team == 0 || GM.playingStory == false)
            {
                if(!laterSpawn)
                    Instantiate(beam, new Vector3(beginning_x + x * GM.tileSize + GM.tileSize / 2, beginning_y - y * (GM.tileSize * GM.heightProportion), 0),
                                        Quaternion.identity, beamsParent);
            }
            

        }
        else
        {
            newPrimal = Instantiate(primal, new Vector3(beginning_x + (x + 1) * GM.tileSize, beginning_y - y * (GM.tileSize * GM.heightProportion), 0),
                                        Quaternion.identity, primalsParent);

            //stylized and logical enough to put beam creation logic here. split after exit is more organized but whatever
            if (primalTS.team == 0 || GM.playingStory == false)
            {
                if (!laterSpawn)
                {
                    Instantiate(beam, new Vector3(beginning_x + (x + 1) * GM.tileSize, beginning_y - y * (GM.tileSize * GM.heightProportion), 0),
                                        Quaternion.identity, beamsParent);
                }
                    
            }
        }
        // whichPrimalIsIt is expected to point at the entry added above.
        levelManager.primalsOnBoardList[whichPrimalIsIt].primalObj = newPrimal;


        //adjust primalScripts so they have right setups
        // can be added only if controlled 
        // create prefab with default Abilities ? aka what pasive Abilities do you apply

        mv = newPrimal.GetComponent<MovePrimal>();

        mv.canvasAdjust = canvasAdjust;

        mv.primalName = primalTS.primalName;        

        mv.abilityMove1 = CloneAbility(ability1);
        mv.abilityMove2 = CloneAbility(ability2);
        mv.abilityAttack1 = CloneAbility(ability3);
        mv.abilityAttack2 = CloneAbility(ability4);

        mv.sounds = new soundReference[6];
        mv.sounds = sounds;

        //setValues
        mv.x = x;
        mv.y = y;
        mv.maxhp = hp;

        if(primalTS.maxHealth == true)
        {
            mv.currenthp = hp;
        }
        else
        {
            mv.currenthp = primalTS.health;
        }        
        mv.myHex = gridSize * y + x;

        mv.team = primalTS.team;
        mv.isDead = false;

        
        // Starts at movDist minus a thousandth of the index, e.g. 4 at index 3 gives 3.997. The
        // loop compares against every board entry by exact float equality and lowers the number by
        // 0.001 until a full pass finds no match.
        proposedNumber = levelManager.primalsOnBoardList[whichPrimalIsIt].movDist - ((float)whichPrimalIsIt / 1000);
        canExit = false;
        while (!canExit) //there was a bug where two defensive fernans spawned through custom map at the same time and they had same primal number (set below)
        {
            // this is a classic bug at early levels (what if i have primalnumer 100 and 99 lowers 1 = 99 so suddenly there are two 99es)
            // only thing that gets rid of this is to continue to extremely low so to speak

            canExit = true;
            foreach (primalOnBoard primOnBoard in levelManager.primalsOnBoardList)
            {
                if (primOnBoard.primalNumber == proposedNumber)
                {
                    Debug.LogWarning("A primal tried to spawn with the same primal number");
                    proposedNumber = proposedNumber - 0.001f;
                    canExit = false;
                }
            }

        }

        mv.primalNumber = proposedNumber;
        levelManager.primalsOnBoardList[whichPrimalIsIt].primalNumber = proposedNumber;
        
        
        mv.InitializeHpBar(hp);

        if (primalTS.boss == true)
        {
            // Bosses are drawn 800 sorting steps above their normal order, sprite and shadow
            // alike, get token 2 set to 1, and keep their own shadow colour.
            SpriteRenderer mySpriteR = mv.spriteControllerObj.GetComponent<SpriteRenderer>();
            mySpriteR.sortingOrder = mySpriteR.sortingOrder + 800;
            SpriteRenderer mySpriteR2 = mv.shadow.GetComponent<SpriteRenderer>();
            mySpriteR2.sortingOrder = mySpriteR2.sortingOrder + 800;
            mv.boss = true;

            levelManager.primalsOnBoardList[whichPrimalIsIt].tokens[2] = 1;
        }
        else
        {
            mv.SwapColor(shadowCol);
        }


        TellTileItsTaken(-1, y * gridSize + x, primalTS.team);
        if (laterSpawn)
        {
            // Later spawns come after GenerateMap2, so blockArray is updated here. A primal_h cell
            // keeps its value and instead marks the primal elevated, raised by a quarter tile
            // (5/20) with z set to 1.
            if (blockArray[y * gridSize + x] != hexType.primal_h)
            {
                blockArray[y * gridSize + x] = hexType.primal;
            }
            else
            {
                mv.elevated = true;
                mv.transform.position = new Vector3(mv.transform.position.x, mv.transform.position.y + GM.tileSize * 5f / 20f, 1);
            }

            
            // Buffs are looked up by primalNumber, so this must follow the uniqueness loop.
            if (primalTS.team == 0)
                levelManager.buffsManager.ApplyBuffsToASinglePrimal(proposedNumber);
            else
                levelManager.buffsManager.ApplyBuffsToASingleEnemyPrimal(proposedNumber);            
        }
        else if (levelManager.storyBarInit == false && GM.playingStory == true)
        {
            
            // First story placement: if the next entry to fetch is friendly, the bar is
            // initialised once and the coroutine started; otherwise placement continues.
            // primalPlacementPointer + 1 must be a valid index in GM.primalsToFetch.
            if (GM.primalsToFetch[levelManager.primalPlacementPointer + 1].team == 0 )
            {
                //"static" bar
                //initialize health for starting primals
                //breaks if there are no friendly primals placed

                
                levelManager.barScr.InitializeBar();
                levelManager.storyBarInit = true;

                StartCoroutine(levelManager.WaitForBar_MapGen());
            }
            else
            {
                levelManager.InitializePrimalPlacement();
            }
        }
        else //arena
        {
            // Every other initial placement, including story placements after the bar was set up,
            // continues the placement flow.
            levelManager.InitializePrimalPlacement();
        }
    }

    /// <summary>
    /// Builds blockArray from hexArray cell by cell: plain and addon become plain; block and primal
    /// become primal, which IsTraversable accepts for no type; all water variants become water;
    /// highground, stone and bossOverride keep their type; anything else becomes empty.
    /// </summary>
    private void CreateBlockArray()
    {
        counter = 0;
        // A fresh array of gridSize squared, so blockArray is rebuilt rather than merged on each
        // call.
        blockArray = new hexType[gridSize * gridSize];
        foreach (hexType hex in blockArray)
        {
            if (hexArray[counter] == hexType.plain || hexArray[counter] == hexType.addon)
            {
                blockArray[counter] = hexType.plain;
            }
            else if (hexArray[counter] == hexType.highground)
            {
                blockArray[counter] = hexType.highground;
            }
            else if (hexArray[counter] == hexType.block || hexArray[counter] == hexType.primal)
            {
                blockArray[counter] = hexType.primal;
            }
            else if (hexArray[counter] == hexType.water || hexArray[counter] == hexType.waterL
                    || hexArray[counter] == hexType.waterR || hexArray[counter] == hexType.waterT)
            {
                blockArray[counter] = hexType.water;
            }
            else if (hexArray[counter] == hexType.stone)
            {
                blockArray[counter] = hexType.stone;
            }
            else if (hexArray[counter] == hexType.bossOverride)
            {
                blockArray[counter] = hexType.bossOverride;
            }
            else
            {
                blockArray[counter] = hexType.empty;
            }

            counter++;
        }
    }

    /// <summary>
    /// Derives sorting orders from world y so lower tiles draw over higher ones. The base is
    /// ((int)y + 180) * -10; Rock tiles add 20 and pass +30 to hexScript.Sort, other tiles add 0
    /// and pass +10, and blockades add 20. Example: y = -20.5 truncates to -20, giving -1600, so a
    /// Rock tile gets -1580. Tiles within one whole unit of y share an order.
    /// </summary>
    public void SetOrder()
    {
        foreach (Transform child in gridParent)
        {
            if (child.tag == "Rock")
            {
                child.GetComponent<SpriteRenderer>().sortingOrder = ((int)child.transform.position.y + 180) * (-10) + 20;
                child.GetComponent<hexScript>().Sort(((int)child.transform.position.y + 180) * (-10) + 30);
            }
            else
            {
                child.GetComponent<SpriteRenderer>().sortingOrder = ((int)child.transform.position.y + 180) * (-10);
                child.GetComponent<hexScript>().Sort(((int)child.transform.position.y + 180) * (-10) + 10);
            }

        }

        foreach (Transform child in blockadesParent)
        {
            child.GetComponent<Blockade>().spriteControllerObj.GetComponent<SpriteRenderer>().sortingOrder = ((int)child.transform.position.y + 180) * (-10) + 20;
        }
    }

    /// <summary>
    /// Copies the settings of the map parameter whose name matches biomeToGenerate; with several
    /// matches the last one wins, and with none the previous values stay. The five known biome
    /// names then pick a pillar sprite and shadow colour, indices 0 to 4.
    /// </summary>
    void ChooseBiom(string biomeToGenerate)
    {
        foreach (mapParameter param in mapSo.mapParameters)
        {
            if (param.name == biomeToGenerate)
            {
                this.mapMadeByHand = param.mapMadeByHand;
                this.mapOverrideString = param.mapHexList;
                this.gridSize = (int)param.grid_size;

                this.biomName = param.biomName;

                currentCol = new Color(0, 0, 0); //legacy not needed

                GM.sizeMultiplier = param.arena_size_multiplier;
                this.blockHp = param.blockageHp;

                // AI values are multiplied, not set, so they compound over repeated generations,
                // and the addon is truncated to int first: an addon of 1.5 multiplies aggression
                // by 1 and proximity by (int)3.75 = 3.
                GetComponent<AI>().aggression = GetComponent<AI>().aggression * (int)(param.aiAggroAddon);
                GetComponent<AI>().proximityValueMultiplier = GetComponent<AI>().proximityValueMultiplier * (int)(2.5f * param.aiAggroAddon);
            }
        }

        // A biome name outside these five leaves the pillar sprite and shadowCol from the previous
        // map.
        if (biomName == "fire")
        {
            pillarsObj.GetComponent<SpriteRenderer>().sprite = pillarsSprites[0];
            shadowCol = biomColors[0];
        }
        if (biomName == "jungle")
        {
            pillarsObj.GetComponent<SpriteRenderer>().sprite = pillarsSprites[1];
            shadowCol = biomColors[1];
        }
        if (biomName == "arcana")
        {
            pillarsObj.GetComponent<SpriteRenderer>().sprite = pillarsSprites[2];
            shadowCol = biomColors[2];
        }
        if (biomName == "desert")
        {
            pillarsObj.GetComponent<SpriteRenderer>().sprite = pillarsSprites[3];
            shadowCol = biomColors[3];
        }
        if (biomName == "ice")
        {
            pillarsObj.GetComponent<SpriteRenderer>().sprite = pillarsSprites[4];
            shadowCol = biomColors[4];
        }
    }

    /// <summary>
    /// Arena version of ChooseBiom, reading GM.pvpMaps[GM.mapToLoadArena] instead of mapSo; the AI
    /// multipliers and biome sprites follow the same rules.
    /// </summary>
    void ChooseBiomArena()
    {
        this.mapMadeByHand = GM.pvpMaps[GM.mapToLoadArena].mapMadeByHand;
        this.mapOverrideString = GM.pvpMaps[GM.mapToLoadArena].mapHexList;
        this.gridSize = (int)GM.pvpMaps[GM.mapToLoadArena].grid_size;

        this.biomName = GM.pvpMaps[GM.mapToLoadArena].biomName;

        currentCol = new Color(0, 0, 0);

        GM.sizeMultiplier = GM.pvpMaps[GM.mapToLoadArena].arena_size_multiplier;
        this.blockHp = GM.pvpMaps[GM.mapToLoadArena].blockageHp;

        GetComponent<AI>().aggression = GetComponent<AI>().aggression * ((int)GM.pvpMaps[GM.mapToLoadArena].aiAggroAddon);
        GetComponent<AI>().proximityValueMultiplier = GetComponent<AI>().proximityValueMultiplier * (int)(2.5f * GM.pvpMaps[GM.mapToLoadArena].aiAggroAddon);

        if (biomName == "fire")
        {
            pillarsObj.GetComponent<SpriteRenderer>().sprite = pillarsSprites[0];
            shadowCol = biomColors[0];
        }
        if (biomName == "jungle")
        {
            pillarsObj.GetComponent<SpriteRenderer>().sprite = pillarsSprites[1];
            shadowCol = biomColors[1];
        }
        if (biomName == "arcana")
        {
            pillarsObj.GetComponent<SpriteRenderer>().sprite = pillarsSprites[2];
            shadowCol = biomColors[2];
        }
        if (biomName == "desert")
        {
            pillarsObj.GetComponent<SpriteRenderer>().sprite = pillarsSprites[3];
            shadowCol = biomColors[3];
        }
        if (biomName == "ice")
        {
            pillarsObj.GetComponent<SpriteRenderer>().sprite = pillarsSprites[4];
            shadowCol = biomColors[4];
        }
    }

    /// <summary>
    /// Computes the centre cell and the world position of cell 0 from gridSize.
    /// </summary>
    private void CalculateBeginnigns()
    {
        // Centre cell: even sizes take row size / 2, column size / 2, so 10 gives 55; odd sizes
        // the exact middle, so 9 gives 40.
        if (gridSize % 2 == 0)
        {
            origin = gridSize * gridSize / 2 + gridSize / 2;
        }
        else
        {
            origin = (gridSize * gridSize - 1) / 2;
        }

        //both sizes work well for centering
        beginning_x = -(int)(gridSize * GM.tileSize / 2) - GM.tileSize / 2 + GM.tileSize/4;
        // beginning_x centres the row width around 0 with a quarter-tile correction; beginning_y
        // starts at -44 and rises one row height for every two rows beyond two, so size 10 gives
        // -44 plus four row heights.
        beginning_y = -44 + (int)((gridSize - 2) / 2) * (GM.tileSize * GM.heightProportion);
    }

    /// <summary>
    /// True only at hex distance exactly 1, so a cell isn't adjacent to itself.
    /// </summary>
    public bool IsAdjacent(int id, int reference)
    {
        int myDistance = CalculateDistanceFromOrigin(id, reference);
        if (myDistance == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hex distance between two cells of the offset grid with odd rows shifted right. Each vertical
    /// step can also move one column, so diff_y / 2 columns come free, plus one more when the rows
    /// differ in parity and the target column lies on the side the shift favours; the free count is
    /// capped at diff_x.
    /// </summary>
    public int CalculateDistanceFromOrigin(int arrayNum, int origin)
    {
        int dist_xA = arrayNum % gridSize;
        int dist_yA = arrayNum / gridSize;

        int dist_xO = origin % gridSize;
        int dist_yO = origin / gridSize;

        int diff_x = Mathf.Abs(dist_xA - dist_xO);
        int diff_y = Mathf.Abs(dist_yA - dist_yO);

        int shortcut = diff_y / 2;

        // Example: from (column 1, row 1) to (2, 0): diff_x 1, diff_y 1, shortcut 0 + 1 since row
        // 0 is even and 1 < 2, so the distance is 1 + 1 - 1 = 1, matching GetNeighbors. From (3,
        // 1) the bonus doesn't apply and the distance is 2.
        if (((dist_yA + dist_yO) & 1) == 1)
        {
            if (((dist_yO & 1) == 0) && dist_xA < dist_xO)
            {
                shortcut++;
            }
            else if (((dist_yO & 1) == 1) && dist_xA > dist_xO)
            {
                shortcut++;
            }
        }

        // Capping keeps the result at least diff_y: (2, 0) to (2, 2) has shortcut 1 capped to 0,
        // so the distance is 2.
        if (shortcut > diff_x) shortcut = diff_x;

        int final_distance = diff_x + diff_y - shortcut;

        return final_distance;
    }

    /// <summary>
    /// True when a hex neighbour of arrayNum in the given array has type touchingWhat. When looking
    /// for empty, any cell in the first or last column, the top row, or with arrayNum + gridSize
    /// past gridSize squared counts as touching, so the map border acts as empty.
    /// </summary>
    private bool IsTouchingType(int gridSize, int arrayNum, hexType[] hexArray, hexType touchingWhat)
    {

        // Row parity decides which diagonal pair is checked: even rows look up-left and down-left,
        // odd rows down-right and up-right, matching GetNeighbors.
        dist_yA = arrayNum / gridSize;

        if(touchingWhat == hexType.empty)
        {
            if ((arrayNum + 1) % gridSize == 0 ||
            (arrayNum + 1) % gridSize == 1 ||
            arrayNum < gridSize ||
            arrayNum + gridSize > gridSize * gridSize)
            {
                return true;
            }
        }
        

        // Each index is range-checked before its read; && guards the array access, while the &
        // further down only joins the parity test to the read.
        if (arrayNum != 0 && hexArray[arrayNum - 1] == touchingWhat)
        {
            return true;
        }
        if (arrayNum != gridSize * gridSize - 1 && hexArray[arrayNum + 1] == touchingWhat)
        {
            return true;
        }

        if (arrayNum >= gridSize && hexArray[arrayNum - gridSize] == touchingWhat)
        {
            return true;
        }
        if (arrayNum + gridSize <= gridSize * gridSize - 1 && hexArray[arrayNum + gridSize] == touchingWhat)
        {
            return true;
        }

        if (arrayNum >= gridSize + 1 && (dist_yA % 2 == 0) &
                hexArray[arrayNum - gridSize - 1] == touchingWhat)
        {
            return true;
        }
        if (arrayNum + gridSize - 1 <= gridSize * gridSize - 1 && (dist_yA % 2 == 0) &
            hexArray[arrayNum + gridSize - 1] == touchingWhat)
        {
            return true;
        }

        if (arrayNum + gridSize + 1 <= gridSize * gridSize - 1 && (dist_yA % 2 != 0) &
                hexArray[arrayNum + gridSize + 1] == touchingWhat)
        {
            return true;
        }
        if (arrayNum >= gridSize - 1 && (dist_yA % 2 != 0) &
            hexArray[arrayNum - gridSize + 1] == touchingWhat)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the water sprite variant from the cells above: a non-water upper-left neighbour sets
    /// left, a non-water upper-right one sets right; both give waterT, one gives waterL or waterR,
    /// none keeps water. Top-row cells have nothing above and stay water.
    /// </summary>
    private hexType CalculateWaterCorner(int gridSize, int arrayNum, hexType[] hexArray)
    {
        dist_yA = arrayNum / gridSize;
        
        left = false;
        right = false;
        // The cell straight above, index - gridSize, is the upper-right neighbour for even rows
        // and the upper-left one for odd rows, because odd rows are shifted right.
        if (arrayNum >= gridSize && 
            hexArray[arrayNum - gridSize] != hexType.water &&
            hexArray[arrayNum - gridSize] != hexType.waterL &&
            hexArray[arrayNum - gridSize] != hexType.waterR &&
            hexArray[arrayNum - gridSize] != hexType.waterT)
        {
            if(dist_yA % 2 == 0)
            {
                right = true;
            }
            else
            {
                left = true;
            }
        }
        // Even rows also check index - gridSize - 1, their other upper neighbour, on the left.
        if (arrayNum >= gridSize + 1 && (dist_yA % 2 == 0) &
            hexArray[arrayNum - gridSize - 1] != hexType.water &&
            (dist_yA % 2 == 0) &
            hexArray[arrayNum - gridSize - 1] != hexType.waterL &&
            (dist_yA % 2 == 0) &
            hexArray[arrayNum - gridSize - 1] != hexType.waterR &&
            (dist_yA % 2 == 0) &
            hexArray[arrayNum - gridSize - 1] != hexType.waterT)
        {
            left = true;
        }

        // Odd rows also check index - gridSize + 1, their other upper neighbour, on the right.
        if (arrayNum >= gridSize - 1 && (dist_yA % 2 != 0) &
            hexArray[arrayNum - gridSize + 1] != hexType.water &&
            (dist_yA % 2 != 0) &
            hexArray[arrayNum - gridSize + 1] != hexType.waterL &&
            (dist_yA % 2 != 0) &
            hexArray[arrayNum - gridSize + 1] != hexType.waterR &&
            (dist_yA % 2 != 0) &
            hexArray[arrayNum - gridSize + 1] != hexType.waterT)
        {
            right = true;
        }

        if(left == true && right == true)
        {
            return hexType.waterT;
        }
        if (left == true)
        {
            return hexType.waterL;
        }
        if (right == true)
        {
            return hexType.waterR;
        }

        
        
        return hexType.water;
    }

    /// <summary>
    /// Works on the generated 10 by 10 grid, with the size fixed at 10. First every empty cell
    /// touching water becomes a block; then water that still touches empty, the border included,
    /// becomes highground. The order matters: blocks placed in the first pass no longer count as
    /// empty for the second.
    /// </summary>
    private void EncloseWater()
    {
        //all empty tiles next to water are BLOCKS
        
        for (int i = 0; i < 100; i++) {
            if (hexArray[i] == hexType.empty && IsTouchingType(10, i, hexArray, hexType.water))
            {
                hexArray[i] = hexType.block;
            }
        }
        //all water tiles next to empty ones are HIGHGROUND

        for (int i = 0; i < 100; i++)
        {
            if (hexArray[i] == hexType.water && IsTouchingType(10, i, hexArray, hexType.empty))
            {
                hexArray[i] = hexType.highground;
            }
        }
    }

    /// <summary>
    /// Counts plain cells in the given array; it uses the shared counter3 and resets it to 0 before
    /// returning.
    /// </summary>
    private int CountHexes(hexType[] hexArray)
    {
        hexesTakenNumber = 0;

        counter3 = 0;
        foreach (hexType hex in hexArray)
        {
            if (hexArray[counter3] == hexType.plain)
            {
                hexesTakenNumber++;
            }
        counter3++;
        }
        counter3 = 0;
        return hexesTakenNumber;
    }

    /// <summary>
    /// A* search between two cells over cells IsTraversable accepts for the given type. Every step
    /// costs 1 and CalculateDistanceFromOrigin is the estimate; the queue is a plain list scanned
    /// for its lowest total. On success movList holds the path and pathPossible stays true;
    /// otherwise pathPossible becomes false. The start cell is never tested for traversability, but
    /// the goal is only reached if it passes.
    /// </summary>
    public void FindPath(int from, int to, string type)
    {
        //Priority Queue -> lower value means something is going to be potentially faster than others
        //value is estDistance + realDistanceUsed

        //enclose closed set (so something that has already been seen) and a way to reconstruct the path => Dictionary<int, int>

        List<hexParameters> priorityQueue = new List<hexParameters>();

        
        // closedSet holds expanded cells, cameFrom the best known predecessor of each cell for
        // rebuilding the path, and realDist the step count from the start.
        HashSet<int> closedSet = new HashSet<int>();
        Dictionary<int, int> cameFrom = new Dictionary<int, int>();
        Dictionary<int, int> realDist = new Dictionary<int, int>();

        //hexParameters must also include realDistance in order for this method to work
        int estDistance = CalculateDistanceFromOrigin(from, to);
        hexParameters initialHex = new hexParameters(from, estDistance, 0);
        priorityQueue.Add(initialHex);
        realDist[from] = 0;

        pathPossible = true;

        bool abortConditionMet = false;
        hexParameters hexValue = initialHex;
        while (priorityQueue.Count > 0)
        {
            // Linear scan for the lowest total; ties keep the earliest entry.
            int v = 0;
            for (int i = 1; i < priorityQueue.Count; i++)
            {
                if (priorityQueue[i].distanceEst < priorityQueue[v].distanceEst) v = i;
            }

            hexValue = priorityQueue[v];
            priorityQueue.RemoveAt(v);

            // The goal is recognised when popped, not when first seen, so its cost is final. If
            // from equals to this triggers at once, and the path is just the start.
            if (hexValue.ID == to)
            {
                abortConditionMet = true;
                break;
            }

            closedSet.Add(hexValue.ID);
            foreach (int item in GetNeighbors(hexValue.ID))
            {                
                if(IsTraversable(item, type) && !closedSet.Contains(item))
                {
                    
                    
                    // Every move adds exactly 1.
                    int newRealDist = realDist[hexValue.ID] + 1;
                    bool isBetter = false;

                    if (!realDist.ContainsKey(item))
                    {
                        isBetter = true;
                    }
                    else if(newRealDist < realDist[item])
                    {
                        isBetter = true;
                    }

                    

                    if (isBetter)
                    {
                        cameFrom[item] = hexValue.ID;
                        realDist[item] = newRealDist;

                        
                        int heuristicDistance = CalculateDistanceFromOrigin(item, to);
                        int totalCost = newRealDist + heuristicDistance;
                        hexParameters potentialHex = new hexParameters(item, totalCost, newRealDist);

                        // A cell already queued is replaced only if the new total is lower, and is
                        // never queued twice.
                        bool alreadyOnList = false;
                        for (int i = 0; i < priorityQueue.Count; i++)
                        {
                            if (priorityQueue[i].ID == item)
                            {
                                if (priorityQueue[i].distanceEst > totalCost)
                                    priorityQueue[i] = potentialHex;
                                alreadyOnList = true;
                                break;
                            }
                        }

                        if (!alreadyOnList)
                        {
                            priorityQueue.Add(potentialHex);
                        }
                    }
                }
            }

            
        }

        


        //eval
        if (abortConditionMet)
        {
            // Walks cameFrom back from the goal collecting column and row pairs, then reverses
            // them; the start is added explicitly because the loop stops before it.
            List<movParameter> finalPath = new List<movParameter>();
            int currentID = to;

            while (currentID != from)
            {
                int x = currentID % gridSize;
                int y = currentID / gridSize;
                finalPath.Add(new movParameter(x, y));

                // Stops if a cell has no recorded predecessor, so the walk can't run past the end
                // of the chain.
                if (!cameFrom.ContainsKey(currentID))
                {
                    break;
                }

                currentID = cameFrom[currentID];
            }            
            
            finalPath.Add(new movParameter(from % gridSize, from / gridSize));
            finalPath.Reverse();

            movList = finalPath;
            return;
        }

        
            
        // Reached only when the queue empties without popping the goal.
        pathPossible = false; 
        //we evaluate against our bool if a path is truly possilbe and only return something accordingly
    }

    /// <summary>
    /// Lists the in-grid neighbours of a cell: left, right, up and down, plus two diagonals whose
    /// side depends on row parity, left for even rows and right for odd rows, because odd rows are
    /// drawn half a tile to the right. A corner cell such as 0 gets only two.
    /// </summary>
    public List<int> GetNeighbors(int hexId)
    {
        int x = hexId % gridSize;
        int y = hexId / gridSize;

        List<int> neighbors = new List<int>();


        //logic
        if (x - 1 >= 0) neighbors.Add(y * gridSize + (x - 1));
        // Horizontal neighbours are checked against the column range, so row ends don't wrap into
        // the next row.
        if (x + 1 < gridSize) neighbors.Add(y * gridSize + (x + 1));

        if (y - 1 >= 0) neighbors.Add((y - 1) * gridSize + x);
        if (y + 1 < gridSize) neighbors.Add((y + 1) * gridSize + x);

        if (y % 2 == 0) // beginning at origin, first ring is changed because we added new hexes (this is why blocks and stuff are at -2 for generation points)
        {
            if (y - 1 >= 0 && x - 1 >= 0) neighbors.Add((y - 1) * gridSize + (x - 1));
            if (y + 1 < gridSize && x - 1 >= 0) neighbors.Add((y + 1) * gridSize + (x - 1));
        }
        else
        {
            if (y - 1 >= 0 && x + 1 < gridSize) neighbors.Add((y - 1) * gridSize + (x + 1));
            if (y + 1 < gridSize && x + 1 < gridSize) neighbors.Add((y + 1) * gridSize + (x + 1));
        }

        return neighbors;
    }

    /// <summary>
    /// Maps a movement type to the one blockArray value it may enter: Plain to plain, Rock or
    /// Highground to highground. Any other type, and any call before blockArray exists, gives
    /// false, so water, stone, primal and empty cells are never entered by FindPath.
    /// </summary>
    public bool IsTraversable(int hexId, string type)
    {
        if (blockArray == null || blockArray.Length == 0) return false;

        if (type == "Plain")
        {
            return blockArray[hexId] == hexType.plain;
        }
        else if (type == "Rock" || type == "Highground")
        {
            return blockArray[hexId] == hexType.highground;
        }
        return false;
    }


    /// <summary>
    /// Reports whether to can be reached from from through cells whose blockArray value equals
    /// medium, also through primal cells when GM.mapCheck is set, within maxDistance steps. A
    /// best-first expansion fills the closed list, then a backtracking pass walks from the goal to
    /// the start through closed cells with falling walked values, and counter ends as that step
    /// count. CanReach(a, a, ...) returns true at once.
    /// </summary>
    public bool CanReach(int from, int to, hexType medium, int maxDistance)
    {
        pathPossible = true;

        // All three lists are shared fields, so results of an earlier call are discarded here.
        hexOpenArray.Clear();
        hexClosedArray.Clear();
        hexAllArray.Clear();

        myCandidate = new hexParameters(from, CalculateDistanceFromOrigin(from, to), 0);
        hexClosedArray.Add(myCandidate);

        //generate array of all (aka all empty hexes)
        counter = 0;
        // Candidates are every cell except from whose blockArray value is medium; the start itself
        // goes straight into the closed list.
        for (int i = 0; i < gridSize * gridSize; i++)
        {
            if (counter != from)
            {
                if (GM.mapCheck)
                {
                    if (blockArray[counter] == medium || blockArray[counter] == hexType.primal)
                    {
                        hexAllArray.Add(new hexParameters(counter, CalculateDistanceFromOrigin(counter, to), 0));
                    }
                }
                else
                {
                    if (blockArray[counter] == medium)
                    {
                        hexAllArray.Add(new hexParameters(counter, CalculateDistanceFromOrigin(counter, to), 0));
                    }
                }
            }
            counter++;
        }

        //A* Main thing
        counter = 0;
        // Each round adds unseen candidates adjacent to the current cell to the open list, then
        // moves to the open cell with the lowest estimate. The third constructor argument is
        // counter + 1, the round number, not the path length.
        while (myCandidate.ID != to)
        {
            foreach (hexParameters hex in hexAllArray)
            {
                // IsAdjacent computes a full hex distance per candidate, so each round costs one
                // pass over all candidates.
                if (IsAdjacent(hex.ID, myCandidate.ID))
                {
                    alreadyOn = false;
                    //look for this hex in OpenArray
                    foreach (hexParameters hex2 in hexOpenArray)
                    {
                        if (hex.ID == hex2.ID)
                        {
                            alreadyOn = true;

                            if (hex2.distanceWalked < hex.distanceWalked)
                            {
                                hex.distanceEst = hex2.distanceEst;
                                hex.distanceWalked = hex2.distanceWalked;
                            }
                        }
                    }

                    //look for it in closed
                    foreach (hexParameters hex2 in hexClosedArray)
                    {
                        if (hex.ID == hex2.ID)
                        {
                            alreadyOn = true;
                        }
                    }

                    if (!alreadyOn)
                    {
                        hexOpenArray.Add(new hexParameters(hex.ID, CalculateDistanceFromOrigin(hex.ID, to), counter + 1));
                    }
                }
            }

            // Fails when nothing is open or the rounds exceed gridSize squared; the loop then ends
            // because the candidate's ID is set to to.
            if (hexOpenArray.Count == 0 || counter > gridSize * gridSize)
            {
                pathPossible = false;
            }

            // Sentinel with estimate 1000, so any real open cell replaces it; strict < keeps the
            // first of equal estimates.
            potentialCandidate = new hexParameters(-1, 1000, counter);
            foreach (hexParameters hex in hexOpenArray)
            {
                if (hex.distanceEst < potentialCandidate.distanceEst)
                {
                    potentialCandidate = hex;
                }
            }

            myCandidate = potentialCandidate;
            hexClosedArray.Add(myCandidate);
            hexOpenArray.Remove(myCandidate);
            counter++;

            if (!pathPossible)
            {
                myCandidate.ID = to;
            }
        }

        //backtracking
        if (pathPossible)
        {
            counter = 0;
            hexClosedArray.Remove(myCandidate);
            hexClosedSize = hexClosedArray.Count;
            // Each backtracking step gathers closed cells adjacent to the current one, moves to
            // the one with the lowest walked value if it is below the current one's, and removes
            // all those neighbours from the closed list so they aren't visited again.
            while (myCandidate.ID != from)
            {
                hexOpenArray.Clear();
                foreach (hexParameters hex in hexClosedArray)
                {
                    if (IsAdjacent(hex.ID, myCandidate.ID))
                    {
                        hexOpenArray.Add(hex);
                    }
                }
                foreach (hexParameters hex in hexOpenArray)
                {
                    if (hex.distanceWalked < myCandidate.distanceWalked)
                    {
                        myCandidate = hex;
                    }
                    hexClosedArray.Remove(hex);
                }

                //safeguard, if no path is found
                if (myCandidate.ID != from && counter == hexClosedSize)
                {
                    // After as many steps as the closed list had cells without reaching from, the
                    // search stops and reports no path.
                    pathPossible = false;
                    myCandidate.ID = from;
                }
                counter++;
            }
        }

        // EVAL: did we calculate a path that is too long


        // this exactly would be the show 2,3,4 for magma insight - so counter needs to be out of path finding
        if(maxDistance < counter)
        {
            // The lake methods pass 1000 as the limit.
            pathPossible = false;
        }

        return pathPossible;
    }

    /// <summary>
    /// Moves a team's mark from one tile to another: the tile with id hexOld is freed and returns
    /// to its old type, the tile with id hexNew becomes Taken by team. Every tile is checked, so -1
    /// on either side matches nothing and skips that half.
    /// </summary>
    public void TellTileItsTaken(int hexOld, int hexNew, int team)
    {
        List<GameObject> myGoList = new List<GameObject>();
        foreach (Transform tile in gridParent)
        {
            if (tile.GetComponent<hexScript>().hexId == hexOld)
            {
                tile.GetComponent<hexScript>().takenByTeam = -1;
                tile.GetComponent<hexScript>().SwapToOldType();
            }
            if (tile.GetComponent<hexScript>().hexId == hexNew)
            {
                tile.GetComponent<hexScript>().type = "Taken";
                tile.GetComponent<hexScript>().takenByTeam = team;
            }
        }
    }

    /// <summary>
    /// Frees the tile with id hexOld and restores its old type, the same as the first half of
    /// TellTileItsTaken.
    /// </summary>
    public void TellTileItsNotTaken(int hexOld)
    {
        List<GameObject> myGoList = new List<GameObject>();

        foreach (Transform tile in gridParent)
        {
            if (tile.GetComponent<hexScript>().hexId == hexOld)
            {
                tile.GetComponent<hexScript>().takenByTeam = -1;
                tile.GetComponent<hexScript>().SwapToOldType();
            }
        }
    }

    /// <summary>
    /// Freezes the lake containing id: every water cell of blockArray that CanReach links to id
    /// through water becomes ice on its tile and plain in blockArray. All reachability checks
    /// finish before any cell changes, so the lake is found on the unfrozen map; id itself is
    /// included when it is water, since a cell always reaches itself.
    /// </summary>
    public void FreezeLake(int id)
    {
        AudioManager.instance.PlaySound("new_freeze2");
        counter = 0;
        List<int> myHexList = new List<int>();
        List<int> myLakeTilesList = new List<int>();

        foreach (hexType currHex in blockArray)
        {
            if (currHex == hexType.water)
            {
                myHexList.Add(counter);

            }
            counter++;
        }
        // One full CanReach per water cell on the map.
        foreach (int currWater in myHexList)
        {
            if (CanReach(id, currWater, hexType.water, 1000))
            {
                myLakeTilesList.Add(currWater);
            }
        }

        List<GameObject> myGoList = new List<GameObject>();
        foreach (Transform child in gridParent)
        {
            foreach (int whichHex in myLakeTilesList)
            {
                if (child.GetComponent<hexScript>().hexId == whichHex)
                {
                    child.GetComponent<hexScript>().ChangeToIce(false);
                    blockArray[whichHex] = hexType.plain;
                }
            }
        }
    }

    /// <summary>
    /// Same lake search as FreezeLake, but the lake's tiles are destroyed through DestroyHex and
    /// blockArray isn't edited here.
    /// </summary>
    public void DestroyLake(int id)
    {
        counter = 0;
        List<int> myHexList = new List<int>();
        List<int> myLakeTilesList = new List<int>();

        foreach (hexType currHex in blockArray)
        {
            if (currHex == hexType.water)
            {
                myHexList.Add(counter);

            }
            counter++;
        }
        foreach (int currWater in myHexList)
        {
            if (CanReach(id, currWater, hexType.water, 1000))
            {
                myLakeTilesList.Add(currWater);
            }
        }
        List<GameObject> myGoList = new List<GameObject>();
        foreach (Transform child in gridParent)
        {
            foreach (int whichHex in myLakeTilesList)
            {
                if (child.GetComponent<hexScript>().hexId == whichHex)
                {
                    child.GetComponent<hexScript>().DestroyHex();
                }
            }
        }
    }

    /// <summary>
    /// Finds water cells of blockArray that hexArray shows touching empty cells or the border, and
    /// destroys the whole lake of each; a lake with several such cells is destroyed once per cell.
    /// Unless triggered by walking, it then sets the spell's end condition and ends the spell.
    /// </summary>
    public void GetRidOfExcessWater(bool destroyedByWalk)
    {
        List<int> myHexList = new List<int>();
        List<int> myMainLakeTilesList = new List<int>();

        counter = 0;
        foreach (hexType currHex in blockArray)
        {
            if (currHex == hexType.water)
            {
                myHexList.Add(counter);
            }
            counter++;
        }

        foreach (int currentHex in myHexList)
        {
            if (IsTouchingType(gridSize, currentHex, hexArray, hexType.empty))
            {
                myMainLakeTilesList.Add(currentHex);
            }
        }

        foreach (int currentHex in myMainLakeTilesList)//does it touch water 
        {
            DestroyLake(currentHex);
        }

        //end spell
        if (destroyedByWalk == false)
        {
            // The condition is set before SpellEnd is called.
            levelManager.spellEndCondition1 = true;
            levelManager.SpellEnd();
        }
    }

    /// <summary>
    /// Splits blockArray water into lakes and hides part of each lake's waterfalls. Each pass takes
    /// the first remaining water cell, collects every cell CanReach links to it through water and
    /// removes them from the list; since a cell always reaches itself, each pass removes at least
    /// one and the loop ends.
    /// </summary>
    public void CullWaterfalls(float ratio)
    {
        counter = 0;
        List<int> myHexList = new List<int>();
        List<int> myLakeTilesList = new List<int>();

        foreach (hexType currHex in blockArray)
        {
            if (currHex == hexType.water)
            {
                myHexList.Add(counter);

            }
            counter++;
        }

        while(myHexList.Count > 0)
        {
            if (myHexList.Count > 0)
            {
                lakeIdStart = myHexList[0];
                foreach (int currWater in myHexList)
                {
                    if (CanReach(lakeIdStart, currWater, hexType.water, 1000))
                    {
                        myLakeTilesList.Add(currWater);
                    }
                }

                //remove tiles from main list that are in this lake
                foreach (int currHex in myLakeTilesList)
                {
                    myHexList.Remove(currHex);
                }

                //lake tiles contain our lake tiles


                //middle left for tiebreak
                lakeMiddle = (int)(myLakeTilesList.Count / 2);
                //convert tiles to what they need to be (2nd for)

                foreach (Transform child in gridParent)
                {
                    // counter is reset per tile and counts positions in the lake list, so it can
                    // be compared with lakeMiddle, Count / 2. The lake list is in ascending index
                    // order, so a lake of 5 cells always keeps the waterfall at position 2.
                    counter = 0;
                    foreach (int whichHex in myLakeTilesList)
                    {
                        // A tile hides its waterfall when the random value is at least ratio; the
                        // float Random.Range can return both of its ends.
                        if (child.GetComponent<hexScript>().hexId == whichHex && Random.Range(0f, 1f) >= ratio && counter != lakeMiddle)
                        {
                            child.GetComponent<hexScript>().waterfallObj.SetActive(false);
                        }
                        counter++;
                    }
                }



                // Emptied for the next lake.
                myLakeTilesList.Clear();
            }
        }
    }

    /// <summary>
    /// Returns a new ability with each listed field copied from cloneTarget, so each primal gets
    /// its own ability object instead of the one stored in primalsSo.
    /// </summary>
    public ability CloneAbility(ability cloneTarget)
    {
        return new ability(cloneTarget.abilityName,
                            cloneTarget.t_size, cloneTarget.t_range, cloneTarget.t_type, cloneTarget.t_includeOrigin, cloneTarget.t_enemies, cloneTarget.t_includeBlockade, 
                            cloneTarget.mana_type, cloneTarget.mana_value, cloneTarget.e_isMove, cloneTarget.e_isWalk, cloneTarget.e_damage, cloneTarget.e_damageMax,
                            cloneTarget.e_shield, cloneTarget.e_shieldMax, cloneTarget.e_isPush, cloneTarget.e_element, cloneTarget.e_spellType, cloneTarget.e_hexInteraction,
                            cloneTarget.whatAnimation, cloneTarget.hexIcon, cloneTarget.hexIconOverride, cloneTarget.tokens);
    }

}
