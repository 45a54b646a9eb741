/*
 * A subcategory from the server's JSON with its items nested. Unlike
 * ItemJsonStruct.CreateFromJSON, this parse starts no picture downloads for those items.
 */
using UnityEngine;

[System.Serializable]
public class Subcategory
{
    public int id;
    public string name;
    public string description;
    public int item_count;
    public Item[] items;
}

[System.Serializable]
public class SubcategoryJsonStruct
{
    public Subcategory[] subcategories;

    public static SubcategoryJsonStruct CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<SubcategoryJsonStruct>(jsonString);
    }
}
