/*
 * Keeps the GridLayoutGroup on this object showing square cells whose side is half of rect's
 * height, for example 300 by 300 for a height of 600, and reapplies this every frame so it follows
 * resizes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridController : MonoBehaviour
{
    public RectTransform rect;
    private GridLayoutGroup grid;
    private float h;
    private float w;
    // Start is called before the first frame update
    void Start()
    {
        grid = GetComponent<GridLayoutGroup>();
        Debug.Log(rect.rect.width);
        h = rect.rect.height / 2;
        w = h;
        grid.cellSize = new Vector2(w, h);
    }
    private void Update()
    {
        h = rect.rect.height / 2;
        w = h;
        grid.cellSize = new Vector2(w, h);
    }
}
