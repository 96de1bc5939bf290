/*
 * On each 2D collision with anything not tagged Coin, spawns a firework child at the first contact
 * point and shakes the camera when camera shake is enabled.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class vial : MonoBehaviour
{

    public GameObject firework;
    private GameObject frwk;

    public CameraMovement cameraMov;




    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Coin")
        {
            return;
        }
        frwk = Instantiate(firework, transform);
        frwk.transform.position = collision.GetContact(0).point;
        if (GM.key_Data.cameraShake)
            { cameraMov.Shake(.2f, .5f);}
    }
}
