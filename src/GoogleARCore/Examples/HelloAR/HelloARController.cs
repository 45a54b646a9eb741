/*
 * Lets the user measure and mark out floor areas in an ARCore scene, and place items on detected
 * surfaces. Each Update raycasts from objPos's screen position to move a marker (plane) onto the
 * surface and, while lines are being drawn, redraws a preview from the last point to the marker.
 * The preview shows the angle it makes with the last segment. Each rull call adds a measuring
 * point, and from the second point on rullControl joins the point to the previous one with a
 * segment and a length label. A point placed back near the first closes the outline: AreaFind
 * gives its area, vecGenerForMesh and surfacePrefab build a surface under it, and newArea clears
 * the lists for the next outline. rull, DeleteLine and newArea change the point, line and label
 * lists and the counters numberPoint, numberLine and numberArray together.
 */
using GoogleARCore;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace GoogleARCore.Examples.HelloAR
{
    /// <summary>
    /// A single scene component; Start publishes the running component through the static instance
    /// field.
    /// </summary>
    public class HelloARController : MonoBehaviour
    {
        public Camera FirstPersonCamera;
        /// <summary>
        /// Its transform x and y are passed to Frame.Raycast as screen coordinates, so its position
        /// is read as a screen point rather than a world point.
        /// </summary>
        public GameObject objPos;
        public GameObject DetectedPlanePrefab;
        public GameObject AndyPlanePrefab;
        public GameObject AndyPointPrefab;
        private const float k_ModelRotation = 180.0f;
        /// <summary>
        /// Set once a quit has been scheduled, so the error toast and the delayed quit are not
        /// repeated every frame.
        /// </summary>
        private bool m_IsQuitting = false;
        public static HelloARController instance;
        /// <summary>
        /// Refilled every frame by Session.GetTrackables in Update.
        /// </summary>
        private List<DetectedPlane> m_AllPlanes = new List<DetectedPlane>();
        /// <summary>
        /// line1 is the solid preview from the last point to the marker; line2 is the dotted
        /// preview, stretched only while snapping is on and the angle is off a step.
        /// </summary>
        public LineRenderer line1;
        public LineRenderer line2;
        bool move = false;
        /// <summary>
        /// Set by rull when a point is placed and cleared when an outline closes; Update draws
        /// previews only while both this and lineDraw are true.
        /// </summary>
        bool metrBool = false;
        public Text angelText;
        public Vector3 pointPos;
        /// <summary>
        /// When true, the preview snaps: line1 is updated only while the angle is within 1 degree
        /// above a multiple of angelForLine. planeBoolChange sets it.
        /// </summary>
        public bool angel15off = false;
        /// <summary>
        /// True while the preview angle sits on a snap step; moveC then copies the marker position
        /// into secondPlane, which rull uses as the placement point.
        /// </summary>
        public bool lineStop = false;
        public RawImage[] buttonSp;
        public Dropdown angelD;
        Color grayButtonColor = new Color(0.5f, 0.5f, 0.5f);
        /// <summary>
        /// Incremented on every frame that has at least one touch.
        /// </summary>
        private int touchFrameCount = 0;
        /// <summary>
        /// SpawnARObject, rull, heightFounder and surfacePrefab act only for
        /// HorizontalUpwardFacing. For any other value, SpawnARObject and surfacePrefab flash the
        /// floor object for a second, and rull and heightFounder do nothing.
        /// </summary>
        public DetectedPlaneType planeType;
        public GameObject floor, ceilInfo, floorInfo;

        public Text txtArea;
        public Animator anim;

        public int arrayCount;
        public GameObject rullObj;
        public LineRenderer lineRenderer, dottedLineRenderer;
        /// <summary>
        /// numberPoint counts the points of the outline being drawn. numberArray is passed to
        /// AreaFind as the start of the sum, and newArea resets it to 0.
        /// </summary>
        public int numberPoint, numberArray;
        /// <summary>
        /// Recomputed from area2 each time an outline closes.
        /// </summary>
        float areaSum;
        public Material mat;
        public GameObject lineParent;
        public int areaNumberForText;
        public Transform allObj;
        public GameObject surfaceMatPrefab;
        public Material matForTest;

        public float y45ForPoint;
        /// <summary>
        /// angelForLine is the snap step in degrees (default 15, set by angelOfLine); numberLine
        /// counts the segments created by rullControl.
        /// </summary>
        public int angelForLine = 15, numberLine;
        /// <summary>
        /// The closed outline as x and z pairs, handed to PolygonTester to build the surface.
        /// </summary>
        public Vector2[] vec2array;

        /// <summary>
        /// plane is the marker that follows the raycast hit, and changeSurfacePoint swaps it
        /// between pin and planeClon. secondPlane holds the last snapped marker position.
        /// </summary>
        public GameObject plane, scanIcon, text3DForSize, secondPlane;

        public Sprite pointS, pointCircle;
        public bool lineDraw;
        public GameObject pin, planeClon, newPlaneParent;
        public Shader shadowMask;
        /// <summary>
        /// lineBool asks lineUpdatControl to rebuild both previews. pointBool lets line1 follow the
        /// marker and is cleared on a snap. planeBool keeps points at the raycast hit; when false,
        /// points from the third on are placed at secondPlane.
        /// </summary>
        public bool lineBool = true, pointBool = true, planeBool = true;
        /// <summary>
        /// The lists without a suffix describe the outline being drawn and are cleared by newArea.
        /// Their counterparts ending in 2 get the same additions but newArea does not clear them,
        /// so they build up across outlines.
        /// </summary>
        public List< int> areaNum = new List<int>();
        public List<GameObject> rullPoint = new List<GameObject>();
        public List<GameObject> lineGameobject = new List<GameObject>();
        public List<GameObject> textGameobject = new List<GameObject>();
        /// <summary>
        /// One entry per surface created by surfacePrefab.
        /// </summary>
        public List<GameObject> planeForarea = new List<GameObject>();
        public List<float> area = new List<float>();
        public List<int> areaNum2= new List<int>();
        public List<GameObject> rullPoint2= new List<GameObject>();
        public List<GameObject> lineGameobject2 = new List<GameObject>();
        public List<GameObject> textGameobject2 = new List<GameObject>();
        public List<float> area2 = new List<float>();
        /// <summary>
        /// True until the first point ever is placed; that point moves allObj to its own position
        /// before being parented to it.
        /// </summary>
        public bool ofamanesime = true;
        public List<Vector2> vec2list = new List<Vector2>();
        /// <summary>
        /// planeBoolC and planeBoolF enable moveC's scan-icon handling for the ceiling and the
        /// floor surface.
        /// </summary>
        public bool planeBoolC = true, planeBoolF = true;
        /// <summary>
        /// Stores the instance and requests Android's external storage write permission.
        /// </summary>
        void Start()
        {
            instance = this;
            AndroidPermissionsManager.RequestPermission("android.permission.WRITE_EXTERNAL_STORAGE");

        }
        /// <summary>
        /// planeBool is set to the inverse of snap, so turning snapping on makes rull place points
        /// from the third on at secondPlane.
        /// </summary>
        public void planeBoolChange(bool snap)
        {
            angel15off = snap;
            if (snap)
            {
                planeBool = false;
            }
            else
            {
                planeBool = true;

            }
        }
        /// <summary>
        /// Greys every button image, then marks the one at buttonIndex black; an index outside
        /// buttonSp throws after the greying has happened.
        /// </summary>
        public void buttonColorChange(int buttonIndex)
        {
            foreach (var item in buttonSp)
            {
                item.color = grayButtonColor;
            }
            buttonSp[buttonIndex].color = Color.black;
        }
        /// <summary>
        /// The value is the divisor of the float modulo in lineUpdatControl; 0 yields NaN there, so
        /// no snap ever matches and the dotted branch runs.
        /// </summary>
        public void angelOfLine(int angle)
        {
            angelForLine = angle;
        }
        /// <summary>
        /// Runs from Update while metrBool and lineDraw are set. It rebuilds the previews when
        /// lineBool asks, anchors both at the last point and, from the second point on, measures
        /// the angle at the last point between the last segment and the marker. line1 starts
        /// inactive and is shown once an angle branch runs.
        /// </summary>
        public void lineUpdatControl()
        {
            if (lineBool)
            {
                // The previous preview lines are destroyed before new ones are made.
                if (line1 != null)
                {
                    Destroy(line1.gameObject);
                    Destroy(line2.gameObject);
                }
                line1 = Instantiate(lineRenderer).GetComponent<LineRenderer>();
                line2 = Instantiate(dottedLineRenderer).GetComponent<LineRenderer>();
                line1.gameObject.SetActive(false);
                lineBool = false;
            }
            // line2 is collapsed to zero length at the last point; only the off-step branch below
            // stretches it again.
            if (rullPoint.Count > 0)
            {
                line1.SetPosition(0, rullPoint[rullPoint.Count - 1].transform.position);
                line2.SetPosition(0, rullPoint[rullPoint.Count - 1].transform.position);
                line2.SetPosition(1, rullPoint[rullPoint.Count - 1].transform.position);
            }
            // Once a snap has cleared pointBool, line1 stops following the marker and stays at the
            // snapped end.
            if (pointBool)
            {
                line1.SetPosition(1, plane.transform.position);
            }
            if ( numberPoint > 1)
            {

                // Law of cosines with C the last segment, AB the last point to the marker and BC
                // the second-last point to the marker. Example: last point (0,0,0), previous
                // (1,0,0), marker (0,0,1) gives C=1, AB=1, BC=√2, cosA=(1+1−2)/2=0, an angle of
                // 90.
                var C = Vector3.Distance(rullPoint[rullPoint.Count - 1].transform.position, rullPoint[rullPoint.Count - 2].transform.position);
                var AB = Vector3.Distance(rullPoint[rullPoint.Count - 1].transform.position, plane.transform.position);
                var BC = Vector3.Distance(rullPoint[rullPoint.Count - 2].transform.position, plane.transform.position);
                // By the triangle inequality this fails only when the marker lies on the segment
                // between the two points. That includes AB = 0, marker on the last point, where BC
                // equals C and the division would be by zero.
                if (AB + BC > C)
                {
                    float cosA = -(Mathf.Pow(BC, 2) - Mathf.Pow(AB, 2) - Mathf.Pow(C, 2)) / (2 * AB * C);
                    var angle = Mathf.Acos(cosA) * Mathf.Rad2Deg;

                    string angleText = angle.ToString("0.0######", CultureInfo.InvariantCulture);
                    Debug.LogError(angel15off);
                    Debug.Log(angelForLine);
                    // With step 15, an angle of 45.6 leaves 0.6 and snaps, while 44.6 leaves 14.6
                    // and goes to the dotted branch. The check only accepts angles just above a
                    // multiple.
                    if (angle % angelForLine < 1f && angel15off)
                    {
                        lineStop = true;
                        line1.SetPosition(1, plane.transform.position);
                        if (!line1.gameObject.activeInHierarchy)
                        {
                            line1.gameObject.SetActive(true);
                        }

                        // Drops everything after the decimal point, so 47.83 is shown as "47." and 90
                        // as "90."; the text always has a "." whatever the phone's culture.
                        angelText.text = angleText.Remove(angleText.IndexOf(".") + 1);
                        pointBool = false;
                    }
                    else if (!angel15off)
                    {
                        line1.SetPosition(1, plane.transform.position);
                        if (!line1.gameObject.activeInHierarchy)
                        {
                            line1.gameObject.SetActive(true);
                        }
                        angelText.text = angleText.Remove(angleText.IndexOf(".") + 1);
                        Debug.LogError("mtaa");
                    }
                    else
                    {

                        // Off a snap step, secondPlane stops following in moveC and the dotted
                        // line stretches to the marker. _RepeatCount is one dash per 0.05 of
                        // length, so 0.3 gives 6.
                        lineStop = false;
                        line2.SetPosition(1, plane.transform.position);
                        line2.GetComponent<Renderer>().material.SetFloat("_RepeatCount", Vector3.Distance(plane.transform.position, line2.GetPosition(0)) / 0.05f);
                    }

                }
            }
        }
        /// <summary>
        /// Runs MaterialProparties.ApplyValues on every material of the first MeshRenderer found
        /// under each object in ARController.Instance.myGameObjects. Reading .materials works on
        /// the renderer's own material instances.
        /// </summary>
        public void changeMat(bool transparent)
        {
            if (ARController.Instance.myGameObjects.Count > 0)
            {
                foreach (var item in ARController.Instance.myGameObjects)
                {
                    foreach (var material in item.GetComponentInChildren<MeshRenderer>().materials)
                    {
                        MaterialProparties mp = new MaterialProparties();
                        mp.ApplyValues(material, transparent);
                        Debug.LogError("111");
                    }
                }
            }

        }
        /// <summary>
        /// moveC runs first, so the marker already has this frame's raycast position when
        /// lineUpdatControl reads it at the end.
        /// </summary>
        public void Update()
        {
            moveC();
            _UpdateApplicationLifecycle();
            _InstantiateOnTouch();
            Session.GetTrackables<DetectedPlane>(m_AllPlanes);
            bool showSearchingUI = true;
            for (int i = 0; i < m_AllPlanes.Count; i++)
            {
                if (m_AllPlanes[i].TrackingState == TrackingState.Tracking)
                {
                    showSearchingUI = false;
                    break;
                }
            }
            if (metrBool && lineDraw)
            {
                lineUpdatControl();
            }
           
        }
        /// <summary>
        /// Counts touch frames and passes every touch frame on to _Rotate.
        /// </summary>
        public void _InstantiateOnTouch()
        {

            if (Input.touchCount != 0)
            {
                touchFrameCount++;
                _Rotate();
            }
        }
        /// <summary>
        /// A one-finger drag turns AndyPointPrefab about its local forward axis by 40 degrees per
        /// second per pixel of vertical movement. For example, deltaPosition.y of 10 over a 0.016 s
        /// frame gives 6.4 degrees.
        /// </summary>
        public void _Rotate()
        {
            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Moved)
                {
                    AndyPointPrefab.transform.Rotate(Vector3.forward * 40f * Time.deltaTime * touch.deltaPosition.y, Space.Self);
                    Debug.Log("Delta Touch is " + touch.deltaPosition);
                }
            }
        }
        /// <summary>
        /// Places the current item at the surface point under objPos, after checking that the
        /// camera pitch suits the selected surface.
        /// </summary>
        public void SpawnARObject()
        {

            if (UIController.Instance.boolForLam)
            {
                return;
            }

            // eulerAngles.x runs 0–360, and in Unity a positive x turns the view down, so 270–350
            // means looking up by 10 to 90 degrees. Not looking up with Ceiling selected, or
            // looking up with Floor selected, shows a hint and places nothing.
            if (!(Camera.main.gameObject.transform.eulerAngles.x > 270f && Camera.main.gameObject.transform.eulerAngles.x < 350f))
            {
                if (ARController.Instance.currentSurface == ARController.Surface.Ceiling)
                {
                    StartCoroutine(UIController.Instance.ShowInfo("ceiling"));
                    return;
                }
            }
            if (Camera.main.gameObject.transform.eulerAngles.x > 270f && Camera.main.gameObject.transform.eulerAngles.x < 350f)
            {
                if (ARController.Instance.currentSurface == ARController.Surface.Floor)
                {
                    StartCoroutine(UIController.Instance.ShowInfo("floor"));
                    return;
                }
            }

            if (planeType == DetectedPlaneType.HorizontalUpwardFacing)
            {
                TrackableHit hit;

                TrackableHitFlags raycastFilter = TrackableHitFlags.Default;

                if (Frame.Raycast(objPos.transform.position.x, objPos.transform.position.y, raycastFilter, out hit))
                {
                    // The camera is on the underside of the hit plane's up direction, so the hit
                    // is ignored.
                    if ((hit.Trackable is DetectedPlane) &&
                        Vector3.Dot(FirstPersonCamera.transform.position - hit.Pose.position,
                            hit.Pose.rotation * Vector3.up) < 0)
                    {
                        Debug.Log("Hit at back of the current DetectedPlane");
                    }
                    else
                    {
                        GameObject prefab;
                        // Both branches pick the same item. For a ceiling, child 0 is flipped 180
                        // degrees about x on ARController.Instance.currentItem itself, so the flip
                        // stays on later spawns.
                        if (hit.Trackable is FeaturePoint)
                        {
                            prefab = ARController.Instance.currentItem;
                            if (ARController.Instance.currentSurface == ARController.Surface.Ceiling)
                            {
                                prefab.gameObject.transform.GetChild(0).localEulerAngles = new Vector3(180f, 0f, 0f);

                            }
                        }
                        else
                        {
                            prefab = ARController.Instance.currentItem;
                            if (ARController.Instance.currentSurface == ARController.Surface.Ceiling)
                            {
                                prefab.gameObject.transform.GetChild(0).localEulerAngles = new Vector3(180f, 0f, 0f);

                            }
                        }

                        // cloneItem gets the hit lifted by 0.007. If ARController.Instance.clon is
                        // still unset afterwards, the item is instantiated at the unlifted hit
                        // pose instead.
                        ARController.Instance.cloneItem(new Vector3(hit.Pose.position.x, hit.Pose.position.y + 0.007f, hit.Pose.position.z), hit.Pose.rotation);

                        var placed = ARController.Instance.clon;

                        if (!ARController.Instance.clon)
                        {
                            placed = Instantiate(prefab, hit.Pose.position, hit.Pose.rotation);
                        }

                        // In portal mode the object is turned 180 degrees about y and gets no
                        // shadow projector.
                        if (UIController.Instance.portalB)
                        {
                            placed.transform.eulerAngles = new Vector3(placed.transform.eulerAngles.x, placed.transform.eulerAngles.y + 180f, placed.transform.eulerAngles.z);

                            Debug.LogError(444444);
                        }
                        placed.gameObject.SetActive(true);
                        scanIcon.SetActive(false);
                        if (!UIController.Instance.portalB)
                        {

                            // The shadow projector is sized from the BoxCollider on the placed
                            // object's child 0 and attached to that child.
                            ShadowProjector.CreateShadowProjector(placed.transform.GetChild(0).GetComponent<BoxCollider>().size, Vector3.zero, placed.transform.GetChild(0).transform, placed.transform.GetChild(0).transform);
                        }

                    }
                }

            }
            else
            {

                // Non-upward plane types only flash the floor object.
                StartCoroutine(floorIen());


            }

        }
        /// <summary>
        /// Shows floor for one second; overlapping calls each hide it after their own second.
        /// </summary>
        IEnumerator floorIen()
        {
            floor.SetActive(true);
            yield return new WaitForSeconds(1f);
            floor.SetActive(false);
        }

        public void animControl(bool open)
        {
            anim.SetBool("open", open);
        }

        /// <summary>
        /// Ends the current outline. Its points stay in the scene but lose the lineUpdate component
        /// that rullControl attached, their dragging and the closing-hint animation. The tracking
        /// lists and counters are then cleared, while the lists ending in 2 keep their entries.
        /// </summary>
        public void newArea()
        {
            foreach (var item in rullPoint)
            {
                Destroy(item.GetComponent<lineUpdate>());
                item.GetComponent<HedgehogTeam.EasyTouch.QuickDrag>().enabled = false;
                if (item.GetComponent<Animator>().enabled)
                {
                    item.GetComponent<Animator>().enabled = false;
                }
            }
            rullPoint.Clear();
            lineGameobject.Clear();
            textGameobject.Clear();
            area.Clear();
            areaNum.Clear();
            numberArray = 0;
            numberPoint = 0;
            numberLine = 0;

        }

        /// <summary>
        /// Adds one measuring point at the surface point under objPos and, when it closes the
        /// outline, records the area and builds the surface.
        /// </summary>
        public void rull()
        {
            if (planeType == DetectedPlaneType.HorizontalUpwardFacing)
            {
                TrackableHit hit;

                TrackableHitFlags raycastFilter = TrackableHitFlags.Default;


                if (Frame.Raycast(objPos.transform.position.x, objPos.transform.position.y, raycastFilter, out hit))
                {
                    GameObject prefab;
                    if (hit.Trackable is FeaturePoint)
                    {
                        prefab = rullObj;
                    }
                    else
                    {
                        prefab = rullObj;
                    }
                    GameObject point;
                    Debug.Log(planeBool);
                    // The first two points of an outline always go to the raycast hit. After that,
                    // with planeBool false, they go to secondPlane, the last snapped marker
                    // position.
                    if (planeBool || numberPoint < 2)
                    {
                        point = Instantiate(prefab, hit.Pose.position, hit.Pose.rotation);
                    }
                    else
                    {
                        point = Instantiate(prefab, secondPlane.transform.position, hit.Pose.rotation);
                    }
                    metrBool = true;
                    // The first point ever placed moves allObj onto itself. SetParent keeps world
                    // positions, so later points stay where they were placed.
                    if (ofamanesime)
                    {
                        ofamanesime = false;

                        allObj.transform.position = point.transform.position;
                    }
                    point.transform.SetParent(allObj);
                    // Only the first point of an outline gets mat.
                    if (numberPoint <= 0)
                    {
                        point.GetComponent<MeshRenderer>().material = mat;
                    }
                    hh(point);
                    rullPoint.Add(point);
                    rullPoint2.Add(point);
                    numberPoint++;
                    // From the second point on, both previews are reset and marked for rebuilding,
                    // and the previous point is joined to the new one.
                    if (numberPoint >= 2)
                    {
                        lineChenPosZero();
                        lineBool = true;
                        rullControl(numberPoint - 2, numberPoint - 1);
                        // Closing needs the new point within 0.23 of the first and numberPoint
                        // above 3, so at least four points including this one. The new point is
                        // moved onto the first and hidden, and this 0.23 matches moveC's hint
                        // distance.
                        if (Vector3.Distance(rullPoint[0].transform.position, rullPoint[numberPoint - 1].transform.position) < 0.23 && numberPoint > 3)
                        {
                            point.transform.position = rullPoint[0].transform.position;
                            point.SetActive(false);
                            if (numberPoint >= 4)
                            {
                                // AreaFind is called twice with the same start, once for each area
                                // list, and hides detPlaneCh's children each time.
                                area.Add(AreaFind(numberArray));

                                area2.Add(AreaFind(numberArray));

                                // The surface is built before numberArray is updated.
                                // surfacePrefab labels it with area's last entry, just added
                                // above.
                                vecGenerForMesh();
                                numberArray = numberPoint;
                                areaNum.Add(numberArray);
                                areaNum2.Add(numberArray);
                                areaSum = 0;
                                txtArea.text = string.Empty;
                                areaNumberForText = 0;
                                // The whole list is rebuilt from area2 on each close, numbered in
                                // order. A zero area is skipped but still takes a number, so areas
                                // 2.5, 0, 1.2 show as S1=2.50 and S3=1.20.
                                foreach (var item in area2)
                                {
                                    areaNumberForText++;
                                    areaSum += item;

                                    string areaText = item.ToString("0.00######", CultureInfo.InvariantCulture);
                                    if (item != 0)
                                    {
                                        // Trims each area to two decimals, for example 12.3456
                                        // becomes "12.34" and 1.5 "1.50".
                                        txtArea.text += "S" + areaNumberForText + "=" + areaText.Remove(areaText.IndexOf(".") + 3) + "\n";
                                    }
                                }
                                if (!txtArea.isActiveAndEnabled)
                                {
                                    txtArea.gameObject.SetActive(true);
                                }
                                // newArea sets numberArray back to 0 right after it was stored, so
                                // areaNum and areaNum2 keep the point count of the closed outline.
                                newArea();
                                metrBool = false;

                            }
                        }
                    }
                    scanIcon.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Collapses both previews onto the world origin; line1 and line2 must already exist, since
        /// lineUpdatControl creates them.
        /// </summary>
        public void lineChenPosZero()
        {
            line1.SetPosition(0, Vector3.zero);
            line1.SetPosition(1, Vector3.zero);
            line2.SetPosition(0, Vector3.zero);
            line2.SetPosition(1, Vector3.zero);
        }
        /// <summary>
        /// Makes an object interactive: a double-tap QuickTap, a one-finger QuickDrag on the XZ
        /// axes, and a two-finger QuickTwist that rotates it about Y.
        /// </summary>
        public void hh(GameObject child)
        {
            var quickTap = child.AddComponent<HedgehogTeam.EasyTouch.QuickTap>();

            var quickDrag = child.AddComponent<HedgehogTeam.EasyTouch.QuickDrag>();

            quickTap.actionTriggering = HedgehogTeam.EasyTouch.QuickTap.ActionTriggering.Double_Tap;
            // Removed first, so each handler is subscribed once however many points or surfaces exist.
            HedgehogTeam.EasyTouch.EasyTouch.On_DoubleTap -= ARController.Instance.On_DoubleTap;
            HedgehogTeam.EasyTouch.EasyTouch.On_DoubleTap += ARController.Instance.On_DoubleTap;

            quickDrag.isOnTouch = true;
            quickDrag.isStopOncollisionEnter = true;

            quickDrag.is2Finger = false;
            quickDrag.sensibility = 1f;
            quickDrag.axesAction = HedgehogTeam.EasyTouch.QuickBase.AffectedAxesAction.XZ;

            var quickTwist = child.AddComponent<HedgehogTeam.EasyTouch.QuickTwist>();

            quickTwist.isGestureOnMe = true;

            quickTwist.directAction = HedgehogTeam.EasyTouch.QuickBase.DirectAction.Rotate;
            quickTwist.enableSimpleAction = true;
            quickTwist.axesAction = HedgehogTeam.EasyTouch.QuickBase.AffectedAxesAction.Y;
            quickTwist.resetPhysic = true;
            quickTwist.isMultiTouch = true;
            quickTwist.is2Finger = true;
            quickTwist.enabled = true;

            // Each global drag handler is removed before it is added, the same one-subscription
            // pattern used for double tap.
            HedgehogTeam.EasyTouch.EasyTouch.On_Drag -= ARController.Instance.On_Drag;
            HedgehogTeam.EasyTouch.EasyTouch.On_Drag += ARController.Instance.On_Drag;
            HedgehogTeam.EasyTouch.EasyTouch.On_DragEnd -= ARController.Instance.On_DragEnd;
            HedgehogTeam.EasyTouch.EasyTouch.On_DragEnd += ARController.Instance.On_DragEnd;
        }
        /// <summary>
        /// Creates the segment and the length label between two points. The end point gets a
        /// lineUpdate holding the segment, both end points and the label.
        /// </summary>
        public void rullControl(int startIndex, int endIndex)
        {
            LineRenderer segment = Instantiate(lineRenderer).GetComponent<LineRenderer>();
            var textofDistance = Instantiate(text3DForSize);
            rullPoint[endIndex].AddComponent<lineUpdate>();
            rullPoint[endIndex].GetComponent<lineUpdate>().line = segment;
            rullPoint[endIndex].GetComponent<lineUpdate>().point0 = rullPoint[startIndex];
            rullPoint[endIndex].GetComponent<lineUpdate>().point1 = rullPoint[endIndex];
            rullPoint[endIndex].GetComponent<lineUpdate>().txt3D = textofDistance;
            // Parented under allObj with world positions kept, like the points.
            segment.transform.SetParent(allObj);
            numberLine++;
            lineGameobject.Add(segment.gameObject);
            lineGameobject2.Add(segment.gameObject);
            segment.SetPosition(0, rullPoint[startIndex].transform.position);
            // A segment ending within 0.2 of the first point once more than three points exist is
            // closed onto the first point, including its rotation.
            if (Vector3.Distance(rullPoint[0].transform.position, rullPoint[endIndex].transform.position) < 0.2 && numberPoint > 3)
            {
                rullPoint[endIndex].transform.position = rullPoint[0].transform.position;
                rullPoint[endIndex].transform.localEulerAngles = rullPoint[0].transform.localEulerAngles;
                segment.SetPosition(1, rullPoint[0].transform.position);
            }
            else
            {
                segment.SetPosition(1, rullPoint[endIndex].transform.position);
            }
            segment.transform.eulerAngles += new Vector3(0.0f, 90.0f, 0.0f);

            textofDistance.transform.SetParent(allObj);

            textGameobject.Add(textofDistance);
            textGameobject2.Add(textofDistance);
            // Halves the label's prefab scale.
            textofDistance.transform.localScale *= 0.5f;

            // acos of deltaX over the length gives 0–180 degrees from +x, and the sign flips when
            // the start's z is greater, giving a heading from −180 to 180. Start (0,0,0), end
            // (1,0,1) gives 45; reversed, it gives −135.
            var deltaX = rullPoint[endIndex].transform.position.x - rullPoint[startIndex].transform.position.x;
            var cos = deltaX / Vector3.Distance(rullPoint[startIndex].transform.position, rullPoint[endIndex].transform.position);
            var angle = Mathf.Acos(cos);
            // The label goes at the segment midpoint and is then shifted 0.06 along world −z.
            textofDistance.transform.position = (rullPoint[startIndex].transform.position + rullPoint[endIndex].transform.position) / 2;
            if (rullPoint[startIndex].transform.position.z > rullPoint[endIndex].transform.position.z)
            {
                angle *= -1f;
            }
            textofDistance.transform.eulerAngles = new Vector3(textofDistance.transform.eulerAngles.x, textofDistance.transform.eulerAngles.y, angle * Mathf.Rad2Deg);



            textofDistance.transform.position -= new Vector3(0, 0, 0.06f);
            // Length in metres trimmed to two decimals, as the area text.
            textofDistance.GetComponent<TextMesh>().text = Vector3.Distance(rullPoint[startIndex].transform.position, rullPoint[endIndex].transform.position).ToString("0.00######", CultureInfo.InvariantCulture).Remove(Vector3.Distance(rullPoint[startIndex].transform.position, rullPoint[endIndex].transform.position).ToString("0.00######", CultureInfo.InvariantCulture).IndexOf(".") + 3);
        }
        /// <summary>
        /// Removes the last point and, when it had one, its segment and label, then steps the
        /// counters back.
        /// </summary>
        public void DeleteLine()
        {
            // With no points there is nothing to delete, and the counters stay as they are.
            if (rullPoint.Count == 0)
            {
                return;
            }
            if (rullPoint != null && lineGameobject != null)
            {
                Destroy(rullPoint[rullPoint.Count - 1].gameObject);
                rullPoint.RemoveAt(rullPoint.Count - 1);
            }
            // numberPoint of 2 or more means the removed point was an end point, so it owns the
            // newest segment and label.
            if (numberPoint >= 2)
            {
                Destroy(lineGameobject[lineGameobject.Count - 1].gameObject);
                lineGameobject.RemoveAt(lineGameobject.Count - 1);

                Destroy(textGameobject[textGameobject.Count - 1].gameObject);

                textGameobject.RemoveAt(textGameobject.Count - 1);
            }

            // When the point count drops below the last closed outline's recorded count, that area
            // and its count are dropped. area2 and areaNum2 keep theirs.
            if (areaNum != null && areaNum.Count > 0 && numberPoint < areaNum[areaNum.Count - 1])
            {
                areaNum.RemoveAt(areaNum.Count - 1);
                area.RemoveAt(area.Count - 1);
            }
            numberPoint--;
            numberLine--;
            // numberArray is kept from going below 0.
            if (numberArray != 0)
            {
                numberArray--;
            }
        }
        /// <summary>
        /// Returns the enclosed area on the horizontal XZ plane, ignoring height, and hides every
        /// child of ARController.Instance.detPlaneCh as a side effect.
        /// </summary>
        public float AreaFind(int start)
        {
            float sumXZ = 0f;
            float sumZX = 0f;
            float twiceArea = 0f;
            float areaNow = 0f;

            if (start == 0)
            {
                start = 1;
            }
            // Shoelace sum over the points of the current outline. It starts at index start - 1,
            // where start is the numberArray value passed in; at 0 the start is clamped to index 0.
            // The closing pair back to the first point is not added here, because the last placed
            // point already sits on the first point. For a square (0,0),(1,0),(1,1),(0,1),(0,0),
            // sumXZ - sumZX = 2, giving an area of 1.
            for (int i = start - 1; i < numberPoint - 1; i++)
            {
                sumXZ += rullPoint[i].transform.position.x * rullPoint[i + 1].transform.position.z;
                sumZX += rullPoint[i].transform.position.z * rullPoint[i + 1].transform.position.x;

            }
            // Taking the absolute difference makes either winding positive: walking the square the
            // other way gives −2, which becomes 2.
            if (sumXZ > sumZX)
            {
                twiceArea = sumXZ - sumZX;
            }
            else
            {
                twiceArea = sumZX - sumXZ;
            }
            areaNow = twiceArea / 2f;
            for (int i = 0; i < ARController.Instance.detPlaneCh.transform.childCount; i++)
            {
                ARController.Instance.detPlaneCh.transform.GetChild(i).gameObject.SetActive(false);
            }
            return areaNow;
        }
        void _UpdateApplicationLifecycle()
        {
            // Exit the app when the 'back' button is pressed.
            if (Input.GetKey(KeyCode.Escape))
            {
                Application.Quit();
            }

            // Only allow the screen to sleep when not tracking.
            if (Session.Status != SessionStatus.Tracking)
            {
                // Seconds before the screen may dim while tracking is lost.
                const int lostTrackingSleepTimeout = 15;
                Screen.sleepTimeout = lostTrackingSleepTimeout;
            }
            else
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            }

            // After a quit has been scheduled, nothing below runs again.
            if (m_IsQuitting)
            {
                return;
            }

            // Quit if ARCore was unable to connect and give Unity some time for the toast to appear.
            if (Session.Status == SessionStatus.ErrorPermissionNotGranted)
            {
                _ShowAndroidToastMessage("Camera permission is needed to run this application.");
                m_IsQuitting = true;
                // Invoke finds _DoQuit by its name as a string, so renaming that method would stop
                // the delayed quit without a compile error.
                Invoke("_DoQuit", 0.5f);
            }
            else if (Session.Status.IsError())
            {
                _ShowAndroidToastMessage("ARCore encountered a problem connecting.  Please start the app again.");
                m_IsQuitting = true;
                Invoke("_DoQuit", 0.5f);
            }
        }

        /// <summary>
        /// Actually quit the application.
        /// </summary>
        void _DoQuit()
        {
            Application.Quit();
        }
        /// <summary>
        /// Moves the marker onto the surface under objPos each frame, shows or hides the scan icon,
        /// and plays the first point's animation when the marker is close enough to close.
        /// </summary>
        public void moveC()
        {
            // With Ceiling selected the icon shows while looking up. With Floor selected it shows
            // while not looking up, so it prompts the user to face the chosen surface.
            if (planeBoolC && Camera.main.gameObject.transform.eulerAngles.x > 270f && Camera.main.gameObject.transform.eulerAngles.x < 350f
                && ARController.Instance.currentSurface == ARController.Surface.Ceiling)
            {
                scanIcon.SetActive(true);
            }
            else if (planeBoolC && ARController.Instance.currentSurface == ARController.Surface.Ceiling)
            {
                scanIcon.SetActive(false);
            }
            else if (planeBoolF && ARController.Instance.currentSurface == ARController.Surface.Floor)
            {
                if (!(Camera.main.gameObject.transform.eulerAngles.x > 270f && Camera.main.gameObject.transform.eulerAngles.x < 350f))
                {
                    scanIcon.SetActive(true);
                }
                else
                {
                    scanIcon.SetActive(false);
                }
            }

            TrackableHit hit;

            TrackableHitFlags raycastFilter = TrackableHitFlags.Default;
            // Any hit hides the icon, whatever the surface.
            if (Frame.Raycast(objPos.transform.position.x, objPos.transform.position.y, raycastFilter, out hit))
            {
                if (scanIcon.activeSelf)
                {
                    scanIcon.SetActive(false);
                }
                // The marker sits 0.03 above the hit.
                plane.transform.position = hit.Pose.position + new Vector3(0, 0.03f, 0);
                if (lineStop)
                {

                    // secondPlane follows only while snapped, so it keeps the last snapped
                    // position otherwise.
                    secondPlane.transform.position = plane.transform.position;
                }

                if (rullPoint.Count > 0)
                {
                    // 0.23 is the same distance rull uses to close an outline, so the animation
                    // signals that the next point will close it.
                    if (Vector3.Distance(rullPoint[0].transform.position, plane.transform.position) < 0.23f || Vector3.Distance(rullPoint[0].transform.position, secondPlane.transform.position) < 0.23f)
                    {
                        rullPoint[0].GetComponent<Animator>().enabled = true;
                    }
                    else if (rullPoint[0].GetComponent<Animator>().enabled)
                    {
                        rullPoint[0].GetComponent<Animator>().enabled = false;
                    }
                }
            }

        }
        /// <summary>
        /// True makes pin the marker and shows its child mesh; false makes planeClon the marker and
        /// destroys the previews so they are rebuilt later. Both branches move the outgoing marker
        /// to the origin before the swap.
        /// </summary>
        public void changeSurfacePoint(bool drawLines)
        {
            if (drawLines)
            {
                pin.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
                plane.transform.position = Vector3.zero;

                planeClon.GetComponent<MeshRenderer>().enabled = false;
                plane = pin;
                lineDraw = true;
            }
            else
            {
                pin.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
                planeClon.GetComponent<MeshRenderer>().enabled = true;
                plane.transform.position = Vector3.zero;
                if (line1 != null)
                {
                    Destroy(line1.gameObject);
                    Destroy(line2.gameObject);
                }
                lineBool = true;

                plane = planeClon;
                lineDraw = false;

            }
        }
       
        /// <summary>
        /// Gathers the closed outline as x and z pairs, builds the polygon from them and then
        /// places the surface object.
        /// </summary>
        public void vecGenerForMesh()
        {
            vec2list.Clear();
            TrackableHit hit;

            TrackableHitFlags raycastFilter = TrackableHitFlags.Default;

            // The bound leaves out the last point, which rull moved onto the first.
            for (int i = 0; i < rullPoint.Count - 1; i++)
            {
                // Each point is projected to the screen and raycast again; points off-screen or
                // not over a trackable are left out.
                if (Frame.Raycast(Camera.main.WorldToScreenPoint(rullPoint[i].transform.position).x, Camera.main.WorldToScreenPoint(rullPoint[i].transform.position).y, raycastFilter, out hit))
                {
                    // A later point with exactly the first point's x is skipped.
                    if (rullPoint[i].transform.position.x == rullPoint[0].transform.position.x && i != 0)
                    {
                        continue;
                    }

                    vec2list.Add(new Vector2(rullPoint[i].transform.position.x, rullPoint[i].transform.position.z));

                }
            }

            vec2array = vec2list.ToArray();
            // The second argument is vec2array[0].y, which holds the first point's z.
            PolygonTester.instance.creatSurface(vec2array, vec2array[0].y);

            surfacePrefab();
        }

        /// <summary>
        /// Shows an Android toast on the UI thread with duration 0, the short toast length; nothing
        /// is shown if there is no current activity.
        /// </summary>
        private  void _ShowAndroidToastMessage(string message)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            if (unityActivity != null)
            {
                AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
                unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    AndroidJavaObject toastObject = toastClass.CallStatic<AndroidJavaObject>("makeText", unityActivity,
                        message, 0);
                    toastObject.Call("show");
                }));
            }
        }
        /// <summary>
        /// Places a rullObj at the hit without adding it to any list or parent and keeps no
        /// reference to it.
        /// </summary>
        public void heightFounder()
        {
            if (planeType == DetectedPlaneType.HorizontalUpwardFacing)
            {
                TrackableHit hit;

                TrackableHitFlags raycastFilter = TrackableHitFlags.Default;


                if (Frame.Raycast(objPos.transform.position.x, objPos.transform.position.y, raycastFilter, out hit))
                {
                    GameObject prefab;
                    if (hit.Trackable is FeaturePoint)
                    {
                        prefab = rullObj;
                    }
                    else
                    {
                        prefab = rullObj;
                    }
                    var point = Instantiate(prefab, hit.Pose.position, hit.Pose.rotation);

                }
            }
        }

        /// <summary>
        /// Moves all current points, segments and labels under par; rull's closing path runs this
        /// before newArea clears these lists.
        /// </summary>
        public void setParentG(Transform par)
        {
            foreach (var item in rullPoint)
            {
                item.transform.SetParent(par);
            }
            foreach (var item in lineGameobject)
            {
                item.transform.SetParent(par);
            }
            foreach (var item in textGameobject)
            {
                item.transform.SetParent(par);
            }
        }
        /// <summary>
        /// Creates the surface object for a closed outline, labels it with the newest area and
        /// gathers the outline's objects under it.
        /// </summary>
        public void surfacePrefab()
        {
            if (planeType == DetectedPlaneType.HorizontalUpwardFacing)
            {
                TrackableHit hit;

                TrackableHitFlags raycastFilter = TrackableHitFlags.Default;

                if (Frame.Raycast(objPos.transform.position.x, objPos.transform.position.y, raycastFilter, out hit))
                {
                    if ((hit.Trackable is DetectedPlane) &&
                        Vector3.Dot(FirstPersonCamera.transform.position - hit.Pose.position,
                            hit.Pose.rotation * Vector3.up) < 0)
                    {
                        Debug.Log("Hit at back of the current DetectedPlane");
                    }
                    else
                    {
                        GameObject prefab;
                        if (hit.Trackable is FeaturePoint)
                        {
                            prefab = surfaceMatPrefab;
                        }
                        else
                        {
                            prefab = surfaceMatPrefab;
                        }
                        // The surface gets a kinematic Rigidbody without gravity and a
                        // BoxCollider.
                        var surface = Instantiate(prefab, hit.Pose.position, hit.Pose.rotation);
                        surface.AddComponent<Rigidbody>();
                        surface.GetComponent<Rigidbody>().useGravity = false;
                        surface.GetComponent<Rigidbody>().isKinematic = true;
                        surface.AddComponent<BoxCollider>();
                        // Placed at world x and z of 0 with no rotation and unit scale, 0.0009
                        // above the first point's height.
                        surface.transform.position = new Vector3(0f, rullPoint[0].transform.position.y + 0.0009f, 0f);
                        surface.transform.rotation = Quaternion.Euler(Vector3.zero);
                        surface.GetComponent<MeshRenderer>().material.shader = shadowMask;
                        surface.transform.localScale = Vector3.one;
                        // The clone's own PolygonTester is removed before
                        // PolygonTester.instance.dellComponent is called.
                        Destroy(surface.GetComponent<PolygonTester>());
                        planeForarea.Add(surface);
                        hh(surface);

                        PolygonTester.instance.dellComponent();
                        // The label shows the last entry of area, trimmed to two decimals like the
                        // other texts.
                        surface.transform.GetChild(0).gameObject.GetComponent<TextMesh>().text = area[area.Count - 1].ToString("0.00######", CultureInfo.InvariantCulture).Remove(area[area.Count - 1].ToString("0.00######", CultureInfo.InvariantCulture).IndexOf(".") + 3);
                        var boundsMax = surface.GetComponent<MeshRenderer>().bounds.max;
                        // The largest component of the bounds' maximum corner divided by 1.2; a
                        // maximum of (2.4, 0.1, 1.2) gives 2.
                        float cameraHeight = Mathf.Max(boundsMax.x, Mathf.Max(boundsMax.y, boundsMax.z))/1.2f;

                        // Reparenting the outline objects makes them move with the surface. The
                        // label child is centred on the bounds just above them, and the child
                        // named Camera is placed above that centre at cameraHeight.
                        setParentG(surface.transform);
                        surface.AddComponent<planeDoubleClick>();
                        surface.transform.GetChild(0).gameObject.transform.position = surface.GetComponent<Renderer>().bounds.center + new Vector3(0, 0.005f, 0);
                        surface.transform.Find("Camera").transform.position = new Vector3(surface.GetComponent<Renderer>().bounds.center.x, cameraHeight, surface.GetComponent<Renderer>().bounds.center.z);
                        surface.gameObject.SetActive(true);
                        scanIcon.SetActive(false);
                        // Finally the surface goes under newPlaneParent, keeping its world
                        // position.
                        surface.transform.SetParent(newPlaneParent.transform);
                    }
                }
            }
            else
            {
                StartCoroutine(floorIen());


            }
        }
    }
}
