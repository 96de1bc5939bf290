/*
 * Throws a physics body when it appears: horizontal speed within ±xRandomVelocity, vertical speed
 * within yRandomVelocity of yVelocity, and random spin. Collisions play a hit sound, a different
 * one if isCoin, only during the first maxSoundTime seconds, and never for heal objects.
 */
using UnityEngine;

public class DeadPrimal : MonoBehaviour
{
    public bool isCoin;
    public bool isHeal;
    public int healId;
    public float xRandomVelocity;
    public float yVelocity;
    public float yRandomVelocity;
    public float angularRandomVelocity;
    public float maxSoundTime;

    float elapsedTime = 0f;

    Rigidbody2D rb;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.velocity = new Vector2(Random.Range(xRandomVelocity * -1, xRandomVelocity), Random.Range(yVelocity - yRandomVelocity, yVelocity + yRandomVelocity));
        rb.angularVelocity = Random.Range(angularRandomVelocity * -1, angularRandomVelocity);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if(!isHeal)
        {
            if(elapsedTime < maxSoundTime)
            {
                if(isCoin)
                {
                    AudioManager.instance.PlaySound("vialHit2");
                }
                else
                {
                    AudioManager.instance.PlaySound("vialHit");
                }
            }
        }
    }

    void Update()
    {
        // Counted from the object's first frame, this limits how long bounces make noise.
        elapsedTime += Time.deltaTime;
    }
}
