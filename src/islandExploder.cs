/*
 * Deactivates its own GameObject whenever HideIsland is called.
 */
using UnityEngine;

public class islandExploder : MonoBehaviour
{
    public void HideIsland()
    {
        gameObject.SetActive(false);
    }
}
