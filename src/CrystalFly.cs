/*
 * Moves one mana crystal from where it was spawned toward the destination given to InitCrystal,
 * and Update does nothing until that call has run. Each frame the crystal speeds up along the
 * straight line to its target, with both growth and step scaled by GM.gameSpeed. It also drifts
 * sideways by Perlin noise that fades out at both ends of the trip. It bursts into an explosion
 * and destroys itself once close enough or after three seconds.
 */
using UnityEngine;
using UnityEngine.UI;
public class CrystalFly : MonoBehaviour
{
    [SerializeField]
    private GameObject explosion;
	[SerializeField]
	private Image img;
	[SerializeField]
	private Sprite[] crystalSprites;
    [SerializeField]
    private Gradient[] colorGradients;

    [SerializeField]
    private float speed = 5f;
    [SerializeField]
    private float initialSpeed = 1f;
    [SerializeField]
    private float acceleration = 2f;
    [SerializeField]
    private float noiseStrength = 0.5f;
    [SerializeField]
    private float noiseFrequency = 5f;

    private Vector3 destination;
	private bool init = false;
	private float currentSpeed = 0f;
    private float noiseOffset = 0f;
    private Vector3 startPos;
    private float journeyLength;
    private float startTime;
    private bool generateMana;


    public void InitCrystal(Vector3 dest, int manaType, bool generate)
	{
        destination = dest;
        img.sprite = crystalSprites[manaType];
        startPos = transform.position;
        currentSpeed = initialSpeed;
        // A random row in the Perlin field, so crystals launched together wobble differently.
        noiseOffset = Random.Range(0, 100f);
        journeyLength = Vector3.Distance(startPos, destination);
        startTime = Time.time;
        generateMana = generate;
        GetComponent<TrailRenderer>().colorGradient = colorGradients[manaType];
        init = true;
	}

	void Update()
	{
		if(!init)
		{
			return;
		}

		// Direction is recomputed from the current position each frame, so the crystal keeps
		// homing after noise pushes it aside. Below, the sine of the travelled fraction is 0 at
		// the start, 1 halfway (sin 0.5π) and 0 again at the destination, so the sideways wobble
		// peaks mid-flight.
		Vector3 direction = (destination - transform.position).normalized;

        // Progressive speed increase based on time and GM.gameSpeed
        currentSpeed += acceleration * Time.deltaTime * GM.gameSpeed;

        // Smooth movement curve
        float distFunc = Mathf.Sin(Vector3.Distance(startPos, transform.position) / journeyLength * Mathf.PI);

        // Perpendicular direction for noise
        Vector3 normDirection = new Vector3(direction.y * -1f, direction.x, 0f).normalized;

        // Calculate Perlin noise based on time
        float noise = (Mathf.PerlinNoise(Time.time * noiseFrequency, noiseOffset) - 0.5f) * 2f * noiseStrength * distFunc;

        // Movement with higher influence of GM.gameSpeed
        Vector3 movement = direction * currentSpeed * Time.deltaTime * GM.gameSpeed + normDirection * noise;

        transform.position += movement;

        // Either test ends the flight: within 10 units of the target, or 3 seconds after
        // InitCrystal, so a crystal that never gets close still finishes.
        if (Vector3.Distance(transform.position, destination) < 10f || Time.time - startTime > 3f)
		{
            // Only crystals created with generate false play the spending sound; generating ones
            // arrive silently.
            if(!generateMana)
            {
                AudioManager.instance.PlaySound("manaSpent");
            }
            
            GameObject exp = Instantiate(explosion, transform.position, transform.rotation, transform.parent);
            Destroy(gameObject);
		}
	}
}
