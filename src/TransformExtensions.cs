using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// The transform as a RectTransform, or null for an object outside the UI.
    /// </summary>
    public static RectTransform rectTransform(this Transform transform)
    {
        return transform as RectTransform;
    }
}
