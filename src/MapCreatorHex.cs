/*
 * Models one cell of a map editor. ChangeType copies the globally chosen hex type and swaps the
 * sprite, while a separate highlight image is shown or hidden through its alpha.
 */
using UnityEngine;

public class MapCreatorHex : MonoBehaviour
{
    public Sprite[] mySprites;
    public mapCreationHex myType;
    public GameObject highlight;

    /// <summary>
    /// mySprites is indexed in the order empty, plain, highground, water, stone, blockade, so it
    /// needs six entries. Any other type is stored but leaves the sprite unchanged.
    /// </summary>
    public void ChangeType()
    {
        myType = GM.mapCreationChosenHex;
        if (myType == mapCreationHex.empty)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = mySprites[0];
        }
        else if (myType == mapCreationHex.plain)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = mySprites[1];
        }
        else if (myType == mapCreationHex.highground)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = mySprites[2];
        }
        else if (myType == mapCreationHex.water)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = mySprites[3];
        }
        else if (myType == mapCreationHex.stone)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = mySprites[4];
        }
        else if (myType == mapCreationHex.blockade)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = mySprites[5];
        }
    }

    /// <summary>
    /// Cells start with the highlight hidden.
    /// </summary>
    void Start()
    {
        HideHex();
    }

    public void HighlightHex()
    {
        highlight.GetComponent<UnityEngine.UI.Image>().color = new Color32(255, 255, 255, 255);
    }
    public void HideHex()
    {
        highlight.GetComponent<UnityEngine.UI.Image>().color = new Color32(255, 255, 255, 0);
    }
}
