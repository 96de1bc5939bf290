using UnityEngine;

/// <summary>
/// The animated preview on a codex primal page.
/// </summary>
public class GifsManager : MonoBehaviour
{
    /// <summary>
    /// One preview per primal, indexed by globalID like Codex.primalPortraitSprs.
    /// </summary>
    [SerializeField] private GameObject[] gifs;

    public void ChangePrimalTO(int globalID)
    {
        for (int i = 0; i < gifs.Length; i++)
        {
            gifs[i].SetActive(i == globalID);
        }
    }
}
