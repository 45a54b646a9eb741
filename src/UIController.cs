/*
 * Drives the catalogue and AR interface: it asks RequestMaker for categories, brands,
 * subcategories, banners and items, and switches panels and Animator flags on menuAnim. It also
 * opens a chosen item in AR by downloading its asset bundle and handing the object to
 * ARController, and shows the details of placed items. Navigation state lives in the curCID,
 * curBID, curSCID and curBannerID strings. Each Show and filter method updates them, and later
 * item and retry requests read them back. isUiOpened and the open/openinfo/openScrollAR flags
 * mirror what is on screen, so the toggle methods must stay paired. Awake must run before Instance
 * is read.
 */
using System.Collections;
using System.Collections.Generic;
using GoogleARCore.Examples.HelloAR;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using UnityEngine.EventSystems;

/// <summary>
/// Awake stores this component in the static field, so Instance is null before any Awake has run
/// and afterwards returns the most recently awakened UIController.
/// </summary>
public class UIController : MonoBehaviour
{
    public Text dName;
    public Text dBrandSubName, dDescription, dProductID, dProductPrice, dSizes, dColors;
    public ScrollRect sRect;
    public Button addButton;

    /// <summary>
    /// LoadBundle appends one entry per successfully loaded bundle, and showiteminfobutton looks
    /// entries up by name.
    /// </summary>
    public List<PlacedItemInfo> placedItems = new List<PlacedItemInfo>();
    /// <summary>
    /// Set by OpenAR. Buy and Add act on this item, not on the PlacedItemInfo that LoadItemInfo
    /// shows.
    /// </summary>
    public Item loadedItem;

    public GameObject itemselected;
    public GameObject shotButton;

    public GameObject infoFloor;
    public GameObject infoWall;
    public GameObject infoCeiling;
    public GameObject infoCheck;
    public GameObject calibPlaneCanvas;
    public GameObject networkWarningBanner;
    public bool networkWarning;

    public List<GameObject> helps;
    public GameObject about;
    public GameObject partnership;
    public GameObject menuForAbout;

    public TransformControllModul tController;

    public Sprite[] transTextures;
    /// <summary>
    /// ShowCategories puts txts[0] on catBrand and ShowBrands puts txts[1], so at least two sprites
    /// are needed.
    /// </summary>
    public Sprite[] txts;

    public GameObject brandFilterButton;
    public GameObject brandFilterWindow;
    public GameObject brandFilterContainer;
    public GameObject brandFilterItem;
    public GameObject itemParent;
    public GameObject ARItemsContent;
    public GameObject SubcatItemPref;
    public GameObject SubcatContent;
    public GameObject BrandItemPref;
    public GameObject BrandContent;
    public GameObject ItemContent;
    public GameObject CatItemPref;
    public GameObject reposition;
    public GameObject CatContent;

    public GameObject arItemPref;

    public GameObject placeItem;
    public GameObject loadingP;
    public GameObject ItemPref;
    public GameObject banners;
    public GameObject subcats;
    public GameObject addMore;
    public GameObject delete;
    public GameObject bottom;
    public GameObject choose;
    public GameObject moveup;
    public GameObject brands;
    public GameObject ARUI;
    public GameObject cats;
    public GameObject back;
    public GameObject pending;
    public Sprite sOpened;
    public Sprite sClosed;
    public Image loadingProgress;
    public Image arScrollBtn;
    public float _height;
    /// <summary>
    /// Index 0 and 1 are the two tab labels. The active tab's label is white and the other is
    /// black.
    /// </summary>
    public Text[] texts;
    public Text brandFilterText;
    public Text status;
    public Animator menuAnim;
    public RawImage transButton;
    public Image catBrand;

    /// <summary>
    /// Holds the newest bundle request. LoadBundle compares it against its own request to detect a
    /// newer load, and Update reads its progress.
    /// </summary>
    public WWW bundleWWW;
    /// <summary>
    /// While true, Update copies bundleWWW.progress into the loading bar every frame, so bundleWWW
    /// must be non-null whenever this is set.
    /// </summary>
    bool bundleLoadStarted;

    /// <summary>
    /// These flags record the last state pushed to the Animator or window by the matching toggle
    /// method. Changing the Animator directly without them makes the next toggle go the wrong way.
    /// </summary>
    bool openScrollAR;
    bool openFilter;
    bool startFade;
    bool openFavs;
    bool openinfo, open;
    bool addNew;
    bool isUiOpened;
    /// <summary>
    /// Empty means no filter. GetItems and GetSubcategories receive them as they are, including in
    /// the retry path of checkNetworkAvailability.
    /// </summary>
    public string curBID, curCID, curSCID, curBannerID;
    /// <summary>
    /// Index of the visible help page. helpNext and helpBack leave it at 0 whenever help closes, so
    /// helpOpen can always start at page 0.
    /// </summary>
    int currentHelp;

    public enum FilterType
    {
        Cat,
        Brand
    }

    /// <summary>
    /// Cat and Brand change how MoveUp climbs back and whether ShowItems builds the brand filter.
    /// </summary>
    public FilterType selection;
    static UIController instance;
    #region Singleton
    public static UIController Instance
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
    #endregion
    /// <summary>
    /// Requests unfiltered categories and all brands at startup. It then applies cache limits of
    /// 209715200 bytes (200 MiB) and 604800 seconds (7 days).
    /// </summary>
    private void Start()
    {
        RequestMaker.Instance.GetCategories(string.Empty);
        RequestMaker.Instance.GetBrands();
        StartCoroutine(SetCachingParameters(209715200, 604800));
    }
    /// <summary>
    /// Waits 2 seconds before changing Unity's Caching settings, and writes each value only if it
    /// differs from the current one.
    /// </summary>
    IEnumerator SetCachingParameters(int maxDiskSpace, int maxDelayInSeconds)
    {
        yield return new WaitForSeconds(2);
        if (Caching.maximumAvailableDiskSpace != maxDiskSpace)
        {
            Caching.maximumAvailableDiskSpace = maxDiskSpace;
        }
        if (Caching.expirationDelay != maxDelayInSeconds)
        {
            Caching.expirationDelay = maxDelayInSeconds;
        } 
    }
    #region For items
    #region Item
    #region Filtering
    /// <summary>
    /// Climbs one level according to the active tab. On the Cat tab, only the subcategory view goes
    /// back to categories, clearing both category and brand ids. On the Brand tab, subcategories go
    /// back to the brand's categories and keep curBID. Categories go back to the brand list and
    /// clear both ids. If neither view is active, nothing changes.
    /// </summary>
    public void MoveUp()
    {
        switch (selection)
        {
            case FilterType.Cat:
                if(subcats.activeSelf)
                {
                    subcats.SetActive(false);
                    cats.SetActive(true);
                    catBrand.gameObject.SetActive(true);
                    banners.SetActive(true);
                    choose.SetActive(false);
                    moveup.SetActive(false);
                    curCID = string.Empty;
                    curBID = string.Empty;
                    // Replaced with an empty array rather than null so RequestMaker's Length
                    // checks still work.
                    RequestMaker.Instance.subcats = new Subcategory[0];
                }
                break;
            case FilterType.Brand:
                if(subcats.activeSelf)
                {
                    subcats.SetActive(false);
                    cats.SetActive(true);
                    curSCID = string.Empty;
                }
                else if(cats.activeSelf)
                {
                    cats.SetActive(false);
                    brands.SetActive(true);
                    banners.SetActive(true);
                    choose.SetActive(false);
                    catBrand.gameObject.SetActive(true);
                    moveup.SetActive(false);
                    curCID = string.Empty;
                    curBID = string.Empty;
                } 
                break;
        } 
    }
    #endregion
   
    
    /// <summary>
    /// Fills the detail panel for an item already placed in AR. It reads brand, subcategory and
    /// banner names from RequestMaker's current lists, and rebuilds the colour swatches under
    /// colCont.
    /// </summary>
    public void LoadItemInfo(PlacedItemInfo it)
    {
        Debug.Log($"{it.name} items surface is :{it.surface}");
        if (Favourites.Instance.Contains(it))
        {
            addButton.interactable = false;
        }
        else
        {
            addButton.interactable = true;
        }
        
        dName.text = it.name;
      
        if (RequestMaker.Instance.Brands != null && RequestMaker.Instance.Subcats != null && RequestMaker.Instance.Subcats.Any(x => x.id.ToString() == curSCID))
        {
            // A branch is taken only when its subcategory or banner is in the list, so Find has a
            // match. The "/" output is "Brand/Subcategory" on the catalogue path and "Banner/Brand"
            // on the banner path.
            dBrandSubName.text = RequestMaker.Instance.Brands.ToList().Find(x =>
                    x.id == it.brand_id).name + "/" +
                RequestMaker.Instance.Subcats.ToList().Find(x => x.id.ToString() == curSCID).name;
        }
        else if (RequestMaker.Instance.Brands != null && RequestMaker.Instance.Banners != null && RequestMaker.Instance.Banners.Any(x => x.id.ToString() == curBannerID))
        {
            dBrandSubName.text = RequestMaker.Instance.Banners.ToList().Find(x =>
                   x.id.ToString() == curBannerID).name + "/" +
                RequestMaker.Instance.Brands.ToList().Find(x => x.id == it.brand_id).name;
        }
        else
        {
            // Reached when a list is null, or when no subcategory matches curSCID and no banner
            // matches curBannerID.
            dBrandSubName.text = "NA/NA";
        } 
        
        // Rebuilt from scratch each call. For example, width 80, height 120 and depth 40 give
        // "Width: 80 cm", "Height: 120 cm" and "Depth: 40 cm", each followed by a blank line.
        dSizes.text = String.Empty;

        dSizes.text += "Width: " + it.width + " cm\n\n";
        dSizes.text += "Height: " + it.height + " cm\n\n";
        dSizes.text += "Depth: " + it.depth + " cm\n\n";

        dColors.text = String.Empty;
        // it.color is a comma-separated list. Each entry is listed as text, but a swatch button is
        // made only for entries that ColorUtility.TryParseHtmlString accepts, such as "#FF0000" or
        // "red". Entries are used exactly as split, with no trimming.
        if (!String.IsNullOrEmpty(it.color))
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // this loop and every old swatch is removed.
            for (int i = 0; i < colCont.gameObject.transform.childCount; i++)
            {
                Destroy(colCont.transform.GetChild(i).gameObject);
                Debug.Log(i);
            }            
            var colors = it.color.Split(',');
            foreach (var colorString in colors)
            {
                Color color;
                dColors.text += (colorString + "\n\n");
                if (ColorUtility.TryParseHtmlString(colorString, out color))
                {
                    Debug.LogError(1);
                    var newCol = Instantiate(col);
                    newCol.gameObject.GetComponent<RawImage>().color = color;
                    newCol.transform.SetParent(colCont);
                    // colorString and color are fresh variables in each iteration, so each button
                    // applies its own colour. A click recolours the selected object and then
                    // closes the panel.
                    newCol.GetComponent<Button>().onClick.AddListener(() => ChangeItemColor(it,color));
                    newCol.GetComponent<Button>().onClick.AddListener(() => OpenCloseItemInfo(false));
                } 
            } 
        }

        dProductPrice.text = "$ " + it.price;
        dProductID.text = it.product_id;
        dDescription.text = String.IsNullOrEmpty(it.description) ? "Not available..." : it.description;
        addButton.interactable = !Favourites.Instance.Contains(it);
    }

    /// <summary>
    /// Recolours every material of the selected object's first child renderer whose name contains
    /// "change". Renderer.materials returns this renderer's own instances, so other objects sharing
    /// the material keep their colour. Afterwards all swatches are removed.
    /// </summary>
    public void ChangeItemColor(PlacedItemInfo it, Color cl)
    {
        foreach (var mat in ARController.selectedgameobject.transform.GetChild(0).transform.GetComponent<Renderer>().materials)
        {
            if (mat.name.Contains("change"))
            {
                mat.color = cl;
            }
        }
        for (int i = 0; i < colCont.gameObject.transform.childCount; i++)
        {
            Debug.LogError(2);
            Destroy(colCont.gameObject.transform.GetChild(i).gameObject);
        }
       
    }


    /// <summary>
    /// Opening marks the UI as open, stops the fade, and scrolls the details to the top (1 is the
    /// top of a ScrollRect). Closing restarts the fade and removes the colour swatches. Those
    /// swatches are only valid for the item that was shown.
    /// </summary>
    public void OpenCloseItemInfo(bool _open)
    {
        if (_open)
        {
            isUiOpened = true;
            StartFade(false);
            sRect.verticalNormalizedPosition = 1f;
            menuAnim.SetBool("openItemInfo", true);
            menuAnim.SetBool("closeItemInfo", false);
        }
        else
        {
            StartFade(true);
            isUiOpened = false;
            menuAnim.SetBool("openItemInfo", false);
            menuAnim.SetBool("closeItemInfo", true);
        }
        if (colCont.gameObject.transform.childCount > 0 && !_open)
        {
            for (int i = 0; i < colCont.gameObject.transform.childCount; i++)
            {
                Debug.LogError(2);
                Destroy(colCont.gameObject.transform.GetChild(i).gameObject);
            }
        }
    }

    public void Buy()
    {
        // Opens the order page of the item last passed to OpenAR.
        Application.OpenURL(loadedItem.order_url);
    }

    public void Add()
    {
        // Disables the button at once so the same item cannot be added twice from this panel.
        Favourites.Instance.AddItemToFavourites(loadedItem);
        addButton.interactable = false;
    }
    #endregion


    #region AR
    public void ChangeTransform(bool reset)
    {
    }

    public void Plus()
    {
        // Changes _height by exactly one unit per call.
        _height++;
    }
    public void Minus()
    {
        _height--;
    }
    #endregion
    #endregion

    #region About, Partnership
    /// <summary>
    /// canvasHelperOpen swaps the AR overlay for the bottom UI when needed. closeHelper then
    /// toggles the info panel and the menu.
    /// </summary>
    public void aboutOpen()
    {
        canvasHelperOpen();
        about.SetActive(true);
        menuForAbout.SetActive(true);
        StartCoroutine(closeHelper());
    }
    public void partnershipOpen()
    {
        canvasHelperOpen();
        partnership.SetActive(true);
        menuForAbout.SetActive(true);
        StartCoroutine(closeHelper());
    }
    /// <summary>
    /// Calls closeHelper again. Both of its steps are toggles, so this reverses the toggles made
    /// when the panel opened. If the AR view was not open, the AR overlays stay hidden.
    /// </summary>
    public void aboutPartnershipClose()
    {
        partnership.SetActive(false);
        about.SetActive(false);
        StartCoroutine(closeHelper());
        menuForAbout.SetActive(false);
        canvasHelperClose();
        if(!isUiOpened)
        {
            calibPlaneCanvas.SetActive(false);
            ARUI.SetActive(false);
        }
    }
    /// <summary>
    /// Acts only when the bottom UI is hidden, which is the AR view. Setting isUiOpened records
    /// that the AR overlay has to come back on close.
    /// </summary>
    private void canvasHelperOpen()
    {
        if (!bottom.activeSelf)
        {
            isUiOpened = true;
            bottom.SetActive(true);
            ARUI.SetActive(false);
            calibPlaneCanvas.SetActive(false);
        } 
    }
    /// <summary>
    /// Restores the AR overlay only if canvasHelperOpen or OpenAR marked the AR view as open.
    /// </summary>
    private void canvasHelperClose()
    {
        if(isUiOpened)
        {
            bottom.SetActive(true);
            ARUI.SetActive(true);
            calibPlaneCanvas.SetActive(true);
        }
    }
    #endregion


    #region Help
    /// <summary>
    /// Always starts at page 0. This relies on helpNext and helpBack resetting currentHelp to 0
    /// when they close help.
    /// </summary>
    public void helpOpen()
    {
        partnership.SetActive(false);
        about.SetActive(false);
        helps[0].SetActive(true);
        canvasHelperOpen();
        StartCoroutine(closeHelper());
        choose.SetActive(false);
    }
    /// <summary>
    /// If the AR view was open, it returns to it directly. Otherwise closeHelper reverses the info
    /// and menu toggles made by helpOpen.
    /// </summary>
    public void helpClose()
    {
        foreach (var im in helps)
        {
            if(im.activeSelf)
            {
                im.SetActive(false);
            }
        }
       if(isUiOpened)
        {
            bottom.SetActive(false);
            calibPlaneCanvas.SetActive(true);
            ARUI.SetActive(true);
        }
       else
        {
            StartCoroutine(closeHelper());
        }
    }
    /// <summary>
    /// Toggles the info panel, waits 0.2 seconds, then toggles the menu, so the two Animator
    /// changes don't start in the same frame.
    /// </summary>
    IEnumerator closeHelper()
    {
        OpenCloseInfo();
        yield return new WaitForSeconds(.2f);
        OpenCloseMenu();
    }

    /// <summary>
    /// With three pages: from page 0 it shows page 1 and currentHelp becomes 1. From page 2 it sets
    /// currentHelp to -1 and closes help, and the += 1 brings currentHelp back to 0.
    /// </summary>
    public void helpNext()
    {
        helps[currentHelp].SetActive(false);
        if (currentHelp != helps.Count - 1)
        {
            helps[currentHelp + 1].SetActive(true);
        }
        else
        {
            currentHelp = -1;
            helpClose();
        }
        currentHelp += 1;
    }

    /// <summary>
    /// Mirror of helpNext. It hides the current page and shows the previous one.
    /// </summary>
    public void helpBack()
    {
        helps[currentHelp].SetActive(false);
        if (currentHelp != 0)
        {
            helps[currentHelp - 1].SetActive(true);
        }
        else
        {
            // Before the first page, help closes, and the -= 1 below brings currentHelp back to 0
            // for the next time help opens, as helpNext does after the last page.
            currentHelp = 1;
            helpClose();
        }
        currentHelp -= 1;
    }
    /// <summary>
    /// Cancels the item being placed. It destroys ARController's currentItem, hides the placement,
    /// loading and reposition controls and the calibration plane, and closes the AR scroll.
    /// </summary>
    public void DeleteItem()
    {
        shotButton.SetActive(false);
        ChangeTransform(true);
        if (ARController.Instance.currentItem != null)
        {
            Destroy(ARController.Instance.currentItem);
        }
        placeItem.SetActive(false);
        loadingP.SetActive(false);
        reposition.SetActive(false);
        ARController.Instance.CalibPlaneChild.SetActive(false);
        OpenScrollAR(0);
        delete.SetActive(false);
    }
    #endregion

    #region Brand Filter
    #region Orders

    /// <summary>
    /// Returns from an item or subcategory view to the category list. The three RequestMaker arrays
    /// are set to null, and checkNetworkAvailability treats null as empty and requests them again.
    /// </summary>
    public void Back()
    {
        back.SetActive(false);
        subcats.SetActive(false);
        cats.SetActive(true);
        catBrand.gameObject.SetActive(true);
        banners.SetActive(true);
        choose.SetActive(false);
        moveup.SetActive(false);
        RequestMaker.Instance.subcats = null;
        RequestMaker.Instance.banners = null;
        RequestMaker.Instance.brands = null; 
    }
    /// <summary>
    /// Toggles the brand filter window, with openFilter tracking its state.
    /// </summary>
    public void OpenBrandFilter()
    {
        if (!openFilter)
        {
            brandFilterWindow.SetActive(true);
        }
        else
        {
            brandFilterWindow.SetActive(false);
        }
        openFilter = !openFilter;
    }
    public void OpenFavs()
    {
        if (!openFavs)
        {
            menuAnim.SetBool("openFavs", true);
        }
        else
        {
            menuAnim.SetBool("openFavs", false);
        }
        openFavs = !openFavs;
    }
    /// <summary>
    /// A non-empty name replaces the filter label, and an empty one keeps the current label.
    /// openFilter is reset so the next OpenBrandFilter opens the window.
    /// </summary>
    public void CloseBrandFilter(string brandName = "")
    {
        if (!string.IsNullOrEmpty(brandName))
        {
            brandFilterText.text = brandName;
        }
        brandFilterWindow.SetActive(false);
        openFilter = false;
    }
    #endregion


    /// <summary>
    /// Finds the PlacedItemInfo for the selected object's root by dropping the last 7 characters of
    /// the root's name. For example, "Chair1234567" becomes "Chair". A name shorter than 7
    /// characters makes Substring throw. If no entry matches, FindIndex gives -1 and the list
    /// indexer throws.
    /// </summary>
    public void showiteminfobutton()
    {
        string itemName = ARController.selectedgameobject.transform.root.gameObject.name;
        itemName = itemName.Substring(0, itemName.Length - 7);
        int index = placedItems.FindIndex(z => z.name == itemName);
        var item = placedItems[index];
        LoadItemInfo(item);
        OpenCloseItemInfo(true);
        itemselected.SetActive(false);
    }


    public void deleteselected()
    {

        // Destroys the whole root hierarchy of the selected object, not just the child that was
        // hit.
        GameObject parentItem = ARController.selectedgameobject.transform.root.gameObject;
        Destroy(parentItem);
        itemselected.SetActive(false);
    }
    #endregion
    #region All UI
    #region Show
    /// <summary>
    /// Clears old subcategory entries and the cached array before requesting the ones for catID,
    /// and for brandID if given. curCID is stored for later item and retry requests, and moveup is
    /// shown so MoveUp can return.
    /// </summary>
    public void ShowSubcategories(string catID, string brandID = "")
    {
        foreach (Transform st in SubcatContent.transform)
        {
            Destroy(st.gameObject);
        }
        RequestMaker.Instance.subcats = new Subcategory[0];
        curCID = catID;
        RequestMaker.Instance.GetSubcategories(catID, brandID);
        subcats.SetActive(true);
        brands.SetActive(false);
        cats.SetActive(false);
        catBrand.gameObject.SetActive(false);
        moveup.SetActive(true);
    }
    /// <summary>
    /// A call with no arguments binds to this parameterless overload, not to the string overload,
    /// because C# prefers the candidate that needs no default arguments. This switches to the
    /// Categories tab and reloads all categories.
    /// </summary>
    public void ShowCategories()
    {
        catBrand.sprite = txts[0];
        texts[1].color = Color.black;
        texts[0].color = Color.white;
        brands.SetActive(false);
        cats.SetActive(true);
        selection = FilterType.Cat;
        curBID = string.Empty;
        RequestMaker.Instance.cats = new Category[0];
        foreach (Transform cat in CatContent.transform)
        {
            Destroy(cat.gameObject);
        }
        RequestMaker.Instance.GetCategories(string.Empty);
    }
    /// <summary>
    /// Shows the categories of one brand. It stores curBID so subcategory and item requests stay
    /// filtered by that brand.
    /// </summary>
    public void ShowCategories(string brandID = "")
    {
        foreach (Transform cat in CatContent.transform)
        {
            Destroy(cat.gameObject);
        }

        brands.SetActive(false);
        cats.SetActive(true);
        catBrand.gameObject.SetActive(false);
        moveup.SetActive(true);
        curBID = brandID;
        RequestMaker.Instance.cats = new Category[0];
        RequestMaker.Instance.GetCategories(curBID);
    }

    /// <summary>
    /// Switches to the Brands tab, clears the old brand entries and the cached array, and requests
    /// the brands again.
    /// </summary>
    public void ShowBrands()
    {
        foreach (Transform brand in BrandContent.transform)
        {
            Destroy(brand.gameObject);
        }
        catBrand.sprite = txts[1];
        texts[1].color = Color.white;
        texts[0].color = Color.black;
        cats.SetActive(false);
        brands.SetActive(true);
        selection = FilterType.Brand;
        RequestMaker.Instance.brands = new Brand[0];
        RequestMaker.Instance.GetBrands();
    }

    /// <summary>
    /// Opening also resets the item-info and info Animator flags so the menu opens alone. Closing
    /// first closes the info panel if its Animator flag is set, so the two stay consistent.
    /// </summary>
    public void OpenCloseMenu()
    {
        if (!open)
        {
            menuAnim.SetBool("openItemInfo", false);
            menuAnim.SetBool("closeItemInfo", true);
            menuAnim.SetBool("closeinfo", false);
            menuAnim.SetBool("openinfo", false);

            menuAnim.SetBool("open", true);
            menuAnim.SetBool("close", false);
        }
        else
        {
            if (menuAnim.GetBool("openinfo"))
            {
                OpenCloseInfo();
            }
            menuAnim.SetBool("close", true);
            menuAnim.SetBool("open", false);
        }
        open = !open;
    }

    /// <summary>
    /// Toggles the info panel, with openinfo tracking its state.
    /// </summary>
    public void OpenCloseInfo()
    {
        if (!openinfo)
        {
            menuAnim.SetBool("openinfo", true);
            menuAnim.SetBool("closeinfo", false);
        }
        else
        {
            menuAnim.SetBool("closeinfo", true);
            menuAnim.SetBool("openinfo", false);
        }
        openinfo = !openinfo;
    }

    /// <summary>
    /// Choosing the brand already active only closes the window. Otherwise the label becomes the
    /// brand's name from allBrands, items are requested for the current category and subcategory
    /// with that brand, and curBID is updated for later requests.
    /// </summary>
    public void FIlterByBrand(int bID)
    {
        if (bID.ToString() == curBID)
        {
            CloseBrandFilter();
            return;
        }
        CloseBrandFilter(RequestMaker.Instance.allBrands.Find(x=>x.id==bID).name);
        RequestMaker.Instance.GetItems(curCID,curSCID, bID.ToString(), string.Empty);
        curBID = bID.ToString();
    } 

    /// <summary>
    /// Clears the item grid and cached items, then takes one of two paths. Without a banner id, it
    /// stores curSCID, builds the brand filter on the Brand tab (hides it otherwise), requests
    /// filtered items and toggles the menu. With a banner id, only that banner's items are
    /// requested and no filter is shown. Both paths end on the item list with the back button
    /// visible.
    /// </summary>
    public void ShowItems(string catID = "", string subcatID = "", string brandID = "", string bannerID ="")
    {
        ItemContent.transform.rectTransform().sizeDelta = new Vector2(0f,0f);
        isUiOpened = false;
        foreach (Transform item in ItemContent.transform)
        {
            Destroy(item.gameObject);
        }
        RequestMaker.Instance.items = new Item[0];
        if (String.IsNullOrEmpty(bannerID))
        {
            curSCID = subcatID;
            if (selection == FilterType.Brand)
            {
                StartCoroutine(LoadBrandFilter());
            }
            else
            {
                brandFilterButton.SetActive(false);
            }
            RequestMaker.Instance.GetItems(catID, subcatID, brandID, string.Empty);
            OpenCloseMenu();
        }
        else
        {
            brandFilterButton.SetActive(false);
            curBannerID = bannerID;
            RequestMaker.Instance.GetItems(String.Empty, String.Empty, String.Empty, bannerID); 
        }

        ARUI.SetActive(false);
        bottom.SetActive(true);
        about.SetActive(false);
        partnership.SetActive(false);
        calibPlaneCanvas.SetActive(false);
        back.SetActive(true);
        if (isUiOpened)
        {
            back.SetActive(false);
        }

        banners.SetActive(false);
        choose.SetActive(true);
        back.SetActive(true);

    }

    /// <summary>
    /// The label comes from the brand in allBrands whose id matches curBID. The coroutine waits for
    /// RequestForBrands to finish for curSCID before it builds one button per entry of
    /// filterBrands. Each button is wired through RequestMaker.AddListener with that brand's id.
    /// </summary>
    private IEnumerator LoadBrandFilter()
    {
        foreach (Transform bItem in brandFilterContainer.transform)
        {
            Destroy(bItem.gameObject);
        }
        brandFilterButton.SetActive(true);
        brandFilterText.text = RequestMaker.Instance.allBrands.Find(x=>x.id.ToString()==curBID).name;
        yield return StartCoroutine(RequestMaker.Instance.RequestForBrands(RequestMaker.Instance.mainURL, curSCID));

        for (int i = 0; i < RequestMaker.Instance.filterBrands.Length; i++)
        {
            GameObject item = Instantiate(brandFilterItem);
            // Passing false keeps the prefab's local layout values instead of its world position.
            item.transform.SetParent(brandFilterContainer.transform, false);
            item.GetComponentInChildren<Text>().text = RequestMaker.Instance.filterBrands[i].name;
            Button btn = item.GetComponent<Button>();
            int bID = RequestMaker.Instance.filterBrands[i].id;

            RequestMaker.Instance.AddListener(btn, bID);
        }
    }
    #endregion
    #region OpenAR
    /// <summary>
    /// 1 opens the scroll, -1 toggles it, and any other value closes it. For example,
    /// OpenScrollAR(0) followed by OpenScrollAR(-1) leaves it open. The open state shows sClosed on
    /// the button and the closed state shows sOpened.
    /// </summary>
    public void OpenScrollAR(int open)
    {
        if(open != -1)
        {
            if (open == 1)
            {
                menuAnim.SetBool("closescroll", false);
                menuAnim.SetBool("openscroll", true);

                arScrollBtn.sprite = sClosed;
            }
            else
            {
                menuAnim.SetBool("openscroll", false);
                menuAnim.SetBool("closescroll", true);

                arScrollBtn.sprite = sOpened;
            }
            openScrollAR = open == 1;
        }
        else
        {
            if (!openScrollAR)
            {
                menuAnim.SetBool("closescroll", false);
                menuAnim.SetBool("openscroll", true);

                arScrollBtn.sprite = sClosed;
            }
            else
            {
                menuAnim.SetBool("openscroll", false);
                menuAnim.SetBool("closescroll", true);

                arScrollBtn.sprite = sOpened;
            }
            openScrollAR = !openScrollAR;
        }
    }
    /// <summary>
    /// After 1.5 seconds it puts the scroll in the open state, with the same effect as
    /// OpenScrollAR(1).
    /// </summary>
    IEnumerator WaitToCloseARScroll()
    {
        Debug.Log("Started");
        yield return new WaitForSeconds(1.5f);
        menuAnim.SetBool("closescroll", false);
        menuAnim.SetBool("openscroll", true);
        arScrollBtn.sprite = sClosed;
        openScrollAR = true;
    }
    #endregion
    #region AR scroll
    /// <summary>
    /// Sets one of the two Animator flags and clears the other, so the two are never both true.
    /// </summary>
    public void StartFade(bool fade)
    {
        if (fade)
        {
            menuAnim.SetBool("startFading", true);
            menuAnim.SetBool("stopFading", false);
        }
        else
        {
            menuAnim.SetBool("startFading", false);
            menuAnim.SetBool("stopFading", true);
        }
    }

    public void AddMore()
    {
    }
     
    /// <summary>
    /// Only records the banner and requests its items. Unlike ShowItems, it doesn't clear the grid
    /// or switch panels.
    /// </summary>
    public void openBanner(Banner banner)
    {
        curBannerID = banner.id.ToString();
        RequestMaker.Instance.GetItems(string.Empty, string.Empty, string.Empty, banner.id.ToString());
    }

    /// <summary>
    /// Shows scanIcon once the camera pose fits the surface. For true it waits for planeBoolC and a
    /// pitch with eulerAngles.x between 270 and 350, which is tilted upward by 10 to 90 degrees.
    /// For false it waits for planeBoolF and any pitch outside that range.
    /// </summary>
    public IEnumerator waitForSurface(bool b)
    {

        if (b)
        {
            yield return new WaitUntil(() => HelloARController.instance.planeBoolC == true && Camera.main.gameObject.transform.eulerAngles.x > 270f && Camera.main.gameObject.transform.eulerAngles.x < 350f);
            ARController.Instance.scanIcon.SetActive(true);
        }
        else
        {
            yield return new WaitUntil(() => HelloARController.instance.planeBoolF == true && !(Camera.main.gameObject.transform.eulerAngles.x > 270f && Camera.main.gameObject.transform.eulerAngles.x < 350f));
            ARController.Instance.scanIcon.SetActive(true);
        }

    }

    /// <summary>
    /// Clears the "open" flag on HelloARController's animator and calls changeSurfacePoint(false).
    /// OpenAR calls this for every item whose product_id is not "19".
    /// </summary>
    public void meterControler()
    {
        HelloARController.instance.anim.SetBool("open", false);
        HelloARController.instance.changeSurfacePoint(false);
        Debug.Log("blt");
    }

    /// <summary>
    /// Prefab for one colour swatch. The swatches are instantiated under colCont by LoadItemInfo.
    /// </summary>
    public GameObject col;
    public Transform colCont;

    IEnumerator waiter;

    /// <summary>
    /// boolForLam and costSurfaceMat are set only by OpenAR, from items with product_id "19".
    /// portalB is true when the item's description is exactly "portal".
    /// </summary>
    public bool boolForLam;
    public GameObject[] objectsForMetr;
    public GameObject metrOn;
    public float costSurfaceMat;
    public bool portalB;

    public GameObject test;

    /// <summary>
    /// Enters AR for one item. It sets the item-specific flags, waits for a suitable camera pose on
    /// ceiling and floor items, and destroys any unplaced previous object. It fills the AR scroll,
    /// hides the catalogue and picks the surface in ARController. Then it starts LoadBundle and the
    /// 3-second hint. The scroll is closed here, and LoadBundle opens it again once the object is
    /// ready.
    /// </summary>
    public void OpenAR(Item it, bool isFav = false)
    {
        ARController.Instance.scanIcon.SetActive(false);
        if (it.description == "portal")
        {
            portalB = true;
        }
        else
        {
            portalB = false;
        }

        if (it.product_id == "19")
        {
            costSurfaceMat = it.price;
            boolForLam = true;

            metrOn.SetActive(true);

            // The meter panel starts on child 0 unless child 0 is already active, in which case
            // the current child stays.
            if (!metrOn.transform.GetChild(0).gameObject.activeInHierarchy)
            {
                metrOn.transform.GetChild(1).gameObject.SetActive(false);

                metrOn.transform.GetChild(0).gameObject.SetActive(true);
            }
        }
        else
        {
            boolForLam = false;

            meterControler();
        }
        isUiOpened = true;

        if(it.surface == "ceiling")
        {
            StartCoroutine(waitForSurface(true));
        }
        else if(it.surface == "floor")
        {
            StartCoroutine(waitForSurface(false));
        }

        loadedItem = it;
        if (!ARController.Instance.CalibPlaneChild.activeSelf)
        {
            ARController.Instance.CalibPlaneChild.SetActive(true);
        }
        if (ARController.Instance.isStarted)
        {
            ARController.Instance.isStarted = false;
        }
        placeItem.SetActive(true);
        loadingP.SetActive(true);

        OpenScrollAR(0);
        // Only one unplaced object exists at a time, so a new selection discards the previous one.
        if (ARController.Instance.currentItem != null)
        {
            Destroy(ARController.Instance.currentItem);
        }
        // A favourite opens with only itself in the AR scroll, and the favourites panel is
        // toggled. Otherwise the scroll lists every non-wall item from the current results.
        if (isFav)
        {
            LoadARScroll(it);
            OpenFavs();
        }
        else
        {
            LoadARScroll();
        }

        if (menuAnim.GetBool("open"))
        {
            OpenCloseMenu();
        }
        bottom.SetActive(false);
        back.SetActive(false);
        ARUI.SetActive(true);
        switch (it.surface)
        {
            case "floor":
                ARController.Instance.ChooseSurface(ARController.Surface.Floor);
                break;
            case "wall":
                ARController.Instance.ChooseSurface(ARController.Surface.Wall);
                break;
            case "ceiling":
                ARController.Instance.ChooseSurface(ARController.Surface.Ceiling);
                break;
        }
        isUiOpened = true;
        StartCoroutine(LoadBundle(it));
        StartCoroutine(ShowInfo(it.surface));
        StartFade(true);
    }

    /// <summary>
    /// Shows the hint panel for the surface for 3 seconds and turns on calibPlaneCanvas, which
    /// stays on afterwards. An unknown surface shows nothing, but the coroutine still waits.
    /// </summary>
    public IEnumerator ShowInfo(string surf)
    {
        switch (surf)
        {
            case "floor":
                infoFloor.SetActive(true);
                calibPlaneCanvas.SetActive(true);
                break;
            case "wall":
                infoWall.SetActive(true);
                calibPlaneCanvas.SetActive(true);
                break;
            case "ceiling":
                infoCeiling.SetActive(true);
                calibPlaneCanvas.SetActive(true);
                break;
        }
        yield return new WaitForSeconds(3f);
        switch (surf)
        {
            case "floor":
                infoFloor.SetActive(false);
                break;
            case "wall":
                infoWall.SetActive(false);
                break;
            case "ceiling":
                infoCeiling.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Wall items never get a button. When a wall item is passed in, the else branch runs and every
    /// non-wall item in RequestMaker.Items is listed. Buttons are named after the item when a
    /// single item is given, and after their array index otherwise.
    /// </summary>
    public void LoadARScroll(Item item = null)
    {
        foreach (Transform t in ARItemsContent.transform)
        {
            Destroy(t.gameObject);
        }
        if(item != null && item.surface != "wall")
        {
            GameObject itemGo = Instantiate(arItemPref);
            itemGo.name = "ARItem " + item.name;
            itemGo.transform.SetParent(ARItemsContent.transform, false);
            itemGo.GetComponent<RawImage>().texture = item.texture;



            Button btn = itemGo.GetComponent<Button>();

            RequestMaker.Instance.AddListener(btn, item);
        }
        else
        {
            Item[] allItems = RequestMaker.Instance.Items;
            for (int i = 0; i < allItems.Length; i++)
            {
                Item it = allItems[i];
                if(it.surface != "wall")
                {
                    GameObject itemGo = Instantiate(arItemPref);
                    itemGo.name = "ARItem " + i;
                    itemGo.transform.SetParent(ARItemsContent.transform, false);
                    itemGo.GetComponent<RawImage>().texture = it.texture;
                    Button btn = itemGo.GetComponent<Button>();
                    RequestMaker.Instance.AddListener(btn, it);
                }
            }
        }   
    }

    /// <summary>
    /// Only non-wall items are downloaded. LoadFromCacheOrDownload reuses a cached bundle when the
    /// URL and version match, within the limits set in SetCachingParameters.
    /// </summary>
    public IEnumerator LoadBundle(Item it)
    {
        if (it.surface != "wall")
        {
            WWW www = WWW.LoadFromCacheOrDownload(it.android_metadata_url, it.android_metadata_version);
            bundleWWW = www;
            bundleLoadStarted = true;
            yield return www;
            yield return new WaitForSeconds(.5f);

            // A later OpenAR started its own load meanwhile: only the newest item is loaded.
            if (bundleWWW != www)
            {
                www.Dispose();
                yield break;
            }
            if (bundleWWW.error != null)
            {
                // If the download fails, the loading panel and progress are cleared and the
                // request disposed before the exception ends this coroutine.
                string error = bundleWWW.error;
                bundleLoadStarted = false;
                loadingP.SetActive(false);
                loadingProgress.fillAmount = 0f;
                bundleWWW.Dispose();
                bundleWWW = null;
                throw new Exception("WWW download had an error:" + error);
            }
            AssetBundle bundle = bundleWWW.assetBundle;

            // The first asset in the bundle is used as the item's model.
            var go = Instantiate(bundle.LoadAllAssets()[0]) as GameObject;

            // Named after the item so the object can be matched with its PlacedItemInfo.
            go.name = it.name;

            go.transform.localPosition = Vector3.zero;

            // A zero dimension leaves ARController's previous scale factor in place.
            if (it.depth != 0)
            {
                ARController.Instance._scaleFactorDepth = it.depth;
            }
            if (it.height != 0)
            {
                ARController.Instance._scaleFactorHeight = it.height;
            }
            if (it.width != 0)
            {
                ARController.Instance._scaleFactorWidth = it.width;
            }
            placedItems.Add(new PlacedItemInfo(it));
            switch (ARController.Instance.currentSurface)
            {
                case ARController.Surface.Floor:
                    go.transform.localRotation = Quaternion.identity;
                    break;
                case ARController.Surface.Wall:
                    // Wall objects are turned 180 degrees around Y; floor and ceiling objects keep
                    // the model's own rotation.
                    go.transform.localRotation = Quaternion.Euler(0f, -180f, 0f);
                    break;
                case ARController.Surface.Ceiling:
                    go.transform.localRotation = Quaternion.identity;
                    break;
            }

            // Passing false frees the bundle's data but keeps the object just instantiated from
            // it.
            bundle.Unload(false);
            ARController.Instance.currentItem = go;

            // The first child gets a kinematic Rigidbody without gravity, so it can take part in
            // physics queries without falling or being pushed.
            ARController.Instance.currentItem.transform.GetChild(0).gameObject.AddComponent<Rigidbody>();
            ARController.Instance.currentItem.transform.GetChild(0).GetComponent<Rigidbody>().useGravity = false;
            ARController.Instance.currentItem.transform.GetChild(0).GetComponent<Rigidbody>().isKinematic = true;
            // Left inactive, with its starting scale stored in currentInitScale.
            go.SetActive(false);

            ARController.Instance.currentInitScale = go.transform.localScale;
            bundleLoadStarted = false;
            loadingP.SetActive(false);
            loadingProgress.fillAmount = 0f;
            bundleWWW.Dispose();
            bundleWWW = null;
            // The loading panel is cleared and the AR scroll opened only after the object is fully
            // set up.
            OpenScrollAR(1);
        }
    }

    public void removeAll()
    {
        ARController.Instance.removeAll();
    }

    public void checkInfo()
    {
        infoCheck.SetActive(false);
    }

    public void checkNetwork()
    {
        networkWarningBanner.SetActive(false);
    }
    /// <summary>
    /// If the device reports no network, the warning shows at once. Otherwise a real request
    /// decides. On success, missing banners are requested, then missing catalogue data, and
    /// Favourites.Start runs again if favourites finished loading with none. The warning is hidden
    /// here only when that restart is not needed. On failure the warning stays up.
    /// </summary>
    public void checkNetworkAvailability()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            StartCoroutine(checkInternetConnection((isConnected) =>
            {
                if (isConnected)
                {
                    if (RequestMaker.Instance.banners == null || RequestMaker.Instance.banners.Length == 0)
                    {
                        RequestMaker.Instance.GetBanners();
                    }
                    // Only the first empty list in the order cats, brands, subcats, items is
                    // requested on each check. Banners are checked separately. A null list, as Back
                    // and RequestMaker.Start leave, counts as empty.
                    if (RequestMaker.Instance.cats.Length == 0)
                    {
                        RequestMaker.Instance.GetCategories(String.Empty); 
                    }
                    else if (RequestMaker.Instance.brands == null || RequestMaker.Instance.brands.Length == 0)
                    {
                        Debug.Log("banners");
                        RequestMaker.Instance.GetBrands();
                    }
                    else if (RequestMaker.Instance.subcats == null || RequestMaker.Instance.subcats.Length == 0)
                    {
                        RequestMaker.Instance.GetSubcategories(curCID, curBID);
                    }
                    else if (RequestMaker.Instance.items.Length == 0)
                    {
                        RequestMaker.Instance.GetItems(curCID, curSCID, curBID, curBannerID);
                    }

                    
                    
                    if(Favourites.Instance.loaded && Favourites.Instance.FavItems.Count==0)
                    {
                        Favourites.Instance.Start();
                    }
                    else
                    {
                        networkWarningBanner.SetActive(false); 
                    }
                }
                else
                {
                    Debug.Log("banners");
                    networkWarningBanner.SetActive(true);
                }
            }));
        }
        else
        {
            networkWarningBanner.SetActive(true);

        }
    }
    /// <summary>
    /// Requests a fixed public web address and reports whether it answered without an error. The
    /// request is disposed before the callback runs, so the callback cannot read it.
    /// </summary>
    IEnumerator checkInternetConnection(Action<bool> action)
    {
        WWW www = new WWW("http://google.com");
        Debug.Log("request to google");
        yield return www;
        bool failed = www.error != null;
        www.Dispose();
        if (failed)
        {
            action(false);
        }
        else
        {
            action(true);
        }
    }

    /// <summary>
    /// While a bundle loads, the bar follows its progress. While the AR view is open, releasing the
    /// first mouse button hides the selected-item panel and brings back the calibration canvas.
    /// With Unity's default touch-to-mouse emulation, a lifted first touch counts as that release.
    /// </summary>
    private void Update()
    {
        if (bundleLoadStarted)
        {
            loadingProgress.fillAmount = bundleWWW.progress;
        }
        if (isUiOpened && Input.GetMouseButtonUp(0))
        {
            itemselected.SetActive(false);
            if (!calibPlaneCanvas.activeSelf)
            {
                calibPlaneCanvas.SetActive(true);
            }
        }
    }
    #endregion
    #endregion
}
