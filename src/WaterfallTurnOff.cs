/*
 * Mirrors GM.gameSpeed onto two Animators, this object's and waterObj's, and lets EndWaterfall
 * hand destruction to the parent hex's hexScript.
 */
using UnityEngine;

public class WaterfallTurnOff : MonoBehaviour
{
    public GameObject myHexParent;
    public GameObject waterObj;
    Animator anim;
    Animator anim2;

    void Start()
    {
        anim = gameObject.GetComponent<Animator>();
        anim2 = waterObj.GetComponent<Animator>();
    }

    private float previousSpeed = 1;

    void Update()
    {
        // Reassigns only on a change; previousSpeed starts at 1, an Animator's default speed.
        if(GM.gameSpeed != previousSpeed)
        {
            previousSpeed = GM.gameSpeed;
            anim.speed = GM.gameSpeed;
            anim2.speed = GM.gameSpeed;
        }
    }

    public void EndWaterfall()
    {
        myHexParent.GetComponent<hexScript>().DestroyHex2();
    }
}
