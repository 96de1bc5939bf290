using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CreditsScroller : MonoBehaviour
{
    public ScrollRect scrollRect;
    public Image speedValve;
    public Sprite[] speedValveSprites;
    public float[] scrollSpeeds;

    private RectTransform content;    
    private float scrollSpeed = 50f; // Speed of scrolling
    public float startOffset = 100f;
    private float contentHeight;
    private float viewportHeight;
    private Coroutine scrollCoroutine;
    public bool scrollingDone = true;

    void Awake()
    {
        content = scrollRect.content;
        // Requires at least one entry in scrollSpeeds; the first one is the default speed.
        scrollSpeed = scrollSpeeds[0];
    }

    public void StartScrolling()
    {
        AudioManager.instance.PlaySound("button_sound");
        ResetScroll();
        scrollCoroutine = StartCoroutine(ScrollCredits());
    }

    public void StopScrolling()
    {
        // The coroutine may never have started, so this can be null; StopScrolling still hides the
        // ScrollRect in that case.
        if (scrollCoroutine != null)
        {
            StopCoroutine(scrollCoroutine);
        }
        scrollingDone = true;
        OnCreditsComplete();
    }

    /// <summary>
    /// which indexes both scrollSpeeds and speedValveSprites, so the two arrays must have matching
    /// lengths.
    /// </summary>
    public void ChangeSpeed(int which)
    {
        AudioManager.instance.PlaySound("button_sound");
        scrollSpeed = scrollSpeeds[which];
        speedValve.sprite = speedValveSprites[which];
    }

    private void ResetScroll()
    {
        scrollingDone = false;
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
    }

    /// <summary>
    /// Scrolls the content from top to bottom at scrollSpeed pixels per second, then sets
    /// scrollingDone and hides the ScrollRect.
    /// </summary>
    IEnumerator ScrollCredits()
    {        
        // Waits one frame so the layout rebuilt in ResetScroll is settled before content height is
        // read.
        yield return null;

        // Activate the ScrollRect if needed
        scrollRect.gameObject.SetActive(true);

        // startOffset adds extra travel past the content height, so the last lines stay on screen
        // a little longer before the scroll ends.
        contentHeight = content.rect.height + startOffset;
        float scrollPosition = 0f;

        while (scrollPosition < contentHeight)
        {
            float scrollDistance = scrollSpeed * Time.deltaTime;
            scrollPosition += scrollDistance;

            // Update the vertical scroll position
            float normalizedPosition = 1 - Mathf.Clamp01(scrollPosition / (contentHeight - viewportHeight));
            scrollRect.verticalNormalizedPosition = normalizedPosition;

            // Wait for the next frame to continue the scrolling
            yield return null;
        }

        // Ensure the scroll is set to the bottom
        scrollRect.verticalNormalizedPosition = 0f;
        scrollingDone = true;

        // Call a method or set a flag indicating the credits have finished scrolling
        OnCreditsComplete();
    }

    void OnCreditsComplete()
    {
        // Deactivate the ScrollRect to prevent further scrolling
        scrollRect.gameObject.SetActive(false);
    }
}
