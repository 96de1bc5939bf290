using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades its object in or out through the "_Fade" property of its sprite's or image's material
/// (1 shown, 0 gone).
/// </summary>
public class DissolveThisObject : MonoBehaviour
{
    /// <summary>
    /// False fades the object in; true fades it out and then turns it off.
    /// </summary>
    public bool dissolveDisappear;
    /// <summary>
    /// Seconds a whole fade takes.
    /// </summary>
    [SerializeField] private float dissolveTime = 1f;

    Coroutine dissolving;

    Material FadeMaterial()
    {
        if (GetComponent<SpriteRenderer>() != null) return GetComponent<SpriteRenderer>().material;
        if (GetComponent<Image>() != null) return GetComponent<Image>().material;
        return null;
    }

    public void DissolveObject()
    {
        if (dissolving != null) StopCoroutine(dissolving);
        dissolving = StartCoroutine(Dissolve(dissolveDisappear));
    }

    IEnumerator Dissolve(bool disappear)
    {
        float fade = disappear ? 1f : 0f;
        while (disappear ? fade > 0f : fade < 1f)
        {
            SetFade(fade);
            yield return null;
            fade += (disappear ? -Time.deltaTime : Time.deltaTime) / dissolveTime;
        }
        SetFade(disappear ? 0f : 1f);
        dissolving = null;
        if (disappear) gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts the object at the end of the fade at once, shown or gone; it stays on either way.
    /// </summary>
    public void SkipDissolve()
    {
        if (dissolving != null) StopCoroutine(dissolving);
        dissolving = null;
        SetFade(dissolveDisappear ? 0f : 1f);
    }

    void SetFade(float fade)
    {
        Material material = FadeMaterial();
        if (material != null) material.SetFloat("_Fade", fade);
    }
}
