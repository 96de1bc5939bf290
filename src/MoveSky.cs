/*
 * Scrolls a set of transforms leftward each frame and loops them: Start saves every object's
 * position, Update moves them along x, and once any passes the howFarToMove limit, all snap back
 * to their saved positions on the next frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveSky : MonoBehaviour
{
    public Transform[] ObjectsToLoop;
    public int howFarToMove;
    public float speed;
    bool reachedEnd;

    /// <summary>
    /// Indexed in ObjectsToLoop order, so that array must not change after Start.
    /// </summary>
    public List<Vector3> initialPositions = new List<Vector3>();
    int counter;

    void Start()
    {
        //puts all positions in there
        foreach (Transform child in ObjectsToLoop)
        {
            initialPositions.Add(new Vector3(child.position.x, child.position.y, child.position.z));
        }
    }

    void Update()
    {
        // Reset so the reset loop pairs each tile with its own saved position.
        counter = 0;
        if (reachedEnd)
        {
            //moves the objects back to the start position
            foreach (Transform tile in ObjectsToLoop)
            {
                tile.position = new Vector3(initialPositions[counter].x, initialPositions[counter].y, initialPositions[counter].z);
                counter++;
            }
            reachedEnd = false;
        }
        else
        {
            foreach (Transform child in ObjectsToLoop)
            {
                child.position = new Vector3(child.position.x - speed * Time.deltaTime * GM.gameSpeed, child.position.y, child.position.z);

                // For example, with howFarToMove at -20, a tile reaching x = -20.3 is clamped to
                // -20, and the remaining tiles still move this frame.
                if (child.position.x < howFarToMove)
                {

                    child.position = new Vector3(howFarToMove, child.position.y, child.position.z);
                    reachedEnd = true;
                }
            }
        }
    }
}
