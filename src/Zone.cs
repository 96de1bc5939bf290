/*
 * Plays a purple or normal entry animation depending on GM.absOnField; DestroyZoneInit starts the
 * exit animation after a random delay of up to 0.25 s, and DestroyZone removes the object.
 */
using UnityEngine;

public class Zone : MonoBehaviour
{

    private Animator anim;

    private void Start()
    {
        anim = GetComponent<Animator>();
        if (GM.absOnField) anim.Play("DeathZoneInPurple");
        else anim.Play("DeathZoneIn");
    }

    public void DestroyZoneInit()
    {
        StartCoroutine(WaitForDestroy());
    }

    public void DestroyZone()
    {
        Destroy(gameObject);
    }

    private System.Collections.IEnumerator WaitForDestroy()
    {
        yield return new WaitForSeconds(Random.Range(0, .25f));
        anim.Play("DeathZoneOut");
    }
}
