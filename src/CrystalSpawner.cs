/*
 * Spawns a stream of CrystalFly objects for one team's mana change, waiting delay seconds between
 * crystals. A negative amount sends that many crystals from the given origin, raised by offset on
 * y, into the team's slot for manaType. A positive amount sends crystals out of that slot to the
 * team's dumpster. Nothing spawns in fight 0 of the tutorial or prologue0 story paths when played
 * for the first time.
 */
using UnityEngine;
using System.Collections;
public class CrystalSpawner : MonoBehaviour
{
    [SerializeField]
    private Transform[] manaOrigins0;
    [SerializeField]
    private Transform[] manaOrigins1;
    [SerializeField]
    private Transform[] manaDumpsters;
    [SerializeField]
    private GameObject crystal;
    [SerializeField]
    private int offset;
    [SerializeField]
    private float delay;
    private CrystalFly crystalClass;

    public void SpawnCrystals(Transform primalOrigin, int manaType, int manaAmount, int team)
    {
        if(GM.playingStory)
        {
            if(GM.key_Data.pathName == "tutorial" || GM.key_Data.pathName == "prologue0")
            {
                if(GM.key_Data.fightNumber == 0 && GM.key_Data.firstTimePlaying)
                {
                    return;
                }
            }
        }
        StartCoroutine(SpawnCrystalsRoutine(primalOrigin, manaType, manaAmount, team));
    }

    IEnumerator SpawnCrystalsRoutine(Transform primalOrigin, int manaType, int manaAmount, int team)
    {
        Vector3 primalPosition = new Vector3(primalOrigin.position.x, primalOrigin.position.y + offset, primalOrigin.position.z);
        // Example: -3 runs i = -3, -2, -1, three crystals. Zero takes the other branch, whose loop
        // runs no times, so nothing spawns.
        if (manaAmount < 0)
        {
            for (int i = manaAmount; i < 0; i++)
            {
                GameObject newCrystal = Instantiate(crystal, primalPosition, primalOrigin.rotation, transform);
                crystalClass = newCrystal.GetComponent<CrystalFly>();
                // Team 0 uses manaOrigins0; any other team value uses manaOrigins1.
                if (team == 0)
                {
                    crystalClass.InitCrystal(manaOrigins0[manaType].position, manaType, true);
                }
                else
                {
                    crystalClass.InitCrystal(manaOrigins1[manaType].position, manaType, true);
                }
                AudioManager.instance.PlaySound("new_freeze");
                yield return new WaitForSeconds(delay);
            }
        }
        else
        {
            for (int i = 0; i < manaAmount; i++)
            {
                GameObject newCrystal;
                if (team == 0)
                {
                    newCrystal = Instantiate(crystal, manaOrigins0[manaType].position, manaOrigins0[manaType].rotation, transform);
                }
                else
                {
                    newCrystal = Instantiate(crystal, manaOrigins1[manaType].position, manaOrigins1[manaType].rotation, transform);
                }
                crystalClass = newCrystal.GetComponent<CrystalFly>();
                // The dumpster is indexed by team directly. Integer Random.Range excludes its
                // upper bound, so each crystal lands -30 to 29 units off on x and y, spreading the
                // arrivals.
                crystalClass.InitCrystal(manaDumpsters[team].position + new Vector3(Random.Range(-30, 30), Random.Range(-30, 30), 0), manaType, false);
                yield return new WaitForSeconds(delay);
            }
        }
    }
}
