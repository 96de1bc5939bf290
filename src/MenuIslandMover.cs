/*
 * Bobs an object between two points around its start position. Direction, amplitude and speed are
 * randomised so copies move out of step. Start picks the points and an initial offset, and Update
 * eases toward the current target, reversing on arrival.
 */
using UnityEngine;

public class MenuIslandMover : MonoBehaviour
{
    public float amplitudeX, amplitudeY, speedMax, speedMin, rngAmplitude, rngSpeed, distanceToBeMovedInit;
    private float currentSpeed;
    private Vector3[] pointsCalc;
    private Vector3 startPos;
    private bool movingUp;

    private float distanceMax;

    void Start()
    {
        startPos = transform.position;
        // The int overload of Random.Range excludes its max, so this returns 0 or 1, an even
        // chance for each direction.
        if (Random.Range(0, 2) == 0) { movingUp = true; }
        else { movingUp = false; }
        if (Random.Range(0, 2) == 0) { amplitudeX *= -1; }
        // Float overload: with rngSpeed 0.5 the speed grows by a factor between 1 and 1.5.
        speedMax *= Random.Range(1, 1 + rngSpeed);
        // Replaces any Inspector value with 20% of the randomised maximum.
        speedMin = speedMax * 0.2f;
        pointsCalc = new Vector3[2];
        pointsCalc[0] = startPos + new Vector3(amplitudeX / 2 * Random.Range(1, 1 + rngAmplitude), amplitudeY / 2 * Random.Range(1, 1 + rngAmplitude), 0);
        pointsCalc[1] = startPos - new Vector3(amplitudeX / 2 * Random.Range(1, 1 + rngAmplitude), amplitudeY / 2 * Random.Range(1, 1 + rngAmplitude), 0);
        // Measured only to the first point, so the ratio in Update can exceed 1, which Lerp
        // clamps.
        distanceMax = Vector3.Distance(startPos, pointsCalc[0]);
        distanceToBeMovedInit = Random.Range(0, distanceToBeMovedInit);

        if (movingUp)
        {
            transform.position = Vector3.MoveTowards(transform.position, pointsCalc[0], distanceToBeMovedInit);
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, pointsCalc[1], distanceToBeMovedInit);
        }
    }
    private void Update()
    {
        // Speed follows the distance to the nearer end. With distanceMax 2 and 0.5 left, t is
        // 0.25, so the object slows near both ends.
        if (Vector3.Distance(transform.position, pointsCalc[0]) < Vector3.Distance(transform.position, pointsCalc[1]))
        {
            currentSpeed = Mathf.Lerp(speedMin, speedMax, Vector3.Distance(transform.position, pointsCalc[0]) / distanceMax);
        }
        else 
        {
            currentSpeed = Mathf.Lerp(speedMin, speedMax, Vector3.Distance(transform.position, pointsCalc[1]) / distanceMax);
        }
        if (movingUp)
        {
            // currentSpeed is a distance per frame, not scaled by time.
            transform.position = Vector3.MoveTowards(transform.position, pointsCalc[0], currentSpeed);
            if (Vector3.Distance(transform.position, pointsCalc[0]) < 0.001f)
            {
                movingUp = false;
            }
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, pointsCalc[1], currentSpeed);
            if (Vector3.Distance(transform.position, pointsCalc[1]) < 0.001f)
            {
                movingUp = true;
            }
        }

        
    }
}
