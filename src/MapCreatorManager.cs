/*
 * Builds a size-by-size grid of hex objects on Start and can restore each hex's type from a digit
 * string. It records the hexes in row-major order. ChangeHexBuilder maps a digit to
 * GM.mapCreationChosenHex. CreateArrayFromMap walks the list in the same order and logs one digit
 * per hex, using the same 0–5 encoding that Start reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapCreatorManager : MonoBehaviour
{
    public int size;
    public GameObject hex;
    public Transform gridParent;
    public bool loadOldMap;
    public string loadString;
    GameObject newHex;
    float adder;
    float beginning_x;
    float beginning_y;
    List<MapCreatorHex> listOfHexes;
    string writeThis;
    int intType;

    // Start is called before the first frame update
    void Start()
    {
        listOfHexes = new List<MapCreatorHex>();
        beginning_x = -((size * GM.tileSize) / 2) - (GM.tileSize / 2) + (GM.tileSize / 4);
        // (size - 2) / 2 is integer division done before the multiply, so size 7 gives 2 and the
        // top row starts at -48 + 2 * tileSize * heightProportion.
        beginning_y = -48 + ((size - 2) / 2 * (GM.tileSize * GM.heightProportion));
        for (int i = 0; i < size; i++)
        {
            // Odd rows shift right by half a tile to form the staggered hex layout.
            if (i % 2 == 0)
                adder = 0;
            else
                adder = GM.tileSize / 2;
            for (int j = 0; j < size; j++)
            {
                newHex = Instantiate(hex, new Vector3(beginning_x + (j*GM.tileSize) + adder, beginning_y - (i*(GM.tileSize* GM.heightProportion)), 0), Quaternion.identity,gridParent);
                // Lower hexes get a higher sorting order, so they draw over the rows above them.
                // The cast truncates y before negating, so y = -3.7 gives 3.
                newHex.GetComponent<SpriteRenderer>().sortingOrder = (int)newHex.transform.position.y*-1;
                if (loadOldMap)
                {
                    // The index i * size + j reads the string row by row, so loadString needs at
                    // least size * size characters. A non-digit gives -1, which matches no branch,
                    // so ChangeType still runs with the previously chosen type.
                    intType = (int)(Char.GetNumericValue(loadString[(i * size) + j]));
                    if (intType == 0)
                        GM.mapCreationChosenHex = mapCreationHex.empty;
                    else if (intType == 1)
                        GM.mapCreationChosenHex = mapCreationHex.plain;
                    else if (intType == 2)
                        GM.mapCreationChosenHex = mapCreationHex.highground;
                    else if (intType == 3)
                        GM.mapCreationChosenHex = mapCreationHex.water;
                    else if (intType == 4)
                        GM.mapCreationChosenHex = mapCreationHex.stone;
                    else if (intType == 5)
                        GM.mapCreationChosenHex = mapCreationHex.blockade;
                    newHex.GetComponent<MapCreatorHex>().ChangeType();
                }
                    // The list order matches the loadString index order, which CreateArrayFromMap
                    // relies on.
                    listOfHexes.Add(newHex.GetComponent<MapCreatorHex>());

            }
        }

        
    }

    public void ChangeHexBuilder(int toWhich)
    {
        // Values outside 0–5 leave the current selection unchanged.
        if (toWhich == 0)
            GM.mapCreationChosenHex = mapCreationHex.empty;
        else if (toWhich == 1)
            GM.mapCreationChosenHex = mapCreationHex.plain;
        else if (toWhich == 2)
            GM.mapCreationChosenHex = mapCreationHex.highground;
        else if (toWhich == 3)
            GM.mapCreationChosenHex = mapCreationHex.water;
        else if (toWhich == 4)
            GM.mapCreationChosenHex = mapCreationHex.stone;
        else if (toWhich == 5)
            GM.mapCreationChosenHex = mapCreationHex.blockade;

    }

    public void CreateArrayFromMap()
    {
        // Reset so that repeated calls do not append to the previous output.
        writeThis = "";

        foreach(MapCreatorHex myHex in listOfHexes)
        {
            if (myHex.myType == mapCreationHex.empty)
                writeThis += "0";
            else if (myHex.myType == mapCreationHex.plain)
                writeThis += "1";
            else if (myHex.myType == mapCreationHex.highground)
                writeThis += "2";
            else if (myHex.myType == mapCreationHex.water)
                writeThis += "3";
            else if (myHex.myType == mapCreationHex.stone)
                writeThis += "4";
            else if (myHex.myType == mapCreationHex.blockade)
                writeThis += "5";
        }

        Debug.Log("Map Data: " + writeThis);


    }
}
