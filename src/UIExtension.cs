/*
 * Extension methods that read a RectTransform's bounds in world space. Each bound call fetches all
 * four corners from GetWorldCorners into a new array and returns one coordinate, so the results
 * follow the rect's position, scale and rotation in the scene, not its local size.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public static class UIExtension
{
    public static Vector3[] GetCorners(this RectTransform rectTransform)
    {
        // GetWorldCorners fills an existing array instead of allocating, so the array must hold
        // exactly four slots.
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        return corners; // bottom-left, top-left, top-right, bottom-right
    }

    public static float MaxY(this RectTransform rectTransform)
    {
        Vector3[] corners = rectTransform.GetCorners();
        // For an unrotated rect this is the top edge, the same y as the top-right corner.
        return corners[1].y; // top-left
    }

    public static float MinY(this RectTransform rectTransform)
    {
        Vector3[] corners = rectTransform.GetCorners();
        return corners[0].y; // bottom-left
    }

    public static float MaxX(this RectTransform rectTransform)
    {
        Vector3[] corners = rectTransform.GetCorners();
        return corners[2].x; // top-right
    }

    public static float MinX(this RectTransform rectTransform)
    {
        Vector3[] corners = rectTransform.GetCorners();
        // Shared with MinY: the bottom-left corner gives both the lowest x and lowest y when the
        // rect is not rotated.
        return corners[0].x; // bottom-left
    }
}
