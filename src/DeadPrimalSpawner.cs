/*
 * Spawns DeadPrimal objects one at a time as children of this object, each using the sprite
 * matched to a name passed to StartSpawning. The gap between spawns is spawnDelay plus or minus
 * spawnDelayRandom seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeadPrimalSpawner : MonoBehaviour
{
    public GameObject deadPrimal;
    public float spawnDelay;
    public float spawnDelayRandom;
    public int howManySpawns;
    public bool startSpawning;
    public List<Sprite> spawnListSpr;
    public List<string> primalNames;
    public List<Sprite> primalSprites;

    float timeElapsed = 0f;
    int howManySpawned = 0;
    float nextCheckDelay;
    GameObject spawnedPrimal;
    int counter = 0;

    public void StartSpawning(List<string> spawnListStr)
    {
        nextCheckDelay = spawnDelay;
        spawnListSpr = new List<Sprite>();
        // primalNames and primalSprites are parallel lists: a name found at index k adds
        // primalSprites[k], and a name present twice in primalNames adds both sprites.
        foreach(string str in spawnListStr)
        {
            counter = 0;
            foreach(string str2 in primalNames)
            {
                if (str == str2)
                {
                    spawnListSpr.Add(primalSprites[counter]);
                }
                counter++;
            }
        }
        // howManySpawns counts the found sprites, so an unmatched name is skipped rather than
        // indexed.
        howManySpawns = spawnListSpr.Count;
        startSpawning = true;
    }

    void Update()
    {
        timeElapsed += Time.deltaTime;
        // timeElapsed also grows before StartSpawning, so the first spawn can come on the very
        // next frame.
        if(timeElapsed > nextCheckDelay && howManySpawned < howManySpawns && startSpawning)
        {
            spawnedPrimal = Instantiate(deadPrimal, transform);
            spawnedPrimal.GetComponent<SpriteRenderer>().sprite = spawnListSpr[howManySpawned];
            spawnedPrimal.GetComponent<DeadPrimal>().isHeal = false;
            timeElapsed = 0f;
            howManySpawned++;
            // Example: spawnDelay 0.5 and spawnDelayRandom 0.2 give a wait between 0.3 and 0.7
            // seconds.
            nextCheckDelay = spawnDelay + Random.Range(spawnDelayRandom * -1, spawnDelayRandom);
        }
    }
}
