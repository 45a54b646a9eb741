/*
 * Sets this RectTransform's height to reach the lowest bottom edge among contentElements plus 20
 * units. UpdateSize must be called explicitly, after Start has cached the RectTransform.
 */
using UnityEngine;

public class ContentSizeFitterCustom : MonoBehaviour
{
    public RectTransform[] contentElements;

    private RectTransform thisTransform;

    private float minY;

    void Start()
    {
        thisTransform = (RectTransform)this.transform;
    }

    void Update()
    {

    }

    public void UpdateSize()
    {
        // A lowest edge of -300 gives a height of 320; the width is kept.
        thisTransform.sizeDelta = new Vector2(thisTransform.sizeDelta.x, -MinCornerInRects(contentElements) + 20);
    }

    public float MinCornerInRects(RectTransform[] rects)
    {
        // Bottom edge in parent space is local y plus rect.min.y. Seeding from element 0 means the
        // array must not be empty.
        float minY = rects[0].localPosition.y + (rects[0].rect).min.y;

        for (int i = 0; i < rects.Length; i++)
        {
            if (rects[i].localPosition.y + (rects[i].rect).min.y < minY)
            {
                minY = rects[i].localPosition.y + (rects[i].rect).min.y;
            }
        }

        return minY;
    }
}
