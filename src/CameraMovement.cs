using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    private Camera arenaCamera;           // Reference to the camera
    private Vector3 defaultPosition;      // Default camera position
    private float defaultZoom;            // Default orthographic size

    /// <summary>
    /// Added to the target's position, so the followed target sits two units off centre by default.
    /// </summary>
    [SerializeField]  private Vector3 offset = new Vector3 (2f,0,0);

    [SerializeField]  private float dampenBeginDistance = 5f; // Distance at which dampening starts
    [SerializeField]  private float dampenStopDistance = 10f;  // Distance at which following stops
    [SerializeField]  private float minDampenMultiplier = 0.2f; // Minimum dampen multiplier (prevents extreme slow down)

    /// <summary>
    /// Holds the follow, highlight or return routine. Only one should run at a time, so every
    /// public entry stops this routine before starting another.
    /// </summary>
    private Coroutine currentCoroutine;   // Stores the current coroutine
    private bool isFollowing = false;

    private Vector3 shakeOffset = Vector3.zero;  // Holds shake offset
    private Vector3 appliedShakeOffset = Vector3.zero;  // Offset added in the last LateUpdate
    private Coroutine shakeCoroutine;

    void Awake()
    {
        arenaCamera = GetComponent<Camera>();
        // The pose at Awake becomes home. Every return lerps to this pose and then snaps onto it.
        defaultPosition = transform.position;
        defaultZoom = arenaCamera.orthographicSize;
    }

    // Public wrapper method to start following
    public void Follow(Transform target, float targetZoom, float lerpSpeed)
    {
        // Stop any current coroutine before starting a new one
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }

        // Set before starting the routine, because its loop runs only while this flag stays true.
        isFollowing = true;
        currentCoroutine = StartCoroutine(FollowRoutine(target, targetZoom, lerpSpeed));
    }

    // Coroutine to smoothly move the camera toward the target position and zoom in
    private System.Collections.IEnumerator FollowRoutine(Transform target, float targetZoom, float lerpSpeed)
    {
        while (isFollowing)
        {
            // Update the target position and zoom if the target is still valid
            if (target == null) break;

            Vector3 targetPosition = new Vector3(target.position.x, target.position.y, transform.position.z) + offset; // The target's position

            // Calculate dampening based on distance from default position
            float distanceFromDefault = Mathf.Abs(transform.position.y - defaultPosition.y);
            float dampenMultiplier = 1f;

            // Keeps the camera close to the player when in the house
            if (distanceFromDefault > dampenBeginDistance)
            {
                // Fraction of the dampen band that remains. With defaults 5 and 10, a drift of 7
                // gives 0.4, and a drift of 9.5 gives 0.1, which is raised to the 0.2 floor.
                dampenMultiplier = Mathf.Clamp(
                (dampenStopDistance - distanceFromDefault) / (dampenStopDistance - dampenBeginDistance), minDampenMultiplier, 1f);
            }
            
            // Once camera exceeds the distance limit, stop following the player
            if ((distanceFromDefault >= dampenStopDistance))
            {
                // Caps the speed that is handed to the return routine below at 5.
                lerpSpeed = Mathf.Clamp(lerpSpeed, 0f, 5f);
                break;
            }

            // Smoothly interpolate position and zoom with dampening
            transform.position = Vector3.Lerp(transform.position, targetPosition, lerpSpeed * GM.gameSpeed * dampenMultiplier * Time.deltaTime);
            arenaCamera.orthographicSize = Mathf.Lerp(arenaCamera.orthographicSize, targetZoom, lerpSpeed * GM.gameSpeed * Time.deltaTime);

            yield return null; // Wait for the next frame
        }

         // Start unfollow coroutine when stopping
        yield return UnfollowRoutine(lerpSpeed, 0f);
    }

    // Public method to stop following and smoothly return to the original position with an optional delay
    public void Unfollow(float lerpSpeed, float delay = 0f)
    {
        // A delayed call only clears the flag. The camera then returns only if a follow loop is
        // running to notice it.
        if (delay > 0f)
        {
            // Start coroutine with delay before unfollowing
            StartCoroutine(DelayedStopFollowing(lerpSpeed, delay));
        }
        else
        {
            // Stop any current coroutine before starting a new one
            if (currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
            }

            // Clears the flag so that a follow routine started later does not see a stale true
            // value.
            isFollowing = false;
            currentCoroutine = StartCoroutine(UnfollowRoutine(lerpSpeed, 0f));
        }
    }

    // Coroutine to wait for a delay before stopping the follow
    private System.Collections.IEnumerator DelayedStopFollowing(float lerpSpeed, float delay)
    {
        // Wait for the specified delay
        yield return new WaitForSeconds(delay);

        // Stop following after the delay
        isFollowing = false;
    }

    // Coroutine to smoothly return the camera to its default position and zoom
    private System.Collections.IEnumerator UnfollowRoutine(float lerpSpeed, float delay)
    {
        // Smoothly move the camera back to the default position and zoom
        while (Vector3.Distance(transform.position, defaultPosition) > 0.01f ||
            Mathf.Abs(arenaCamera.orthographicSize - defaultZoom) > 0.01f)
        {
            // Smoothly interpolate back to the default position and size
            transform.position = Vector3.Lerp(transform.position, defaultPosition, lerpSpeed * GM.gameSpeed * Time.deltaTime);
            arenaCamera.orthographicSize = Mathf.Lerp(arenaCamera.orthographicSize, defaultZoom, lerpSpeed * GM.gameSpeed * Time.deltaTime);

            yield return null; // Wait for the next frame
        }
        // Ensure camera snaps to the default position and zoom at the end
        transform.position = defaultPosition;
        arenaCamera.orthographicSize = defaultZoom;

        // Set currentCoroutine to null when done
        currentCoroutine = null;
    }

    // Public wrapper method to highlight an enemy with zoom and position adjustment
    public void Highlight(Transform target, float targetZoom, float highlightDuration, float lerpSpeed)
    {
        // Stop any current coroutine before starting a new one
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }

        // Stops any follow loop so it cannot keep pulling the camera.
        isFollowing = false;
        currentCoroutine = StartCoroutine(HighlightRoutine(target, targetZoom, highlightDuration, lerpSpeed));
    }

    // Coroutine to smoothly move the camera to the enemy's position and zoom in, then zoom out after
    private System.Collections.IEnumerator HighlightRoutine(Transform target, float targetZoom, float highlightDuration, float lerpSpeed)
    {
        float elapsedHighlight = 0f;

        // Move to highlight the target
        while (elapsedHighlight < highlightDuration)
        {
            // Ensure the target is still valid
            if (target == null) break;

            Vector3 targetPosition = new Vector3(target.position.x, target.position.y, transform.position.z) + offset; // The target's position

            // Smoothly move the camera toward the target position using lerp
            float distanceFromDefault = Vector2.Distance(transform.position, defaultPosition);
            float dampenMultiplier = 1f;

            // Keeps the camera close to the player when in the house
            if (distanceFromDefault > dampenBeginDistance)
            {
                dampenMultiplier = Mathf.Clamp(
                (dampenStopDistance - distanceFromDefault) / (dampenStopDistance - dampenBeginDistance),
                minDampenMultiplier, 1f);
            }

            // Smoothly interpolate position and zoom with dampening
            transform.position = Vector3.Lerp(transform.position, targetPosition, lerpSpeed * GM.gameSpeed * dampenMultiplier * Time.deltaTime);
            arenaCamera.orthographicSize = Mathf.Lerp(arenaCamera.orthographicSize, targetZoom, lerpSpeed * GM.gameSpeed * Time.deltaTime);

            elapsedHighlight += Time.deltaTime;
            yield return null; // Wait for the next frame
        }

        // After highlight duration, zoom out and smoothly move back to the original position
        yield return UnfollowRoutine(lerpSpeed, 0f);
    }

    public void Shake(float strength, float duration)
    {
        if (shakeCoroutine != null)
        {
            StopCoroutine(shakeCoroutine);
            // Clears the old offset, so an interrupted shake leaves no displacement behind.
            shakeOffset = Vector3.zero;
        }

        shakeCoroutine = StartCoroutine(ShakeRoutine(strength, duration));
    }

    private System.Collections.IEnumerator ShakeRoutine(float strength, float duration)
    {
        float elapsed = 0f;

        while (elapsed < duration)
        {
            // Scaled by game speed, so the shake lasts longer when the game runs slower.
            elapsed += Time.deltaTime * GM.gameSpeed;

            shakeOffset = new Vector3(
                Random.Range(-strength, strength),
                Random.Range(-strength, strength),
                0
            );

            yield return null;
        }

        shakeOffset = Vector3.zero;
        shakeCoroutine = null;

        // When this flag is off, every shake ends with a return home at speed 5.
        if(!GM.key_Data.cameraMovement)
        {
            Unfollow(5f, 0f);
        }

    }

    /// <summary>
    /// Runs after the movement routines for the frame, so the offset is added on top of their
    /// result.
    /// </summary>
    private void LateUpdate()
    {
        // Apply shake on top of the current position
        transform.position += shakeOffset;
        appliedShakeOffset = shakeOffset;
    }

    private void Update()
    {
        // Remove the shake applied last frame before the movement routines run
        transform.position -= appliedShakeOffset;
        appliedShakeOffset = Vector3.zero;
    }


}
