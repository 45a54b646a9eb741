// The main scene, built in code the way a scene load does: every object is made while the engine is
// loading, its fields are set, then the scene wakes. Prefabs stay under the inactive "Prefabs" root.
// Art is a blank placeholder.
using System;
using System.Linq;
using GoogleARCore;
using GoogleARCore.Examples.HelloAR;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the scene by creating objects with New and its helpers, wiring button clicks as
/// persistent calls and assigning controller fields by hand. Build first resets the engine and the
/// phone's simulated state. It then makes the AR objects, the UI under a Canvas, the prefabs and
/// the controllers' remaining fields, and ends with Engine.EndLoad. Whether a new object gets a
/// RectTransform depends on its parent at the moment it is made, so a UI root gets one before its
/// children are created.
/// </summary>
public static class Scene
{
    /// <summary>An object under parent; under a UI object it is a UI object too.</summary>
    public static GameObject New(string name, GameObject parent, bool active = true)
    {
        // Anything made below a RectTransform, such as everything under Canvas, gets a
        // RectTransform; under a plain Transform or at the root it keeps a plain Transform.
        GameObject go = parent != null && parent.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Passing false keeps the local position, rotation and scale the object was made with,
        // instead of preserving its world placement.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // The object's own flag is set here; an inactive parent still hides an active child.
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        Text t = New(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Button(string name, GameObject parent, Component target = null, string method = null, string argument = null)
    {
        Button b = New(name, parent).AddComponent<Button>();
        // A button made without a target has no click listener; with one, a click calls the named
        // method with the optional text argument.
        if (target != null) b.onClick.AddPersistentCall(target, method, argument);
        return b;
    }

    static GameObject Box(string name, GameObject parent, Material material, bool collider = false)
    {
        GameObject go = New(name, parent);
        // The two vertices span 0.1 by 0.02 by 0.1 units, from a corner at floor height to one
        // 0.02 above it; the mesh has no triangles.
        go.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(-0.05f, 0, -0.05f), new Vector3(0.05f, 0.02f, 0.05f) } };
        go.AddComponent<MeshRenderer>().material = material;
        // Only boxes asked for one get a collider.
        if (collider) go.AddComponent<BoxCollider>();
        return go;
    }

    /// <summary>Builds and wakes the main scene. apiUrl is RequestMaker.mainURL; dataFolder is the phone's storage.</summary>
    public static void Build(string apiUrl, string dataFolder)
    {
        Engine.Reset();
        // Everything made from here until EndLoad belongs to the loading scene.
        Engine.loading = true;
        Application.dataFolder = dataFolder;
        Uri api = new Uri(apiUrl);
        // The connectivity probe's outside address is answered by the catalogue server on this machine.
        WWW.hosts["google.com"] = api.GetLeftPart(UriPartial.Authority);
        // The phone's settings at start: network up, microphone allowed, AR tracking.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The list is replaced, so a rebuild drops permissions granted earlier.
        Application.authorizations = new System.Collections.Generic.List<UserAuthorization> { UserAuthorization.Microphone };
        Session.Status = SessionStatus.Tracking;
        // Clearing first keeps a rebuild from adding the three planes twice.
        Session.planes.Clear();
        // The three planes make a room: the floor at the origin facing up, a ceiling 2.5 above it
        // turned over, and a wall 3 ahead turned upright.
        Session.planes.Add(new DetectedPlane(new Pose(Vector3.zero, Quaternion.identity), DetectedPlaneType.HorizontalUpwardFacing));
        Session.planes.Add(new DetectedPlane(new Pose(new Vector3(0, 2.5f, 0), Quaternion.Euler(180, 0, 0)), DetectedPlaneType.HorizontalDownwardFacing));
        Session.planes.Add(new DetectedPlane(new Pose(new Vector3(0, 0, 3), Quaternion.Euler(-90, 0, 0)), DetectedPlaneType.Vertical));

        // Shaders are looked up by name; the diffuse one is shared by the detected-plane material
        // and ARController.normShader.
        Shader standard = Shader.Find("Standard"), normShader = Shader.Find("ARCore/DiffuseWithLightEstimation");
        Material plain = new Material(standard) { name = "plain" };

        // ---- the AR camera, the room's planes and the measuring objects ----
        GameObject arCamera = New("ARCamera", null);
        // The MainCamera tag is what lets Camera.main, which the pose command moves, find this
        // camera.
        arCamera.tag = "MainCamera";
        Camera camera = arCamera.AddComponent<Camera>();
        // The phone starts 1.5 above the floor, pitched 30 degrees down.
        arCamera.transform.position = new Vector3(0, 1.5f, 0);
        arCamera.transform.rotation = Quaternion.Euler(30, 0, 0);

        GameObject calibPlane = New("CalibPlane", null);
        GameObject calibQuad = New("CalibQuad", calibPlane);
        GameObject detectedPlanes = New("DetectedPlanes", null);
        // One material with a blank 8 by 8 texture serves both the floor plane here and
        // ar.detPlaneText.
        Material detPlaneText = new Material(normShader) { name = "DetectedPlane", mainTexture = new Texture2D(8, 8) };
        New("FloorPlane", detectedPlanes).AddComponent<MeshRenderer>().material = detPlaneText;
        GameObject measures = New("Measures", null);
        GameObject surfaces = New("Surfaces", null);
        GameObject cursorPlane = Box("CursorPlane", null, plain);
        GameObject cursorPin = New("CursorPin", null);
        // The pin's head starts with its renderer off, so show reports it as hidden.
        Box("PinHead", cursorPin, plain).GetComponent<MeshRenderer>().enabled = false;
        GameObject snapCursor = New("SnapCursor", null);

        GameObject surfaceTemplate = New("planeForSurface", null);
        // The template carries a tag equal to its own name, a PolygonTester, an area label and a
        // camera that starts inactive.
        surfaceTemplate.tag = "planeForSurface";
        PolygonTester polygonTester = surfaceTemplate.AddComponent<PolygonTester>();
        New("AreaText", surfaceTemplate).AddComponent<TextMesh>();
        New("Camera", surfaceTemplate, false).AddComponent<Camera>();

        // ---- the UI ----
        GameObject canvas = New("Canvas", null);
        // The RectTransform is added before any child is made, so New gives every object under the
        // canvas a RectTransform too.
        canvas.AddComponent<RectTransform>();
        // This one Animator on the canvas becomes both ui.menuAnim and screenshot.anim.
        Animator menuAnim = canvas.AddComponent<Animator>();
        GameObject objPos = New("objPos", canvas);
        // objPos sits at the screen's centre in pixels, so a 1080 by 1920 screen puts it at (540,
        // 960, 0).
        objPos.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

        // Each controller lives on its own root object outside the canvas, so it keeps a plain
        // Transform.
        UIController ui = New("UIController", null).AddComponent<UIController>();
        RequestMaker requestMaker = New("RequestMaker", null).AddComponent<RequestMaker>();
        Favourites favourites = New("Favourites", null).AddComponent<Favourites>();
        ARController ar = New("ARController", null).AddComponent<ARController>();
        HelloARController hello = New("HelloARController", null).AddComponent<HelloARController>();
        Screenshot screenshot = New("Screenshot", null).AddComponent<Screenshot>();
        ScreenRecordingManager recording = New("ScreenRecordingManager", null).AddComponent<ScreenRecordingManager>();
        GameObject rotationObject = New("ObjectRotation", null);
        ObjectRotation rotation = rotationObject.AddComponent<ObjectRotation>();
        New("EventSystem", null).AddComponent<EventSystem>();

        GameObject banners = New("banners", canvas);
        // Banner i fills slot i of both arrays: its picture and its Name label.
        requestMaker.bannerImages = new RawImage[3];
        requestMaker.bannerTextAreas = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject banner = New("Banner" + i, banners);
            requestMaker.bannerImages[i] = banner.AddComponent<RawImage>();
            banner.AddComponent<Button>();
            requestMaker.bannerTextAreas[i] = Label("Name", banner);
        }
        ui.banners = banners;
        ui.catBrand = New("catBrand", canvas).AddComponent<Image>();
        // The tab labels double as buttons: texts[0] opens the categories and texts[1] the brands.
        ui.texts = new[] { Label("CatsTab", ui.catBrand.gameObject, "Categories"), Label("BrandsTab", ui.catBrand.gameObject, "Brands") };
        ui.texts[0].gameObject.AddComponent<Button>().onClick.AddPersistentCall(ui, "ShowCategories", null);
        ui.texts[1].gameObject.AddComponent<Button>().onClick.AddPersistentCall(ui, "ShowBrands", null);
        ui.txts = new[] { new Sprite { name = "cats" }, new Sprite { name = "brands" } };
        // The categories list is open at start; brands, subcategories and the item list start
        // hidden.
        ui.cats = New("cats", canvas);
        ui.CatContent = New("CatContent", ui.cats);
        ui.brands = New("brands", canvas, false);
        ui.BrandContent = New("BrandContent", ui.brands);
        ui.subcats = New("subcats", canvas, false);
        ui.SubcatContent = New("SubcatContent", ui.subcats);
        ui.choose = New("choose", canvas, false);
        ui.ItemContent = New("ItemContent", ui.choose);
        // The brand filter button is created with its listener, then hidden until it is needed.
        ui.brandFilterButton = Button("brandFilterButton", ui.choose, ui, "OpenBrandFilter").gameObject;
        ui.brandFilterButton.SetActive(false);
        ui.brandFilterText = Label("Text", ui.brandFilterButton);
        ui.brandFilterWindow = New("brandFilterWindow", canvas, false);
        // The filter entries are filled while the window is closed, so their list stays active.
        ui.brandFilterContainer = New("brandFilterContainer", ui.choose);
        ui.moveup = Button("moveup", canvas, ui, "MoveUp").gameObject;
        ui.moveup.SetActive(false);
        ui.back = Button("back", canvas, ui, "Back").gameObject;
        ui.back.SetActive(false);
        // UIController and RequestMaker share this one pending panel, so either can show or hide
        // it.
        ui.pending = requestMaker.pending = New("pending", canvas, false);
        requestMaker.pendingItem = New("pendingItem", canvas, false);
        ui.bottom = New("bottom", canvas);
        // Each bottom-bar button calls a UIController method with no argument.
        Button("MenuButton", ui.bottom, ui, "OpenCloseMenu");
        Button("InfoButton", ui.bottom, ui, "OpenCloseInfo");
        Button("FavsButton", ui.bottom, ui, "OpenFavs");
        Button("HelpButton", ui.bottom, ui, "helpOpen");
        Button("AboutButton", ui.bottom, ui, "aboutOpen");
        Button("PartnershipButton", ui.bottom, ui, "partnershipOpen");
        favourites.favContainer = New("favContainer", canvas);
        ui.networkWarningBanner = New("networkWarningBanner", canvas, false);
        Label("Text", ui.networkWarningBanner, "No connection");
        // In the warning banner, Retry calls checkNetworkAvailability and Close calls
        // checkNetwork.
        Button("Retry", ui.networkWarningBanner, ui, "checkNetworkAvailability");
        Button("Close", ui.networkWarningBanner, ui, "checkNetwork");
        // Three help pages, numbered from 1 in their text, are added to ui.helps, and then every
        // entry in that list is hidden.
        for (int i = 0; i < 3; i++) ui.helps.Add(Label("Help" + i, canvas, "Help page " + (i + 1)).gameObject);
        foreach (GameObject help in ui.helps) help.SetActive(false);
        ui.about = Label("about", canvas, "About").gameObject;
        ui.partnership = Label("partnership", canvas, "Partnership").gameObject;
        ui.menuForAbout = Button("menuForAbout", canvas, ui, "aboutPartnershipClose").gameObject;
        // Label and Button make active objects, so these three panels are switched off after they
        // are made.
        ui.about.SetActive(false);
        ui.partnership.SetActive(false);
        ui.menuForAbout.SetActive(false);

        GameObject info = New("ItemInfo", canvas);
        // The item details are a scroll view holding one label per detail, a container for colour
        // swatches and the Add and Buy buttons.
        ui.sRect = info.AddComponent<ScrollRect>();
        ui.dName = Label("dName", info);
        ui.dBrandSubName = Label("dBrandSubName", info);
        ui.dDescription = Label("dDescription", info);
        ui.dProductID = Label("dProductID", info);
        ui.dProductPrice = Label("dProductPrice", info);
        ui.dSizes = Label("dSizes", info);
        ui.dColors = Label("dColors", info);
        ui.colCont = New("colCont", info).transform;
        ui.addButton = Button("Add", info, ui, "Add");
        Button("Buy", info, ui, "Buy");

        // One itemselected panel is shared by UIController and ARController.
        ui.itemselected = ar.itemselected = New("itemselected", canvas, false);
        // Both buttons on the panel carry the "button" tag.
        Button("Info", ui.itemselected, ui, "showiteminfobutton").tag = "button";
        Button("Delete", ui.itemselected, ui, "deleteselected").tag = "button";

        ui.ARUI = New("ARUI", canvas, false);
        ui.placeItem = New("placeItem", ui.ARUI, false);
        // Placing calls into HelloARController, and starting calls into ARController.
        Button("PlaceButton", ui.placeItem, hello, "SpawnARObject");
        Button("StartButton", ui.placeItem, ar, "StartClicked");
        ui.loadingP = New("loadingP", ui.ARUI, false);
        ui.loadingProgress = New("loadingProgress", ui.loadingP).AddComponent<Image>();
        // Loading progress starts empty, so show reports fill 0.00 until it grows.
        ui.loadingProgress.fillAmount = 0;
        ui.arScrollBtn = New("arScrollBtn", ui.ARUI).AddComponent<Image>();
        // The scroll button passes "-1" to OpenScrollAR.
        ui.arScrollBtn.gameObject.AddComponent<Button>().onClick.AddPersistentCall(ui, "OpenScrollAR", "-1");
        ui.sOpened = new Sprite { name = "opened" };
        ui.sClosed = new Sprite { name = "closed" };
        ui.ARItemsContent = New("ARItemsContent", ui.ARUI);
        ui.shotButton = Button("shotButton", ui.ARUI, screenshot, "TakeAShot").gameObject;
        ui.shotButton.SetActive(false);
        ui.reposition = New("reposition", ui.ARUI, false);
        // The delete button sits under placeItem, so it shows only while that panel does.
        ui.delete = Button("delete", ui.placeItem, ui, "DeleteItem").gameObject;
        ui.addMore = New("addMore", ui.ARUI, false);
        ui.metrOn = New("metrOn", ui.ARUI, false);
        // Of the two laminate markers, LaminateOff shows at start and LaminateOn is hidden.
        New("LaminateOn", ui.metrOn, false);
        New("LaminateOff", ui.metrOn);
        GameObject measureUI = New("MeasureUI", canvas);
        hello.anim = measureUI.AddComponent<Animator>();
        // The measure button passes "true" to changeSurfacePoint.
        Button("MeasureButton", measureUI, hello, "changeSurfacePoint", "true");
        Button("PointButton", measureUI, hello, "rull");
        Button("UndoButton", measureUI, hello, "DeleteLine");
        Button("RemoveAll", measureUI, ui, "removeAll");
        hello.txtArea = Label("txtArea", measureUI);
        hello.angelText = Label("angelText", measureUI);
        hello.buttonSp = new RawImage[2];
        for (int i = 0; i < 2; i++)
        {
            // Each snap button runs three calls: the plane flag, its angle of 15 or 45, and the
            // colour change for its own index, 0 for Snap15 and 1 for Snap45, which is also its
            // slot in hello.buttonSp.
            Button snap = Button(i == 0 ? "Snap15" : "Snap45", measureUI, hello, "planeBoolChange", "true");
            snap.onClick.AddPersistentCall(hello, "angelOfLine", i == 0 ? "15" : "45");
            snap.onClick.AddPersistentCall(hello, "buttonColorChange", i.ToString());
            hello.buttonSp[i] = snap.gameObject.AddComponent<RawImage>();
        }
        ui.calibPlaneCanvas = New("calibPlaneCanvas", canvas, false);
        ui.infoFloor = Label("infoFloor", canvas, "Point the phone at the floor").gameObject;
        ui.infoWall = Label("infoWall", canvas, "Point the phone at a wall").gameObject;
        ui.infoCeiling = Label("infoCeiling", canvas, "Point the phone at the ceiling").gameObject;
        ui.infoCheck = New("infoCheck", canvas);
        GameObject scanIcon = New("scanIcon", canvas);
        hello.floor = Label("floorHint", canvas, "Floor only").gameObject;
        // Labels are made active, so the three hints, the scan icon and the floor hint are
        // switched off together here.
        foreach (GameObject hint in new[] { ui.infoFloor, ui.infoWall, ui.infoCeiling, scanIcon, hello.floor }) hint.SetActive(false);

        GameObject afterShot = New("UI_AfterScreenShot", canvas, false);
        screenshot.imageAfterScreenShot = New("imageAfterScreenShot", afterShot).AddComponent<RawImage>();
        Button("Save", afterShot, screenshot, "SaveAfterScreeShot");
        Button("Share", afterShot, screenshot, "Share");
        Button("Discard", afterShot, screenshot, "Discard");
        screenshot.UI_AfterScreenShot = afterShot;
        // The screenshot component is given the bottom bar and the AR panel as its UI objects.
        screenshot.uiGameobject = new[] { ui.bottom, ui.ARUI };
        screenshot.anim = menuAnim;

        recording.Video_Capturing_Elements = New("Video_Capturing_Elements", canvas, false);
        recording.capturing_timer_text = Label("capturing_timer_text", recording.Video_Capturing_Elements);
        recording.UI = ui.bottom;
        recording.other_elements = New("other_elements", canvas);
        recording.MainMenuButton = New("MainMenuButton", canvas);
        // The play button calls Record and the stop button calls StopRecord.
        Button play = Button("VideoPlayButton", canvas, recording, "Record"), stop = Button("VideoStopButton", canvas, recording, "StopRecord");
        // While recording only the timer's panel shows; stopping puts the rest back.
        foreach (GameObject part in new[] { recording.Video_Capturing_Elements, recording.UI, recording.other_elements, recording.MainMenuButton })
        {
            // The show and hide calls target GameObject.SetActive directly, with the flag given as
            // text, and are added after the Record and StopRecord listeners.
            bool timer = part == recording.Video_Capturing_Elements;
            play.onClick.AddPersistentCall(part, "SetActive", timer ? "true" : "false");
            stop.onClick.AddPersistentCall(part, "SetActive", timer ? "false" : "true");
        }
        recording.VideoPlayButton = play.gameObject;
        recording.VideoStopButton = stop.gameObject;
        // Only the play button shows at start.
        recording.VideoStopButton.SetActive(false);
        // Recording is capped at one minute.
        recording.Record_Max_Time_minutes = 1;

        // ---- prefabs ----
        GameObject prefabs = New("Prefabs", null, false);
        // Resources is pointed at this root's transform.
        Resources.folder = prefabs.transform;
        GameObject listEntry = New("ListEntry", prefabs);
        // Prefabs has a plain Transform, so a UI template gets its RectTransform here, before its
        // children, so they become UI objects as well.
        listEntry.AddComponent<RectTransform>();
        listEntry.AddComponent<Button>();
        Label("Text", listEntry);
        // One list entry template serves as the category, subcategory, brand and brand-filter
        // item.
        ui.CatItemPref = ui.SubcatItemPref = ui.BrandItemPref = ui.brandFilterItem = listEntry;
        GameObject cell = New("ItemPref", prefabs);
        cell.AddComponent<RectTransform>();
        Label("Name", cell);
        Label("Price", cell);
        GameObject pic = New("Pic", cell);
        pic.AddComponent<RawImage>();
        pic.AddComponent<Button>();
        // Each item cell's picture is a RawImage button with its own Animator.
        pic.AddComponent<Animator>();
        ui.ItemPref = cell;
        GameObject favButton = New("FavButton", prefabs);
        favButton.AddComponent<RawImage>();
        favButton.AddComponent<Button>();
        // A favourite is a picture button with a Close button inside it.
        Button("Close", favButton);
        favourites.favPref = favButton;
        GameObject arItem = New("ARItem", prefabs);
        arItem.AddComponent<RawImage>();
        arItem.AddComponent<Button>();
        ui.arItemPref = arItem;
        GameObject swatch = New("ColorSwatch", prefabs);
        swatch.AddComponent<RawImage>();
        swatch.AddComponent<Button>();
        ui.col = swatch;

        Material pointMaterial = new Material(standard) { name = "firstPoint" };
        // The measuring point is a box with a collider whose Animator starts disabled.
        GameObject point = Box("pointmas", prefabs, plain, true);
        point.AddComponent<Animator>().enabled = false;
        GameObject line = New("line", prefabs);
        line.AddComponent<LineRenderer>().material = new Material(standard) { name = "line" };
        GameObject dotted = New("dottedline", prefabs);
        // The dotted line uses a material made from the Dotted shader.
        dotted.AddComponent<LineRenderer>().material = new Material(Shader.Find("Dotted")) { name = "dotted" };
        GameObject lengthText = New("LengthText", prefabs);
        lengthText.AddComponent<TextMesh>();
        ar.planePrefab = Box("BasePlane", prefabs, plain);
        ar.planeRot = Box("RotationMarker", prefabs, plain);
        // RotationMarker switches off its own flag as well, not only its root's.
        ar.planeRot.SetActive(false);

        GameObject shadow = New("ShadowPrejector", prefabs);
        ShadowProjector shadowProjector = shadow.AddComponent<ShadowProjector>();
        GameObject projectorObject = New("Projector", shadow);
        Projector projector = projectorObject.AddComponent<Projector>();
        // The projector draws with the shadow material. Each of the three parts below is then
        // stored in the first non-public instance field of ShadowProjector whose type is exactly
        // the part's type, and a part with no such field throws.
        projector.material = new Material(Shader.Find("DynamicShadowProjector/Shadow")) { name = "shadow" };
        // Its fields are private [SerializeField] ones, set here as the scene file sets them.
        foreach (Component part in new Component[] { projector, projectorObject.AddComponent<DynamicShadowProjector.ShadowTextureRenderer>(), projectorObject.AddComponent<DynamicShadowProjector.DrawTargetObject>() })
            typeof(ShadowProjector).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).First(f => f.FieldType == part.GetType()).SetValue(shadowProjector, part);

        // ---- the controllers' fields ----
        requestMaker.mainURL = apiUrl;
        ui.menuAnim = menuAnim;

        // The AR camera serves as both the player and the normal camera.
        ar.player = arCamera;
        ar.normalCamera = arCamera;
        ar.CalibPlaneChild = calibPlane;
        ar.CalibPlaneQuad = calibQuad;
        ar.detPlaneCh = detectedPlanes;
        // ARController and HelloARController share one scan icon.
        ar.scanIcon = hello.scanIcon = scanIcon;
        ar.detPlaneText = detPlaneText;
        // Transparent objects get a material made from the Transparent shader, and laminate uses
        // the Laminate shader.
        ar.transMat = new Material(Shader.Find("Transparent")) { name = "transparent" };
        ar.lamShader = Shader.Find("Laminate");
        ar.normShader = normShader;

        hello.FirstPersonCamera = camera;
        hello.objPos = objPos;
        // The point prefab is an empty object under the prefabs root.
        hello.AndyPointPrefab = New("AndyPoint", prefabs);
        hello.rullObj = point;
        hello.lineRenderer = line.GetComponent<LineRenderer>();
        hello.dottedLineRenderer = dotted.GetComponent<LineRenderer>();
        hello.mat = pointMaterial;
        hello.allObj = measures.transform;
        hello.surfaceMatPrefab = surfaceTemplate;
        // plane and planeClon both start as the same cursor box.
        hello.plane = hello.planeClon = cursorPlane;
        hello.pin = cursorPin;
        hello.secondPlane = snapCursor;
        hello.text3DForSize = lengthText;
        hello.newPlaneParent = surfaces;
        hello.shadowMask = Shader.Find("ShadowMask");

        // The rotation script is given the object it sits on.
        rotation.can = rotationObject;

        // Last, so that gestures are read after the scripts have seen the frame's touches.
        New("EasyTouch", null).AddComponent<EasyTouch>();
        // Pairs with loading being switched on at the top of Build.
        Engine.EndLoad();
    }
}
