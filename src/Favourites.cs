/*
 * Keeps the user's favourite items, saves them as JSON in a file under the app's persistent data
 * path, and shows one button per item. On Start the saved list is loaded and its ids are sent to
 * the server. The reply replaces each saved item with its fresh copy, and any item the server did
 * not return is dropped. Buttons are built only after that step. Each button downloads its image,
 * removes the item and itself when its close child is clicked, and hands the item to UIController
 * when clicked itself. Every add or remove rewrites the whole file at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.IO;

public class Favourites : MonoBehaviour
{
    public GameObject favContainer;
    public GameObject favPref;
    [SerializeField]
    public List<Item> FavItems = new List<Item>();
    public bool loaded;
    [SerializeField]
    private Item[] updateItems;
    [SerializeField]
    private string savePath;
    private static Favourites instance;
    public Item[] UpdateItems
    {
        get { return updateItems; }
        set { updateItems = value; }
    }
    public static Favourites Instance
    {
        get { return instance; }
        set { instance = value; }
    }

    [System.Serializable]
    private class FavouritesData
    {
        public List<Item> items;
    }

    void Awake()
    {
        // Set in Awake so other scripts can use Instance from their own Start.
        instance = this;
        FavItems = new List<Item>();
    }
    public void Start()
    {
        // SaveData writes to this path, so saving needs Start to have run first.
        savePath = Path.Combine(Application.persistentDataPath, "favourites.in");
        StartCoroutine(LoadData());
    }

    void Update()
    {

    }
    public void AddItemToFavourites(Item it)
    {
        FavItems.Add(it);
        SaveData();
        AddFavButton(it);
    }
    public void RemoveFromFavourites(Item it, GameObject _button = null)
    {
        if (_button != null)
            Destroy(_button);
        FavItems.Remove(it);
        SaveData();
    }

    private void SaveData()
    {
        FavouritesData data = new FavouritesData();
        data.items = FavItems;
        File.WriteAllText(savePath, JsonUtility.ToJson(data));
    }
    private IEnumerator LoadData()
    {
        // With no saved file, no request is made and no buttons are built.
        if (!File.Exists(savePath)) yield break;
        FavouritesData data = null;
        try
        {
            data = JsonUtility.FromJson<FavouritesData>(File.ReadAllText(savePath));
        }
        catch (System.ArgumentException)
        {
        }
        // Malformed JSON makes JsonUtility throw ArgumentException, which is ignored here, so the
        // list starts empty.
        FavItems = (data != null && data.items != null) ? data.items : new List<Item>();
        GenerateRequestPattern(FavItems);

    }
    public void AddFavButton(Item i)
    {

        GameObject b = Instantiate(favPref);
        b.transform.SetParent(favContainer.transform, false);
        // A placeholder only: LoadItemImage puts the downloaded texture on the RawImage.
        Texture2D _image = new Texture2D(0, 0);

        StartCoroutine(LoadItemImage(i, _image, b.GetComponent<RawImage>()));

        // The prefab's first child must carry the close Button.
        AddCloseClick(b.transform.GetChild(0).GetComponent<Button>(), i, b);
        AddOpenARClick(b.GetComponent<Button>(), i);
    }

    public void AddCloseClick(Button b, Item i, GameObject go)
    {
        // The closure captures both the item and its button, so a click removes exactly this
        // entry.
        b.onClick.AddListener(delegate { RemoveFromFavourites(i, go); });
    }
    public void AddOpenARClick(Button b, Item i)
    {
        b.onClick.AddListener(delegate { UIController.Instance.OpenAR(i, true); });
    }
    public IEnumerator LoadItemImage(Item i, Texture _texture, RawImage r)
    {
        WWW www = new WWW(i.image_url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error.ToString());
        }
        else
        {
            _texture = www.texture;
            r.texture = _texture;
            // Keeps the downloaded texture on the item for later use.
            i.texture = (Texture2D)_texture;
        }
        www.Dispose();
        www = null;
    }

    public bool Contains(Item i)
    {
        // Matching by id lets a fresh copy from the server count as the same favourite.
        return FavItems.Any(x => x.id == i.id);
    }
    public bool Contains(PlacedItemInfo i)
    {
        return FavItems.Any(x => x.id == i.id);
    }
    public void UpdateFavourites()
    {

    }
    public void GenerateRequestPattern(List<Item> its)
    {
        string str = "";

        // Ids 3, 7 and 9 give the pattern "3,7,9".
        for (int i = 0; i < its.Count; i++)
        {
            if (i == its.Count - 1)
            {
                str += its[i].id;
            }
            else
                str += its[i].id + ",";
        }

        StartCoroutine(RequestFavouritesUpdate(RequestMaker.Instance.mainURL, str));
    }
    IEnumerator RequestFavouritesUpdate(string url, string pattern)
    {
        url += "items";
        WWWForm wf = new WWWForm();
        wf.AddField("ids", pattern);
        WWW www = new WWW(url, wf);
        yield return www;
        ItemJsonStruct jsc = new ItemJsonStruct();
        if (www.error == null)
        {
            // Set only when the server answered.
            loaded = true;
            jsc = ItemJsonStruct.CreateFromJSON(www.text);
        }
        else
        {
            // Without an answer the saved favourites are kept and shown as they are.
            jsc.items = FavItems.ToArray();
        }

        UpdateItems = jsc.items;
        CompareResult();
    }
    public void CompareResult()
    {
        List<Item> updated = UpdateItems.ToList<Item>();
        for (int i = 0; i < FavItems.Count; i++)
        {
            // Each saved item is looked up by id in the server's reply.
            Item updatedItem = updated.Find(x => x.id == FavItems[i].id);
            if (updatedItem == null)
            {
                // Removal shifts later items down one slot, so i-- re-checks this index. With A,
                // B, C and B missing, C moves to index 1 and is checked next.
                RemoveFromFavourites(FavItems[i]); i--; continue;
            }
            else
            {
                FavItems[i] = updatedItem;
                SaveData();
            }
        }
        // Buttons are built only after reconciliation, so they show the updated items.
        foreach (Item i in FavItems)
        {
            AddFavButton(i);
        }
        updated.Clear();
        updated = null;
        UpdateItems = null;
    }
}
