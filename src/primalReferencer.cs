/*
 * Forwards calls made on this object to the MovePrimal component of primalObj. Start fetches that
 * component once and caches it, so none of the forwarding methods work before Start has run. It
 * also changes draw order: the sortingOrder of its own SpriteRenderer, and the sorting layer of
 * the inferiaArms sprites.
 */
using UnityEngine;

public class primalReferencer : MonoBehaviour
{
    public GameObject primalObj;
    MovePrimal movePrimal;
    public SpriteRenderer[] inferiaArms;

    void Start()
    {
        movePrimal = primalObj.GetComponent<MovePrimal>();
    }

    public void EnemyHit(){
        movePrimal.EnemyHit();
    }

    public void EndOfAttack(){
        movePrimal.EndOfAttack();
    }

    public void MatWhite(){
        movePrimal.MatWhite();
    }

    public void MatNorm(){
        movePrimal.MatNorm();
    }

    public void EndOfHit(){
        movePrimal.EndOfHit();
    }

    public void SpellWasCast(){
        movePrimal.SpellWasCast();
    }

    public void EndOfSpell(){
        movePrimal.EndOfSpell();
    }

    /// <summary>
    /// Pair this with ResumeSorting and the same amount: an order of 5 raised by 3 becomes 8, and
    /// ResumeSorting(3) brings it back to 5.
    /// </summary>
    public void IncreaseSorting(int amount){
        SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
        sprite.sortingOrder = sprite.sortingOrder + amount;
    }

    public void ResumeSorting(int amount){
        SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
        sprite.sortingOrder = sprite.sortingOrder - amount;
    }

    public void Teleport1(){
        movePrimal.TeleportTo2();
    }

    public void Teleport2(){
        movePrimal.TeleportToOver();
    }

    public void PlaySound(soundType type){
        movePrimal.PlaySound(type);
    }

    /// <summary>
    /// Puts every arm sprite on "Primals". ResumeSortingInferia sets them all to "Background",
    /// whatever layer they had before.
    /// </summary>
    public void IncreaseSortingInferia(){
        foreach(SpriteRenderer renderer in inferiaArms){
            renderer.sortingLayerName = "Primals";
        }
    }

    public void ResumeSortingInferia(){
        foreach(SpriteRenderer renderer in inferiaArms){
            renderer.sortingLayerName = "Background";
        }
    }
}
