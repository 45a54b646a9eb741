/*
 * A brand list as the server's JSON gives it. CreateFromJSON maps the JSON's brands array onto
 * these fields by name.
 */
using UnityEngine;

[System.Serializable]
public class Brand
{
    public int id;
    public string name;
    public int categories_count;
}

[System.Serializable]
public class BrandJsonStruct
{
    public Brand[] brands;

    public static BrandJsonStruct CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<BrandJsonStruct>(jsonString);
    }
}
