/*
 * Places items in an ARCore scene and drives the calibration plane shown before placement. Before
 * StartClicked sets isStarted, Update tilts CalibPlaneChild to follow the player's pitch for the
 * surface picked with ChooseSurface. cloneItem spawns a copy of currentItem, tags it, adds
 * EasyTouch quick components and subscribes this controller's gesture handlers. Those handlers
 * hide and restore calibration and measurement visuals, and a double tap on a surface plane hides
 * overlays, takes a screenshot, then restores them once Screenshot reports the shot done.
 * removeAll empties the measurement collections held by HelloARController and destroys placed
 * items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GoogleARCore;
using System;
using HedgehogTeam.EasyTouch;

public partial class ARController : MonoBehaviour
{
    /// <summary>
    /// Chosen by ChooseSurface, it decides the calibration tilt in Update, swipeaxis in StartSLAM,
    /// and the twist axis and drag handler of placed items. None is the default and matches no case
    /// in Update or StartSLAM, so those leave their state untouched; placement treats None like
    /// Floor for twisting and dragging.
    /// </summary>
    public enum Surface
    {
        None,
        Floor,
        Wall,
        Ceiling
    }

    public GameObject player;
    public List<GameObject> myGameObjects;
    public static GameObject selecteditem;
    public GameObject planePrefab;
    public GameObject normalCamera;
    
    public GameObject itemselected;
    QuickSwipe selected;
    /// <summary>
    /// Set by On_DoubleTap to the tapped item or wall object just before the selection panel opens;
    /// static, so it is shared by all instances.
    /// </summary>
    public static GameObject selectedgameobject;
    public Surface currentSurface = Surface.None;
    /// <summary>
    /// Set by StartSLAM from currentSurface: 1 for floor and ceiling, 0 for wall. In this class it
    /// is only logged.
    /// </summary>
    int swipeaxis;
    public GameObject CalibPlaneChild;
    public GameObject CalibPlaneQuad;
    public GameObject currentItem;
    public Vector3 currentInitScale;
    Quaternion floorOrientation;
    public bool isStarted = false;
    /// <summary>
    /// StartSLAM multiplies currentInitScale by _scaleFactor; at 1 the item keeps its initial
    /// scale.
    /// </summary>
    public float _scaleFactor = 1f, _scaleFactorWidth = 100, _scaleFactorHeight = 100, _scaleFactorDepth = 100;
    bool first = true;
    private List<Material> ourMat = new List<Material>();
    private bool rotPlane = true;
    /// <summary>
    /// Cleared by StartClicked when it hides the detected planes without boolForLam.
    /// </summary>
    public bool planeGetner = true;
    /// <summary>
    /// Awake overwrites the backing field, so the last ARController to wake is the one returned.
    /// </summary>
    public static ARController Instance
    {
        get { return instance; }
    }
    private static ARController instance;

    private void Awake()
    {
        instance = this;
        // While false, Update keeps aligning the calibration plane to the player's pitch.
        isStarted = false;
    }
    // Start is called before the first frame update
    public void Start()
    {
        // Stops the device screen from dimming or locking during the session.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// Set true by On_DoubleTap when a surface plane is double-tapped.
    /// </summary>
    public bool doubleTap;
    
    /// <summary>
    /// Projects all eight corners of a world box to screen space and returns the rectangle
    /// enclosing them. The box starts at zero size on the projected center so each Encapsulate can
    /// only grow it; the projected depth also grows but is dropped when the Rect is built from x
    /// and y.
    /// </summary>
    Rect WorldBoundsToScreen(Camera cam, Bounds bounds)
    {
        var center = bounds.center;
        var ext = bounds.extents;
        var worldBounds = new Bounds(cam.WorldToScreenPoint(center), Vector3.zero);
        worldBounds.Encapsulate(cam.WorldToScreenPoint(center + new Vector3(ext.x, ext.y, ext.z)));
        worldBounds.Encapsulate(cam.WorldToScreenPoint(center + new Vector3(ext.x, ext.y, -ext.z)));
        worldBounds.Encapsulate(cam.WorldToScreenPoint(center + new Vector3(ext.x, -ext.y, ext.z)));
        worldBounds.Encapsulate(cam.WorldToScreenPoint(center + new Vector3(ext.x, -ext.y, -ext.z)));
        worldBounds.Encapsulate(cam.WorldToScreenPoint(center + new Vector3(-ext.x, ext.y, ext.z)));
        worldBounds.Encapsulate(cam.WorldToScreenPoint(center + new Vector3(-ext.x, ext.y, -ext.z)));
        worldBounds.Encapsulate(cam.WorldToScreenPoint(center + new Vector3(-ext.x, -ext.y, ext.z)));
        worldBounds.Encapsulate(cam.WorldToScreenPoint(center + new Vector3(-ext.x, -ext.y, -ext.z)));

        return Rect.MinMaxRect(worldBounds.min.x, worldBounds.min.y, worldBounds.max.x, worldBounds.max.y);
    }
    /// <summary>
    /// EasyTouch double-tap handler, subscribed during placement. Items and walls open the
    /// selection panel; a surface plane starts a screenshot of that plane alone, with every other
    /// overlay hidden and the plane's own Camera child switched on, and cameraActChange undoes this
    /// after the shot.
    /// </summary>
    public void On_DoubleTap(Gesture gesture)
    {
        // Taps that hit no object are ignored.
        if (gesture.pickedObject != null)
        {
            if(gesture.pickedObject.tag=="item" || gesture.pickedObject.tag == "wall")
            {
                selectedgameobject = gesture.pickedObject;
                showItemSelected();
            }
            else if(gesture.pickedObject.tag=="planeForSurface")
            {
                // Every active surface plane's renderer is switched off, including the tapped one.
                GameObject[] surfacePlanes = GameObject.FindGameObjectsWithTag("planeForSurface");
                foreach (var item in surfacePlanes)
                {
                    if (item.GetComponent<MeshRenderer>())
                    {
                        item.GetComponent<MeshRenderer>().enabled = false;
                    }
                }
                foreach (GameObject item in GoogleARCore.Examples.HelloAR.HelloARController.instance.planeForarea)
                {
                    item.SetActive(false);
                }

                // Reactivated in case the loop above switched it off as one of planeForarea; its
                // Camera child only renders under an active parent.
                gesture.pickedObject.SetActive(true);
                var allitems = GameObject.FindGameObjectsWithTag("itemparent");
                foreach (var item in allitems)
                {
                    // Hides the first child of every placed item; cameraActChange shows the same
                    // child again.
                    item.transform.GetChild(0).gameObject.SetActive(false);
                }
                for (int i = 0; i < detPlaneCh.transform.childCount; i++)
                {
                    detPlaneCh.transform.GetChild(i).gameObject.SetActive(false);
                }
                doubleTap = true;
                // The tapped plane needs a child named Camera, otherwise Find returns null and
                // this line throws.
                gesture.pickedObject.transform.Find("Camera").gameObject.SetActive(true);
                GoogleARCore.Examples.HelloAR.HelloARController.instance.plane.SetActive(false);
                Screenshot.instance.TakeAShot();
                // Runs after TakeAShot so the coroutine can wait for that shot's completion flag.
                StartCoroutine(cameraActChange(gesture.pickedObject));
            }
        }
        
    }
    /// <summary>
    /// Everything hidden by On_DoubleTap is switched back on, whatever state it was in before.
    /// </summary>
    public IEnumerator cameraActChange(GameObject tappedPlane)
    {
        // Checked once per frame until Screenshot reports a finished shot, so the hidden state
        // lasts that long.
        yield return new WaitUntil(() => Screenshot.instance.screenShot);

        foreach (GameObject item in GoogleARCore.Examples.HelloAR.HelloARController.instance.planeForarea)
        {
            {
                item.SetActive(true);
            }
        }

        // FindGameObjectsWithTag only finds active objects, so surface planes that are still
        // inactive here get no renderer back.
        GameObject[] surfacePlanes = GameObject.FindGameObjectsWithTag("planeForSurface");
        foreach (var item in surfacePlanes)
        {
            if (item.GetComponent<MeshRenderer>())
            {
                item.GetComponent<MeshRenderer>().enabled = true;
            }
        }
        var allitems = GameObject.FindGameObjectsWithTag("itemparent");
        foreach (var item in allitems)
        {
            item.transform.GetChild(0).gameObject.SetActive(true);
        }

        // Reset so the next double tap waits for its own shot instead of finishing at once.
        Screenshot.instance.screenShot = false;

        // Only the tapped plane's Camera is turned off again.
        tappedPlane.transform.Find("Camera").gameObject.SetActive(false);
        for (int i = 0; i < detPlaneCh.transform.childCount; i++)
        {
            detPlaneCh.transform.GetChild(i).gameObject.SetActive(true);
        }
        GoogleARCore.Examples.HelloAR.HelloARController.instance.plane.SetActive(true);
    }
    void On_Twist(Gesture gesture)
    {
        
    }
    void On_TwistEnd(Gesture gesture)
    {

    }
    /// <summary>
    /// Drag handler for non-wall items. On the first drag event it hides the calibration plane and,
    /// by the dragged object's name, hides that surface plane's line children or the measurement
    /// label; On_DragEnd shows the calibration plane again. Because CalibPlaneChild is switched off
    /// at once, later events of the same drag skip the whole block.
    /// </summary>
    public void On_Drag(Gesture gesture)
    {
       
        if (CalibPlaneChild.activeSelf)
        {
            CalibPlaneChild.SetActive(false);
            Debug.Log("<color=red>" + gesture.pickedObject.name + "</color>");
            // Matches on name, not tag: any object whose name contains planeForSurface.
            if (gesture.pickedObject.name.Contains("planeForSurface"))
            {
                
                Debug.Log("<color=red>" + gesture.pickedObject.name + "</color>");
                for (int i = 0; i < gesture.pickedObject.transform.childCount; i++)
                {
                    if (gesture.pickedObject.transform.GetChild(i).name.Contains("line"))
                    {
                        gesture.pickedObject.transform.GetChild(i).gameObject.SetActive(false);
                        Debug.LogError("nhgui");
                    }
                }
            }
            else if (gesture.pickedObject.name.Contains("pointmas"))
            {
                
                 // Hides the 3D text of the lineUpdate singleton; On_DragEnd shows the text of
                 // every rull point again.
                 lineUpdate.instance.txt3D.SetActive(false);
                
                
              
            }

        }
        
    }
    
    /// <summary>
    /// Subscribed for floor and wall items alike. It reshows the calibration plane, then after
    /// dragging a measurement point sets txt and shows txt3D on each rull point that has a
    /// lineUpdate.
    /// </summary>
    public void On_DragEnd(Gesture gesture)
    {
       
            CalibPlaneChild.SetActive(true);
        if (gesture.pickedObject.name.Contains("pointmas"))
        {
            for (int i = 0; i < GoogleARCore.Examples.HelloAR.HelloARController.instance.rullPoint.Count; i++)
            {
                if (GoogleARCore.Examples.HelloAR.HelloARController.instance.rullPoint[i].GetComponent<lineUpdate>())
                {
                    GoogleARCore.Examples.HelloAR.HelloARController.instance.rullPoint[i].GetComponent<lineUpdate>().txt = true;
                    GoogleARCore.Examples.HelloAR.HelloARController.instance.rullPoint[i].GetComponent<lineUpdate>().txt3D.SetActive(true);

                    
                }
            }
                Debug.Log("toxec");
            
        }

    }
    /// <summary>
    /// Opens the item panel and hides the calibration plane; Update closes the panel when a click
    /// lands on a selected UI object not tagged button.
    /// </summary>
    public void showItemSelected()
    {
        itemselected.SetActive(true);
        CalibPlaneChild.SetActive(false);
    }
    public void closeItemSelected()
    {
        itemselected.SetActive(false);
    }
    /// <summary>
    /// Placement entry point: the clone is made and set up by the coroutine below at pos and ang.
    /// </summary>
    public void cloneItem(Vector3 pos, Quaternion ang)
    {
       
       
        
        StartCoroutine(_WaitForDepthAndFindPlane(pos,ang));
    }
    public GameObject detPlaneCh;
    public GameObject clon;
    public GameObject scanIcon;
    public Material detPlaneText;
    public Material transMat;
    public Material itemPlaneMater;
    public GameObject planeRot;
    public Shader lamShader;
    public Shader normShader;
    
    /// <summary>
    /// Its only yield is the early exit, so all setup runs within the StartCoroutine call. It tags
    /// the clone itemparent and its collider object item, adds floor helpers when needed, then
    /// attaches EasyTouch quick components and subscribes the handlers.
    /// </summary>
    IEnumerator _WaitForDepthAndFindPlane(Vector3 pos,Quaternion ang)
    {
        GameObject clone = Instantiate(currentItem,pos,ang);
        clon = clone;
        Debug.Log("instantiated");
        if (clone == null)
            yield break;

       
            clone.SetActive(true);

            // Kept so removeAll can destroy it.
            myGameObjects.Add(clone);
        // On_DoubleTap and cameraActChange find placed items by this tag, while the tag on the
        // collider object below is what On_DoubleTap reacts to.
        clone.transform.tag = "itemparent";
        // The first Collider in the clone or its children becomes the interactive object; a clone
        // with no collider makes this line throw.
        GameObject item = clone.GetComponentInChildren<Collider>().gameObject;
        item.transform.tag = "item";
        if (currentSurface == Surface.Floor)
        {
            if (!UIController.Instance.boolForLam)
            {
                Debug.Log(447);
                // Floor helpers, used only without boolForLam: a plane and a rotation marker
                // parented to the collider object, both sized from the BoxCollider's x size.
                var plane = Instantiate(planePrefab, item.transform);

                var rotationMarker = Instantiate(planeRot, item.transform);
                // Lifted 0.01 in local y so it sits above the plane spawned under the same parent.
                rotationMarker.transform.localPosition += new Vector3(0, 0.01f, 0);
                rotationMarker.transform.tag = "planerot";

                // Square footprint from the collider width alone, with y scale 0: a collider 1.0
                // wide gives a plane 1.2 by 1.2.
                plane.transform.localScale = new Vector3(item.GetComponent<BoxCollider>().size.x + 0.2f, 0, item.GetComponent<BoxCollider>().size.x + 0.2f);

                item.AddComponent<ObjClick>();
            
                // The marker is one seventh of the collider width: a width of 0.7 gives 0.1 by
                // 0.1.
                rotationMarker.transform.localScale = new Vector3(item.GetComponent<BoxCollider>().size.x/7, 0, item.GetComponent<BoxCollider>().size.x/7);
            }
        }
        var easyTouchTap = item.AddComponent<QuickTap>();
        var quickDrag = item.AddComponent<QuickDrag>();
        // The tap component fires on double taps only.
        easyTouchTap.actionTriggering = QuickTap.ActionTriggering.Double_Tap;
        GoogleARCore.Examples.HelloAR.HelloARController.instance.animControl(false);
        // Each handler is removed before it is added, so repeated placements keep one subscription
        // per handler.
        EasyTouch.On_DoubleTap -= On_DoubleTap;
        EasyTouch.On_DoubleTap += On_DoubleTap;
        EasyTouch.On_Twist -= On_Twist;
        EasyTouch.On_Twist += On_Twist;
        EasyTouch.On_TwistEnd -= On_TwistEnd;
        EasyTouch.On_TwistEnd += On_TwistEnd;
        quickDrag.isOnTouch = true;
        quickDrag.isStopOncollisionEnter = true;
        quickDrag.is2Finger = false;
        quickDrag.sensibility = 0.1f;

        // Floor, ceiling and None twist about Y and drag through On_Drag; walls twist about Z,
        // drag through On_DragWall and get the wall tag. Both drag on the XZ axes.
        if (currentSurface != Surface.Wall)
        {
            
           quickDrag.axesAction = QuickBase.AffectedAxesAction.XZ;


            QuickTwist quickTwist = item.AddComponent<QuickTwist>();
            quickTwist.isGestureOnMe = true;
            quickTwist.enableSimpleAction = true;
            quickTwist.directAction = QuickBase.DirectAction.Rotate;
            quickTwist.axesAction = QuickBase.AffectedAxesAction.Y;
            quickTwist.resetPhysic = true;
            quickTwist.isMultiTouch = true;
            quickTwist.is2Finger = true;
            quickTwist.enabled = true;
            

            // If a wall item was placed earlier, On_DragWall stays subscribed too, and both
            // handlers then run on every drag.
            EasyTouch.On_Drag -= On_Drag;
            EasyTouch.On_Drag += On_Drag;

           Debug.Log(swipeaxis);
        }
        else
        {
           Debug.Log(swipeaxis);
            
            quickDrag.axesAction = QuickBase.AffectedAxesAction.XZ;


            QuickTwist quickTwist = item.AddComponent<QuickTwist>();
            quickTwist.isGestureOnMe = true;
            quickTwist.enableSimpleAction = true;
            quickTwist.directAction = QuickBase.DirectAction.Rotate;
            quickTwist.axesAction = QuickBase.AffectedAxesAction.Z;
            quickTwist.resetPhysic = true;
            quickTwist.isMultiTouch = true;
            quickTwist.is2Finger = true;
            quickTwist.enabled = true;

            EasyTouch.On_Drag -= On_DragWall;
            EasyTouch.On_Drag += On_DragWall;
            // Replaces the item tag set above; On_DoubleTap treats wall like item, so the object
            // stays selectable.
            item.transform.tag = "wall";
        }
        EasyTouch.On_DragEnd -= On_DragEnd;
        EasyTouch.On_DragEnd += On_DragEnd;
        Debug.Log("instantiated");
    }

    /// <summary>
    /// Shows the shot button and rescales the currentItem prefab itself, so every later clone
    /// inherits the size: an initial scale of (2,2,2) with factor 1.5 becomes (3,3,3). After a
    /// frame it sets swipeaxis from the surface.
    /// </summary>
    IEnumerator StartSLAM()
    {
        UIController.Instance.shotButton.SetActive(true);
        Vector3 sc = currentInitScale;
        currentItem.transform.localScale = new Vector3(sc.x * _scaleFactor, sc.y * _scaleFactor, sc.z * _scaleFactor);
        yield return new WaitForEndOfFrame();
        // None matches no case and leaves swipeaxis at its previous value.
        switch (currentSurface)
        {
            case Surface.Floor:
                swipeaxis = 1;
                break;
            case Surface.Wall:
                swipeaxis = 0;
                break;
            case Surface.Ceiling:
                swipeaxis = 1;
                break;
        }


        yield return new WaitForEndOfFrame();
    }
    /// <summary>
    /// Registers the normal camera with EasyTouch only while slot 0 is empty, so repeated calls add
    /// no duplicates.
    /// </summary>
    public void addCameraEasytouch()
    {
        
        if (EasyTouch.GetCamera(0) == null)
        {
            
            EasyTouch.AddCamera(normalCamera.GetComponentInChildren<Camera>(), false);
        }
    }
    void touch()
    {
       
    }

    /// <summary>
    /// Resets the scene: destroys all points, area planes, lines and labels of both measurement
    /// sets in HelloARController, clears their lists and counters, destroys line1, then every
    /// placed item, and finally gives the first detected plane back normShader and detPlaneText's
    /// texture.
    /// </summary>
    public void removeAll()
    {
      
        foreach (var item in GoogleARCore.Examples.HelloAR.HelloARController.instance.rullPoint)
        {
            // Each list is cleared after its loop, not changed inside it, since a foreach cannot
            // run over a list being modified.
            Destroy(item.gameObject);
        }
        GoogleARCore.Examples.HelloAR.HelloARController.instance.rullPoint.Clear();
        foreach (var item in GoogleARCore.Examples.HelloAR.HelloARController.instance.planeForarea)
        {
            Destroy(item.gameObject);
        }
        GoogleARCore.Examples.HelloAR.HelloARController.instance.planeForarea.Clear();
        foreach (var item in GoogleARCore.Examples.HelloAR.HelloARController.instance.lineGameobject)
        {
            Destroy(item.gameObject);
        }
        GoogleARCore.Examples.HelloAR.HelloARController.instance.lineGameobject.Clear();
        foreach (var item in GoogleARCore.Examples.HelloAR.HelloARController.instance.textGameobject)
        {
            Destroy(item.gameObject);
        }
        GoogleARCore.Examples.HelloAR.HelloARController.instance.textGameobject.Clear();
        GoogleARCore.Examples.HelloAR.HelloARController.instance.area.Clear();
        GoogleARCore.Examples.HelloAR.HelloARController.instance.areaNum.Clear();


        foreach (var item in GoogleARCore.Examples.HelloAR.HelloARController.instance.rullPoint2)
        {
            Destroy(item.gameObject);
        }
        GoogleARCore.Examples.HelloAR.HelloARController.instance.rullPoint2.Clear();
        foreach (var item in GoogleARCore.Examples.HelloAR.HelloARController.instance.lineGameobject2)
        {
            Destroy(item.gameObject);
        }
        GoogleARCore.Examples.HelloAR.HelloARController.instance.lineGameobject2.Clear();
        foreach (var item in GoogleARCore.Examples.HelloAR.HelloARController.instance.textGameobject2)
        {
            Destroy(item.gameObject);
        }
        GoogleARCore.Examples.HelloAR.HelloARController.instance.textGameobject2.Clear();
        GoogleARCore.Examples.HelloAR.HelloARController.instance.area2.Clear();
        GoogleARCore.Examples.HelloAR.HelloARController.instance.areaNum2.Clear();

        

        GoogleARCore.Examples.HelloAR.HelloARController.instance.numberArray = 0;
        GoogleARCore.Examples.HelloAR.HelloARController.instance.numberPoint = 0;
        GoogleARCore.Examples.HelloAR.HelloARController.instance.numberLine = 0;
        GoogleARCore.Examples.HelloAR.HelloARController.instance.areaNumberForText = 0;
        GoogleARCore.Examples.HelloAR.HelloARController.instance.txtArea.text = string.Empty;
        Destroy(GoogleARCore.Examples.HelloAR.HelloARController.instance.line1);
        GoogleARCore.Examples.HelloAR.HelloARController.instance.lineBool = true;


        foreach (var item in myGameObjects)
        {
            Destroy(item.gameObject);
        }
        myGameObjects.Clear();
        // Reverses detectPlaneTextChange(true) for the first detected plane.
        if (detPlaneCh.transform.childCount > 0 && detPlaneCh.transform.GetChild(0))
        {
            detPlaneCh.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.shader = normShader;
            detPlaneCh.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.mainTexture = detPlaneText.mainTexture;
        }

    }

    /// <summary>
    /// Starts placement (isStarted, StartSLAM); the planes stay as they are if there is no detected
    /// plane or the first one already uses lamShader.
    /// Otherwise, without boolForLam, it hides all detected planes and clears planeGetner. With
    /// boolForLam it textures the plane with the current item.
    /// </summary>
    public void StartClicked()
    {
        isStarted = true;
        StartCoroutine(StartSLAM());

        if (detPlaneCh.transform.childCount > 0)
        {
            if (detPlaneCh.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.shader != lamShader)
            {

                if (!UIController.Instance.boolForLam)
                {
                    
                        for (int i = 0; i < detPlaneCh.transform.childCount; i++)
                        {
                            detPlaneCh.transform.GetChild(i).gameObject.SetActive(false);
                        planeGetner = false;
                    }
                    // Material's implicit bool check: skipped when no detPlaneText is assigned.
                    if (detPlaneText)
                    {
                        detectPlaneTextChange(false);
                    }                   
                }
                else
                {
                    detectPlaneTextChange(true);
                }
            }
        }
    }
    /// <summary>
    /// Acts on the first detected plane only. With true it copies the texture of currentItem's
    /// first grandchild renderer, switches to lamShader and hides all projector planes. With false
    /// it restores detPlaneText's texture and normShader, reshowing projector planes only when the
    /// shader was not yet normShader.
    /// </summary>
    public void detectPlaneTextChange(bool b)
    {
        if (b)
        {
                // Follows currentItem, then child 0, then its child 0; the prefab needs that depth
                // with a MeshRenderer at the end.
                detPlaneCh.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.mainTexture = currentItem.transform.GetChild(0).transform.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture;
                detPlaneCh.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.shader = lamShader;
                
            var projectorPlanes = GameObject.FindGameObjectsWithTag("prajectorPlane");
            foreach (var item in projectorPlanes)
            {
                item.gameObject.SetActive(false);
            }
        }
        else
        {
            if (detPlaneCh.transform.childCount>0)
            {
                detPlaneCh.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.mainTexture = detPlaneText.mainTexture;
            }
            // Read before the shader is reset below, so projector planes come back only when
            // leaving another shader.
            if (detPlaneCh.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.shader != normShader)
            {
                var projectorPlanes = GameObject.FindGameObjectsWithTag("prajectorPlane");
                foreach (var item in projectorPlanes)
                {
                    item.gameObject.SetActive(true);
                }
            }
            if (detPlaneCh.transform.childCount>0)
            {
                detPlaneCh.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.shader = normShader;
            }
            
        }
    }
    
    /// <summary>
    /// Tilts the calibration quad about local x: 0 degrees for floor, 90 for wall, 180 for ceiling.
    /// None matches no case and changes nothing.
    /// </summary>
    public void ChooseSurface(Surface surface)
    {

        switch (surface)
        {
            case Surface.Floor:
                currentSurface = Surface.Floor;
                CalibPlaneQuad.transform.localEulerAngles = new Vector3(0, 0, 0);
                break;
            case Surface.Wall:
                currentSurface = Surface.Wall;
                CalibPlaneQuad.transform.localEulerAngles = new Vector3(90, 0, 0);
                break;
            case Surface.Ceiling:
                currentSurface = Surface.Ceiling;
                CalibPlaneQuad.transform.localEulerAngles = new Vector3(180, 0, 0);
                break;
        }
    }

    public bool selectItemButton;
    /// <summary>
    /// Each frame a click sets selectItemButton on a button or closes the item panel on any other
    /// selected UI object. Before start, the calibration plane also follows the player's pitch.
    /// </summary>
    private void Update()
    {
        // Depends on whatever the EventSystem has selected at click time; with nothing selected
        // the click is ignored.
        if (Input.GetMouseButtonDown(0) && EventSystem.current.currentSelectedGameObject)
        {
            if (EventSystem.current.currentSelectedGameObject.tag == "button")
            {
                selectItemButton = true;
            }
            else
            {
                if (itemselected.activeSelf)
                {
                    closeItemSelected();
                }
            }
        }
        if (!isStarted)
        {
            Quaternion playerRotation = player.transform.rotation;

            switch (currentSurface)
            {
                case Surface.Floor:
                    // Unity reports euler x in 0 to 360, and 0 to 90 runs from level to straight
                    // down. A pitch of 30 gives a plane rotation of 60, a pitch of 90 gives 0.
                    if (ContainsAngle(playerRotation.eulerAngles.x, 0, 90))
                    {
                        if (!CalibPlaneChild.activeSelf)
                        {
                            CalibPlaneChild.SetActive(true);
                        }
                        CalibPlaneChild.transform.rotation = Quaternion.Euler(90 - playerRotation.eulerAngles.x, 0, 0);
                    }
                    else
                    {
                        CalibPlaneChild.SetActive(false);
                    }
                    break;
                case Surface.Ceiling:
                    // 270 to 360 runs from straight up to level. A pitch of 300 gives 390, which
                    // is the same as 30.
                    if (ContainsAngle(playerRotation.eulerAngles.x, 270, 360))
                    {
                        if (!CalibPlaneChild.activeSelf)
                        {
                            CalibPlaneChild.SetActive(true);
                        }
                        CalibPlaneChild.transform.rotation = Quaternion.Euler(90 + playerRotation.eulerAngles.x, 0, 0);
                    }
                    else
                    {
                        CalibPlaneChild.SetActive(false);
                    }
                    break;
                case Surface.Wall:
                    if (!CalibPlaneChild.activeSelf)
                    {
                        CalibPlaneChild.SetActive(true);
                    }
                    // Walls have no range check; the plane copies the pitch directly.
                    CalibPlaneChild.transform.rotation = Quaternion.Euler(playerRotation.eulerAngles.x, 0, 0);
                    break;
            }
        }
    }
    /// <summary>
    /// Inclusive at both ends and without wrap-around, so a range must not cross 0 and min must not
    /// exceed max.
    /// </summary>
    public bool ContainsAngle(float val, float min, float max)
    {
        if (val >= min && val <= max)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Clamps into min to max inclusive, for example 120 with 0 and 90 gives 90.
    /// </summary>
    public float ClampAngle(float val, float min, float max)
    {
        if (val <= min)
        {
            return min;
        }
        else if (val >= max)
        {
            return max;
        }
        return val;
    }

}
