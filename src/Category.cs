/*
 * A category from the server's JSON with its subcategories, and their items, nested inside. One
 * parse fills the whole tree but starts no picture downloads.
 */
using UnityEngine;

[System.Serializable]
public class Category
{
    public int id;
    public string name;
    public string description;
    public int subcategories_count;
    public Subcategory[] subcategories;
}

[System.Serializable]
public class CategoryJsonStruct
{
    public Category[] categories;

    public static CategoryJsonStruct CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<CategoryJsonStruct>(jsonString);
    }
}
