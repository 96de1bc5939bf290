/*
 * Passes a ToCombat call from this object to the arenaManager on the assigned manager object.
 */
using UnityEngine;

public class ArenaSpriteToManagerPass : MonoBehaviour
{
    public GameObject manager;
    public void ToCombat()
    {
        manager.GetComponent<arenaManager>().ToCombat();
    }    
}
