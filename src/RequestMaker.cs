/*
 * Fetches catalog data as JSON from a web API and turns it into UI lists of banners, brands,
 * categories, subcategories and items. Each Get method shows a pending indicator and starts a
 * request coroutine. The coroutine builds a URL from mainURL, waits on a WWW download, and on
 * success parses the text and assigns the matching property. The property setters store the array,
 * hide the indicator and build buttons under UIController's content objects. Those buttons call
 * back into UIController, which drives the next Get, so browsing moves from brand or category to
 * subcategory to items. Other scripts reach the object through Instance, which Awake sets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Path = System.IO.Path;

public class RequestMaker : MonoBehaviour
{
    public string mainURL = "http://203.0.113.15:8015/api/";
    public RawImage[] bannerImages;
    public Text[] bannerTextAreas;
    public ContentSizeFitter csf;
    public GameObject pending;
    public GameObject pendingItem;
    public Category[] cats;
    public Brand[] brands;
    public Subcategory[] subcats;
    public Item[] items;
    public Banner[] banners;
    public List<Category> allCats;
    public List<Brand> allBrands;
    /// <summary>
    /// filterBrands receives brands fetched for one subcategory and, unlike Brands, is not turned
    /// into UI here.
    /// </summary>
    public Brand[] filterBrands;

    private static RequestMaker instance;

    public Category[] Cats
    {
        get
        {
            return cats;
        }

        set
        {
            cats = value;
            // allCats is filled only while it is empty, so it keeps the first list received; later
            // lists, such as brand-filtered ones, replace cats but not allCats.
            if (allCats.Count == 0)
            {
                allCats = cats.ToList<Category>();
            }
            pending.SetActive(false);
            LoadCategories(UIController.Instance.CatContent, UIController.Instance.CatItemPref, cats);
        }
    }

    public Brand[] Brands
    {
        get
        {
            return brands;
        }

        set
        {
            brands = value;
            if (allBrands.Count == 0)
                allBrands = brands.ToList<Brand>();
            pending.SetActive(false);
            LoadBrands(UIController.Instance.BrandContent, UIController.Instance.BrandItemPref, brands);
        }
    }

    public Subcategory[] Subcats
    {
        get
        {
            return subcats;
        }

        set
        {
            subcats = value;
            pending.SetActive(false);
            LoadSubcategories(UIController.Instance.SubcatContent, UIController.Instance.SubcatItemPref, subcats);
        }
    }

    public Item[] Items
    {
        get
        {
            return items;
        }

        set
        {
            items = value;
            pendingItem.SetActive(false);
            // StartCoroutine runs LoadItems up to its first yield, so the new entries already
            // exist when pending is hidden on the next line.
            StartCoroutine(LoadItems(UIController.Instance.ItemContent, UIController.Instance.ItemPref, items));
            pending.SetActive(false);
        }
    }

    public Banner[] Banners
    {
        get
        {
            return banners;
        }

        set
        {
            banners = value;
            pendingItem.SetActive(false);
            // LoadBanner fills images and captions as each banner finishes loading, while
            // LoadBanners attaches the click listeners at once.
            StartCoroutine(LoadBanner());
            LoadBanners();
        }
    }

    public static RequestMaker Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;


    }
    void Start()
    {
        // The request coroutine is already paused on its download, so the nulling below happens
        // before the Banners setter fills banners.
        GetBanners();
        subcats = null;
        banners = null;
    }

    void Update()
    {

    }

    public void GetBanners()
    {
        pendingItem.SetActive(true);
        StartCoroutine(RequestForBanners(mainURL));
    }

    public void GetCategories(string brandID = "")
    {
        pending.SetActive(true);
        StartCoroutine(RequestForCategories(mainURL, brandID));
    }

    public void GetSubcategories(string catID, string brandID = "")
    {
        pending.SetActive(true);
        StartCoroutine(RequestForSubcategories(mainURL, catID, brandID));
    }

    public void GetBrands()
    {
        pending.SetActive(true);
        StartCoroutine(RequestForBrands(mainURL));
    }

    public void GetItems(string catID, string subcatID, string brandID = "", string bannerID = "")
    {
        pendingItem.SetActive(true);

        // A banner ID overrides the other filters: they are dropped and the banner route is
        // requested instead.
        if (bannerID == string.Empty)
        {
            StartCoroutine(RequestForItems(mainURL, catID, subcatID, brandID, string.Empty));
        }
        else
        {
            StartCoroutine(RequestForItems(mainURL, string.Empty, string.Empty, string.Empty, bannerID));
        }
    }

    public void GetItemsByBanner(string bannerID = "")
    {
        pendingItem.SetActive(true);
        StartCoroutine(RequestForItems(mainURL, string.Empty, string.Empty, string.Empty, bannerID));
    }

    public IEnumerator RequestForBanners(string url)
    {
        url += "banners";
        WWW www = new WWW(url);
        yield return www;
        // On failure the pending indicator stays visible, and the warning banner is shown only
        // when UIController.networkWarning is false.
        if (www.error != null)
        {
            Debug.LogError(www.error);
            if (!UIController.Instance.networkWarning)
            {
                UIController.Instance.networkWarningBanner.SetActive(true);
            }
        }
        else
        {
            BannerJsonStruct jsonBan = BannerJsonStruct.CreateFromJSON(www.text);
            Banners = jsonBan.banners;
        }
        www = null;
    }

    IEnumerator RequestForCategories(string url, string brandID = "")
    {
        url += "categories";
        if (!(string.IsNullOrEmpty(brandID)))
        {
            // For example, brandID "4" requests mainURL + "categories/brand_id/4".
            url += "/brand_id/" + brandID;
        }
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.LogError(www.error);
            if (!UIController.Instance.networkWarning)
            {
                UIController.Instance.networkWarningBanner.SetActive(true);
            }
        }
        else
        {
            CategoryJsonStruct jsonCat = CategoryJsonStruct.CreateFromJSON(www.text);
            Cats = jsonCat.categories;
        }
        www = null;
    }

    public IEnumerator RequestForBrands(string url, string subID = "")
    {
        url += "brands";
        if (!(string.IsNullOrEmpty(subID)))
        {
            url += "/subcategory_id/" + subID;
        }
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.LogError(www.error);
            if (!UIController.Instance.networkWarning)
            {
                UIController.Instance.networkWarningBanner.SetActive(true);
            }
        }
        else
        {
            BrandJsonStruct jsonBrand = BrandJsonStruct.CreateFromJSON(www.text);
            // With a subcategory ID the brands only go to filterBrands and no list is built;
            // without one, the Brands setter builds the brand list.
            if (!(string.IsNullOrEmpty(subID)))
            {
                filterBrands = jsonBrand.brands;
            }
            else
            {
                Brands = jsonBrand.brands;
            }
        }
        www = null;
    }

    /// <summary>
    /// Downloads synchronously with WebClient and returns the whole body as a string, blocking the
    /// caller until it finishes; the using blocks close the reader, stream and client.
    /// </summary>
    public string HttpGet(string URI)
    {
        using (System.Net.WebClient client = new System.Net.WebClient())
        using (System.IO.Stream data = client.OpenRead(URI))
        using (System.IO.StreamReader reader = new System.IO.StreamReader(data))
        {
            return reader.ReadToEnd();
        }
    }

    IEnumerator RequestForSubcategories(string url, string catID = "", string brandID = "")
    {
        url += "subcategories";
        // catID "3" with brandID "2" gives "subcategories/category_id/3/brand_id/2", catID alone
        // gives "subcategories?category_id=3", and no catID requests all subcategories.
        if (!string.IsNullOrEmpty(catID))
        {
            if (!string.IsNullOrEmpty(brandID))
            {
                url += "/category_id/" + catID + "/brand_id/" + brandID;
            }
            else
            {
                url += "?category_id=" + catID;
            }
        }
        Debug.Log(url);
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.LogError(www.error);
            if (!UIController.Instance.networkWarning)
            {
                UIController.Instance.networkWarningBanner.SetActive(true);
            }
        }
        else
        {
            Debug.Log(System.Text.Encoding.Default.GetString(www.bytes));
            Debug.Log(www.text);
            SubcategoryJsonStruct jsonSub = SubcategoryJsonStruct.CreateFromJSON(www.text);
            Debug.Log(jsonSub.ToString());
            Subcats = jsonSub.subcategories;
        }
        www = null;
    }

    public IEnumerator RequestForItems(string url, string catID = "", string subcatID = "", string brandID = "", string bannerID = "")
    {
        url += "items";
        // Parts join in order: catID "3", subcatID "7" and brandID "2" give
        // "items?category_id=3&subcategory_id=7&brand_id=2"; the later parts begin with & and so
        // rely on catID being present.
        if (!string.IsNullOrEmpty(catID))
        {
            url += "?category_id=" + catID;
        }
        if (!(string.IsNullOrEmpty(subcatID)))
        {
            url += "&subcategory_id=" + subcatID;
        }
        if (!(string.IsNullOrEmpty(brandID)))
        {
            url += "&brand_id=" + brandID;
        }
        if (!(string.IsNullOrEmpty(bannerID)))
        {
            // Cutting the last five characters removes "items", so bannerID "5" makes the URL
            // mainURL + "banner/5"; this holds only when no other filter was appended, as both
            // GetItems and GetItemsByBanner arrange.
            url = url.Substring(0, url.Length - 5);
            url += "banner/" + bannerID;
        }
        Debug.Log(url);
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.LogError(www.error);
            if (!UIController.Instance.networkWarning)
            {
                UIController.Instance.networkWarningBanner.SetActive(true);
            }
        }
        else
        {
            ItemJsonStruct jsonItem = ItemJsonStruct.CreateFromJSON(www.text);
            Items = jsonItem.items;
        }
        www = null;
    }

    public IEnumerator LoadBanner()
    {
        for (int i = 0; i < bannerImages.Length; i++)
        {
            // Waits for each banner in turn to report isDone; banners needs at least as many
            // entries as bannerImages.
            yield return new WaitUntil(() => banners[i].isDone);
            bannerImages[i].texture = banners[i].texture;
            bannerTextAreas[i].text = banners[i].name;
        }
    }

    public void LoadBanners()
    {
        for (int i = 0; i < bannerImages.Length; i++)
        {
            Button b = bannerImages[i].gameObject.GetComponent<Button>();
            // bannerID is copied per iteration so each listener keeps its own banner ID.
            string bannerID = banners[i].id.ToString();
            // AddListener appends, so each run of the Banners setter gives every banner button one
            // more listener.
            b.onClick.AddListener(() => UIController.Instance.ShowItems(string.Empty, string.Empty, string.Empty, bannerID));
        }
    }

    public void LoadCategories(GameObject catContent, GameObject pref, Category[] cats)
    {
        GameObject g;
        foreach (Category c in cats)
        {
            // Entries described as "wall" are skipped, and new buttons are added beside any
            // already under catContent, since nothing is removed here.
            if (c.description != "wall")
            {
                g = Instantiate(pref);
                g.name = c.name;
                g.transform.GetComponentInChildren<Text>().text = c.name + " (" + c.subcategories_count + ")";
                g.transform.SetParent(catContent.transform, false);

                Button b = g.GetComponent<Button>();
                int id = c.id;
                // id is fixed when the button is built, but curBID is read at click time.
                b.onClick.AddListener(() => UIController.Instance.ShowSubcategories(id.ToString(), UIController.Instance.curBID));
            }
        }

    }

    public void LoadSubcategories(GameObject subcatContent, GameObject pref, Subcategory[] subcats)
    {
        GameObject g;
        foreach (Subcategory sc in subcats)
        {
            if (sc.description != "wall")
            {
                g = Instantiate(pref);
                g.name = sc.name;
                // In category mode the count comes from the subcategory itself. Otherwise it is
                // the item count of the same subcategory inside the selected category in Cats,
                // which must hold both curCID and this subcategory's id.
                if (UIController.Instance.selection == UIController.FilterType.Cat)
                {
                    g.transform.GetComponentInChildren<Text>().text = sc.name + " (" + sc.item_count + ")";
                }
                else
                {
                    g.transform.GetComponentInChildren<Text>().text = sc.name + " (" + Instance.Cats.ToList().Find(x => x.id.ToString() == UIController.Instance.curCID).subcategories.ToList().Find(x => x.id == sc.id).items.Length + ")";
                }
                var id = sc.id;
                Button b = g.GetComponent<Button>();
                b.onClick.AddListener(() => UIController.Instance.ShowItems(UIController.Instance.curCID, id + "", UIController.Instance.curBID));
                g.transform.SetParent(subcatContent.transform, false);
            }
        }
    }

    public void LoadBrands(GameObject brandContent, GameObject pref, Brand[] brands)
    {
        GameObject g;

        foreach (Brand b in brands)
        {
            g = Instantiate(pref);
            g.name = b.name;
            g.transform.GetComponentInChildren<Text>().text = b.name + " (" + b.categories_count + ")";
            var id = b.id;
            Button btn = g.GetComponent<Button>();
            btn.onClick.AddListener(() => UIController.Instance.ShowCategories(id.ToString()));
            g.transform.SetParent(brandContent.transform, false);
        }
        g = null;
    }

    public IEnumerator LoadItems(GameObject itemContent, GameObject pref, Item[] items)
    {
        // Destroy takes effect at the end of the frame, so old entries are removed only after this
        // pass; unlike the other Load methods, this one clears its container first.
        foreach (Transform child in itemContent.transform)
        {
            Destroy(child.gameObject);
        }
        GameObject g;
        Dictionary<RawImage, Item> dic = new Dictionary<RawImage, Item>(Items.Length);
        foreach (Item i in items)
        {
            if (i.surface != "wall")
            {
                g = Instantiate(pref);
                g.transform.SetParent(itemContent.transform, false);
                g.name = i.name;
                g.transform.Find("Name").GetComponent<Text>().text = i.name;
                g.transform.Find("Price").GetComponent<Text>().text = i.price + "$";
                // Each entry's Pic RawImage is mapped to its item so that the second loop can fill
                // in pictures after all entries exist.
                dic.Add(g.transform.Find("Pic").GetComponent<RawImage>(), i);
                Button b = g.transform.Find("Pic").GetComponent<Button>();
                AddListener(b, i);
            }
        }
        foreach (var pair in dic)
        {
            // Items without an image_url keep their placeholder and are not waited on.
            if (string.IsNullOrEmpty(pair.Value.image_url))
            {
                Debug.LogError("image_not_found");
                continue;
            }
            // A UnityEngine.Object converts to true once it exists, so this waits until the item's
            // texture is set, handling entries one after another.
            yield return new WaitUntil(() => pair.Value.texture);
            if (pair.Value.texture != null)
            {
                // Once the picture arrives, its Animator is stopped and its rotation reset so the
                // image shows upright.
                pair.Key.GetComponent<Animator>().enabled = false;
                pair.Key.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            pair.Key.texture = pair.Value.texture;
        }

        g = null;
        dic.Clear();
        dic = null;
    }

    /// <summary>
    /// Activates every child of ARController.detPlaneCh and sets planeGetner; with no children the
    /// flag is left unchanged.
    /// </summary>
    public void objActiv()
    {
        for (int i = 0; i < ARController.Instance.detPlaneCh.transform.childCount; i++)
        {
            ARController.Instance.detPlaneCh.transform.GetChild(i).gameObject.SetActive(true);
            ARController.Instance.planeGetner = true;

        }
    }

    /// <summary>
    /// Both listeners run on each click: first OpenAR with this item, then objActiv.
    /// </summary>
    public void AddListener(Button b, Item i)
    {
        b.onClick.AddListener(() => UIController.Instance.OpenAR(i, false));
        b.onClick.AddListener(() => objActiv());
    }

    /// <summary>
    /// This overload filters by brand id before objActiv runs.
    /// </summary>
    public void AddListener(Button b, int id)
    {
        b.onClick.AddListener(() => UIController.Instance.FIlterByBrand(id));
        b.onClick.AddListener(() => objActiv());
    }
}
