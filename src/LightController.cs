/*
 * Gives a 2D light a randomised size and a pulsing intensity. Start sets the scale and the
 * intensity bounds, and Update then moves intensity back and forth between them.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class LightController : MonoBehaviour
{
    //Max size's multiplied by sizeMultiplier
    public float lightRadius;
    public float randomiser_min;
    public float randomiser_max;
    public float pulsating_min;
    public float pulsating_max;
    public float pulsatingSpeed;
    public Light2D myLight;

    void Start()
    {
        currentSize = Random.Range(pulsating_min, pulsating_max);
        gameObject.transform.localScale = new Vector3(currentSize, currentSize, 1f);

        // The bounds are rescaled by lightRadius, GM.sizeMultiplier and a random factor, so radius
        // 2, multiplier 1 and factor 1 turn 0.8..1.2 into 1.6..2.4. The scale above uses the
        // bounds before this step.
        currentSize = lightRadius * GM.sizeMultiplier * Random.Range(randomiser_min, randomiser_max);
        pulsating_max *= currentSize;
        pulsating_min *= currentSize;

        currentSize = Random.Range(pulsating_min, pulsating_max);
        myLight.intensity = currentSize;
    }
    bool growing = true;
    private float currentSize;

    /// <summary>
    /// Changes intensity by pulsatingSpeed per second and reverses direction at either bound.
    /// </summary>
    void Update()
    {
        if (growing)
        {
            if (currentSize < pulsating_max)
            {
                currentSize += pulsatingSpeed * Time.deltaTime;
                myLight.intensity = currentSize;
            }
            else
            {
                growing = false;
            }
        }
        else
        {
            if (currentSize > pulsating_min)
            {
                currentSize -= pulsatingSpeed * Time.deltaTime;
                myLight.intensity = currentSize;
            }
            else
            {
                growing = true;
            }
        }
    }
}
