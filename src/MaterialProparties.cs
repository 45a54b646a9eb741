using UnityEngine;

/// <summary>
/// The see-through look of the placed items: true lowers the material's alpha, false makes it solid
/// again.
/// </summary>
public class MaterialProparties
{
    public float transparentAlpha = 0.3f;

    public void ApplyValues(Material material, bool transparent)
    {
        Color c = material.color;
        c.a = transparent ? transparentAlpha : 1f;
        material.color = c;
    }
}
