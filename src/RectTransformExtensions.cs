/*
 * Extension methods for a RectTransform. The setters resize it along one axis relative to its
 * current anchors. The getters read the width and height of the computed rect.
 */
using UnityEngine;

/// <summary>
/// A RectTransform's width and height, read and set through its size.
/// </summary>
public static class RectTransformExtensions
{
    public static void SetWidth(this RectTransform rectTransform, float width)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    public static void SetHeight(this RectTransform rectTransform, float height)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    /// <summary>
    /// rect gives the resulting size, which can differ from sizeDelta when anchors are stretched.
    /// </summary>
    public static float GetWidth(this RectTransform rectTransform)
    {
        return rectTransform.rect.width;
    }

    public static float GetHeight(this RectTransform rectTransform)
    {
        return rectTransform.rect.height;
    }
}
