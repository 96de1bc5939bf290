/*
 * Forwards MatWhite, MatNorm and EndOfHit to the Blockade on primalObj, found once in Start, so
 * another object can drive them.
 */
using UnityEngine;

public class BlockadeReferencer : MonoBehaviour
{
    public GameObject primalObj;

    private Blockade blockade;

    // Start is called before the first frame update
    void Start()
    {
        blockade = primalObj.GetComponent<Blockade>();
    }

    public void MatWhite()
    {
        blockade.MatWhite();
    }
    
    public void MatNorm()
    {
        blockade.MatNorm();
    }

    public void EndOfHit()
    {
        blockade.EndOfHit();
    }
}
