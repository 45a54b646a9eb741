/// <summary>
/// What the info panel shows about a placed model, copied from the item it was loaded for.
/// </summary>
public class PlacedItemInfo
{
    public int id;
    public string name;
    public string description;
    public string product_id;
    public float price;
    public string surface;
    public string color;
    public float width;
    public float height;
    public float depth;
    public int brand_id;

    public PlacedItemInfo(Item it)
    {
        id = it.id;
        name = it.name;
        description = it.description;
        product_id = it.product_id;
        price = it.price;
        surface = it.surface;
        color = it.color;
        width = it.width;
        height = it.height;
        depth = it.depth;
        brand_id = it.brand_id;
    }
}
