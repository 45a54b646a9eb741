/*
 * Exercises the AR screen from end to end with xUnit. Each test opens a TestHost on Server.Api,
 * drives it with text commands such as wait, click, pose, tap, drag, twist, call, key and show,
 * and disposes it when its using block ends. Run returns the text that its show commands print,
 * and Assert.Contains matches on that text. Other checks read the scene through t.Find,
 * Engine.Objects and the ARController, UIController and HelloARController instances. A pose gives
 * the camera's position and then its pitch, with positive pitch looking down, so where a clone
 * lands follows from the 1.5 m height and the pitch by plain trigonometry.
 */
using System.Linq;
using GoogleARCore.Examples.HelloAR;
using UnityEngine;
using Xunit;

public class ARTests
{
    /// <summary>
    /// Reads the world position of a named object. t.Find gives null for a missing name, as the
    /// Assert.Null checks show, so on a missing name this throws NullReferenceException instead of
    /// failing an assertion.
    /// </summary>
    static Vector3 At(TestHost t, string name) { return t.Find(name).transform.position; }

    [Fact]
    public void OpeningAnItemDownloadsItsModelWithProgressAndShowsTheSurfaceHint()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // Waits out the start-up loading, then walks room, category and the item's picture.
            // Names with spaces are quoted, and a slash reaches a child.
            t.Run("wait 2", "click \"Living room\"", "wait 1", "click Tables", "wait 1", "click \"Birch table/Pic\"");
            // The loading bar's fill is read part way through the download, 0.04 s after the
            // click.
            Assert.Contains("loadingProgress fill 0.41", t.Run("wait 0.04", "show loadingP"));
            Assert.Contains("infoFloor", t.Run("wait 2", "show infoFloor"));
            // A hidden object shows as "no active object" plus its name, so here the loading panel
            // is gone once the model is in.
            Assert.Contains("no active object loadingP", t.Run("show loadingP"));
            // A floor item leaves the calibration quad unturned; a ceiling item turns it 180
            // degrees about X and a wall item 90.
            Assert.Equal(Vector3.zero, ARController.Instance.CalibPlaneQuad.transform.localEulerAngles);
            // The downloaded model stays inactive as a template until it is placed.
            Assert.False(ARController.Instance.currentItem.activeSelf);
            // The AR scroll lists two entries, each with a 64x64 picture; the newline and the
            // two-space indent are the show output's layout.
            Assert.Contains("ARItem 0 picture 64x64\n  ARItem 1 picture 64x64\n", t.Run("show ARItemsContent"));
            // After 1.1 s more, the surface hint has gone again.
            Assert.Contains("no active object infoFloor", t.Run("wait 1.1", "show infoFloor"));
            // An entry of the AR scroll opens its item in turn.
            t.Run("click \"ARItem 1\"", "wait 2");
            // Both controllers now point at the second item.
            Assert.Equal("Glass table", ARController.Instance.currentItem.name);
            Assert.Equal("Glass table", UIController.Instance.loadedItem.name);
            // Another entry chosen while a model still loads: only the last one chosen loads.
            t.Run("click \"ARItem 1\"", "wait 0.1", "click \"ARItem 0\"", "wait 2");
            // Birch table is entry 0, so the last click wins over the earlier click on entry 1.
            Assert.Equal("Birch table", ARController.Instance.currentItem.name);
            // No exception may appear anywhere in the log, including from the load that was
            // overtaken.
            Assert.DoesNotContain("Exception", t.Log);
        }
    }

    [Fact]
    public void FailedModelDownloadHidesTheLoadingPanel()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // Opens an item whose model download fails, as the 404 in the log shows.
            t.OpenInAR("Outdoor", "Benches", "Prototype stool");
            Assert.Contains("no active object loadingP", t.Run("show loadingP"));
            // The fill is back at 0 and not left part way.
            Assert.Equal(0f, UIController.Instance.loadingProgress.fillAmount);
            // This uses == rather than Assert.Null, so an object destroyed through
            // UnityEngine.Object's overloaded equality also counts as none.
            Assert.True(ARController.Instance.currentItem == null);
            Assert.Contains("WWW download had an error:404 Not Found", t.Log);
        }
    }

    [Fact]
    public void FloorItemIsPlacedWhereThePhoneLooksDownAndRefusedLookingUp()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            t.OpenInAR("Living room", "Sofas", "Oslo sofa");
            // Looking 30 degrees up, the press only brings back the floor hint, and no clone is
            // made.
            Assert.Contains("infoFloor", t.Run("pose 0 1.5 0 -30 0", "click PlaceButton", "show infoFloor"));
            Assert.Contains("no active object", t.Run("show \"Oslo sofa(Clone)\""));
            t.Run("pose 0 1.5 0 45 0", "click PlaceButton");
            GameObject clone = t.Find("Oslo sofa(Clone)");
            // From 1.5 m high looking 45 degrees down, the floor is hit 1.5 m ahead (1.5 / tan
            // 45). The clone therefore stands at z 1.5, 0.007 above the floor.
            Assert.Equal(new Vector3(0, 0.007f, 1.5f), clone.transform.position);
            Assert.Equal("itemparent", clone.tag);
            // The clone is a parent tagged itemparent, and its first child is the body tagged
            // item, which holds the base plane, rotation marker and shadow helpers.
            GameObject body = clone.transform.GetChild(0).gameObject;
            Assert.Equal("item", body.tag);
            Assert.Equal(new Vector3(1.2f, 0, 1.2f), body.transform.Find("BasePlane(Clone)").localScale);
            Assert.Equal(new Vector3(1 / 7f, 0, 1 / 7f), body.transform.Find("RotationMarker(Clone)").localScale);
            Assert.NotNull(body.transform.Find("ShadowPrejector(Clone)"));
            // Placed clones are kept in myGameObjects, which later tests check for changeMat and
            // RemoveAll.
            Assert.Contains(clone, ARController.Instance.myGameObjects);
            // Starting scales the template and shows the shot button.
            ARController.Instance._scaleFactor = 2;
            Assert.Contains("shotButton", t.Run("click StartButton", "wait 0.1", "show shotButton"));
            Assert.True(ARController.Instance.isStarted);
            Assert.Equal(new Vector3(2, 2, 2), ARController.Instance.currentItem.transform.localScale);
        }
    }

    [Fact]
    public void CeilingItemGoesOnTheCeilingOnlyWhenLookingUp()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            t.OpenInAR("Lighting", "Ceiling lamps", "Dome pendant");
            // A ceiling item turns the calibration quad 180 degrees about X.
            Assert.Equal(Quaternion.Euler(180, 0, 0), ARController.Instance.CalibPlaneQuad.transform.localRotation);
            // Without a pose that looks up, the press is refused with the ceiling hint.
            Assert.Contains("infoCeiling", t.Run("click PlaceButton", "show infoCeiling"));
            Assert.Null(t.Find("Dome pendant(Clone)"));
            t.Run("pose 0 1.5 0 -45 0", "click PlaceButton");
            // Looking 45 degrees up from 1.5 m, a ceiling at 2.5 m is met 1 m ahead (1 / tan 45).
            // The lamp therefore hangs at z 1, with y being 2.5 plus the same 0.007.
            Assert.Equal(new Vector3(0, 2.507f, 1), At(t, "Dome pendant(Clone)"));
        }
    }

    [Fact]
    public void PortalItemIsTurnedHalfWayAndCastsNoShadow()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            t.OpenInAR("Outdoor", "Benches", "Garden arch");
            t.Run("click PlaceButton");
            GameObject clone = t.Find("Garden arch(Clone)");
            // The clone is turned 180 degrees about Y, compared to 3 decimal places.
            Assert.Equal(180f, clone.transform.eulerAngles.y, 3);
            // There is no shadow helper under the body, unlike a floor item.
            Assert.Null(clone.transform.GetChild(0).Find("ShadowPrejector(Clone)"));
        }
    }

    [Fact]
    public void LaminateTexturesTheFirstDetectedPlaneAndRemoveAllTurnsItBack()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // Banner2 leads to the laminate, and pressing Place makes no clone for it.
            t.Run("wait 2", "click Banner2", "wait 1", "click \"Oak laminate/Pic\"", "wait 2", "click PlaceButton");
            Assert.Null(t.Find("Oak laminate(Clone)"));
            // The same material object is read again after each click below.
            Material plane = ARController.Instance.detPlaneCh.transform.GetChild(0).GetComponent<MeshRenderer>().material;
            Texture itemTexture = ARController.Instance.currentItem.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture;
            // Start puts the Laminate shader on the floor plane, along with the very texture
            // instance the item carries.
            Assert.Contains("[Laminate]", t.Run("click StartButton", "show FloorPlane"));
            Assert.Same(itemTexture, plane.mainTexture);
            // RemoveAll turns the plane back to the light-estimation shader and the detPlaneText
            // texture.
            Assert.Contains("[ARCore/DiffuseWithLightEstimation]", t.Run("click RemoveAll", "show FloorPlane"));
            Assert.Same(ARController.Instance.detPlaneText.mainTexture, plane.mainTexture);
        }
    }

    [Fact]
    public void InfoOfABannerItemAfterLeavingACategory()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // moveup leaves the category before Banner0 is opened; the item is then placed and
            // double-tapped.
            t.Run("wait 2", "click \"Living room\"", "wait 1", "click moveup", "wait 1", "click Banner0", "wait 1", "click \"Birch table/Pic\"", "wait 2", "click PlaceButton", "tap 540 960 2");
            Assert.Contains("dBrandSubName \"Spring sale/Woodline\"", t.Run("click itemselected/Info", "show ItemInfo"));
        }
    }

    [Fact]
    public void DoubleTapSelectsAnItemWhoseInfoAndSwatchesWork()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            t.OpenInAR("Living room", "Sofas", "Oslo sofa");
            t.Run("click PlaceButton", "pose 0 1.5 0 30 0");
            // A tap with count 2 on the placed clone shows the selection panel.
            Assert.Contains("itemselected", t.Run("tap 540 960 2", "show itemselected"));
            string info = t.Run("click itemselected/Info", "show ItemInfo");
            Assert.Contains("dName \"Oslo sofa\"", info);
            Assert.Contains("dBrandSubName \"Nordhaus/Sofas\"", info);
            // Sizes and colours are joined by blank lines, and the quote is left open because the
            // text may run on.
            Assert.Contains("dSizes \"Width: 210 cm\n\nHeight: 85 cm\n\nDepth: 95 cm", info);
            Assert.Contains("dColors \"#808080\n\n#1E3A5F", info);
            Assert.Contains("dProductPrice \"$ 899\"", info);
            Assert.Contains("dProductID \"SF-210\"", info);
            Assert.Contains("dDescription \"Three-seat sofa\"", info);
            // There is one swatch for each listed colour.
            Assert.Equal(2, t.Find("colCont").transform.childCount);
            Assert.DoesNotContain("Add disabled", info);
            Assert.Contains("openItemInfo", t.Run("show Canvas"));
            // #2 picks the second swatch of that name, the navy one.
            t.Run("click \"colCont/ColorSwatch(Clone)#2\"", "wait 0.1");
            Color navy = new Color(0x1E / 255f, 0x3A / 255f, 0x5F / 255f);
            // The colour lands on the placed clone's part, while the template, checked next, keeps
            // white.
            Assert.Equal(navy, t.Find("Oslo sofa(Clone)/body/part").GetComponent<MeshRenderer>().sharedMaterials[0].color);
            Assert.Equal(Color.white, ARController.Instance.currentItem.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().sharedMaterials[0].color);
            // Picking a colour clears the swatches.
            Assert.Equal(0, t.Find("colCont").transform.childCount);
        }
    }

    [Fact]
    public void TapsEnterAndLeaveRotateModeDragMovesAndTwistTurns()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            t.OpenInAR("Living room", "Sofas", "Oslo sofa");
            t.Run("click PlaceButton", "click StartButton", "wait 0.1");
            Transform body = t.Find("Oslo sofa(Clone)/body").transform;
            // A single tap lifts the item into rotate mode, and a drag beside it turns it with the finger.
            t.Run("tap 540 960");
            // Rotate mode lifts the body from its placed height of 0.007 to 0.087, which is 0.08
            // higher.
            Assert.Equal(0.087f, body.position.y, 4);
            Assert.True(body.Find("RotationMarker(Clone)").gameObject.activeSelf);
            // This is a 200-pixel drag from x 100 to x 300, at y 300.
            t.Run("drag 100 300 300 300");
            // 200 × 0.1 × 115 = 2300, and 2300 × 0.01745 ≈ 40.14 degrees, so the yaw ends near
            // 319.86, checked to 2 decimals.
            Assert.Equal(360f - 200 * 0.1f * 115 * Mathf.Deg2Rad, body.eulerAngles.y, 2);
            // The next touch on it leaves rotate mode; as a drag it moves the item on the floor.
            Input.Enqueue(new Touch { position = new Vector2(540, 960), phase = TouchPhase.Began, tapCount = 1 });
            Input.Enqueue(new Touch { position = new Vector2(640, 960), deltaPosition = new Vector2(100, 0), phase = TouchPhase.Moved });
            t.Run("wait 0.066");
            // While the item is dragged, the calibration plane and the rotate-mode marker are
            // hidden.
            Assert.False(ARController.Instance.CalibPlaneChild.activeSelf);
            Assert.False(body.Find("RotationMarker(Clone)").gameObject.activeSelf);
            Input.Enqueue(new Touch { position = new Vector2(640, 960), phase = TouchPhase.Ended, tapCount = 1 });
            t.Run("wait 0.033");
            // Lifting the finger shows the plane again.
            Assert.True(ARController.Instance.CalibPlaneChild.activeSelf);
            Vector3 moved = body.position;
            // The move went right along x and dropped back to floor height. z stays 2.598, which
            // is 1.5 / tan 30, the floor point seen 30 degrees down from 1.5 m.
            Assert.True(moved.x > 0.1f);
            Assert.Equal(0.007f, moved.y, 4);
            Assert.Equal(2.598f, moved.z, 2);
            float before = body.eulerAngles.y;
            // This is a 30-degree two-finger twist about the point 640, 960.
            t.Run("twist 640 960 30");
            // The yaw grows by 30 and wraps at 360, so 350 would give 20; it is checked to 1
            // decimal.
            Assert.Equal((before + 30) % 360, body.eulerAngles.y, 1);
            // Twisting leaves the position alone.
            Assert.Equal(moved, body.position);
        }
    }

    [Fact]
    public void ChangeMatMakesEveryPlacedItemSeeThroughThenSolid()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            t.OpenInAR("Living room", "Sofas", "Oslo sofa");
            // This gives two clones: one at the opening pose and one placed looking 45 degrees
            // down.
            t.Run("click PlaceButton", "pose 0 1.5 0 45 0", "click PlaceButton");
            Assert.Equal(2, ARController.Instance.myGameObjects.Count);
            // With true, the first material of each placed clone gets alpha 0.3; with false, it
            // gets 1.
            t.Run("call HelloARController.HelloARController.changeMat true");
            Assert.All(ARController.Instance.myGameObjects, g => Assert.Equal(0.3f, g.GetComponentInChildren<MeshRenderer>().sharedMaterials[0].color.a));
            t.Run("call HelloARController.HelloARController.changeMat false");
            Assert.All(ARController.Instance.myGameObjects, g => Assert.Equal(1f, g.GetComponentInChildren<MeshRenderer>().sharedMaterials[0].color.a));
        }
    }

    [Fact]
    public void DeletingRemovesTheSelectedItemTheUnplacedModelAndEverything()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            t.OpenInAR("Living room", "Sofas", "Oslo sofa");
            // Two clones are placed; then, looking 30 degrees down, the double tap selects one and
            // Delete removes it.
            t.Run("click PlaceButton", "pose 0 1.5 0 45 0", "click PlaceButton", "pose 0 1.5 0 30 0", "tap 540 960 2", "click itemselected/Delete", "wait 0.1");
            // Exactly one clone of that name is left among all engine objects.
            Assert.Single(Engine.Objects, o => o.name == "Oslo sofa(Clone)");
            // It stands at z 2.598 and not at the 1.5 that a 45-degree placement gives, so the
            // other clone was the one deleted.
            Assert.Equal(2.598f, At(t, "Oslo sofa(Clone)").z, 3);
            // delete then drops the unplaced template and hides placeItem.
            t.Run("click delete", "wait 0.1");
            Assert.True(ARController.Instance.currentItem == null);
            Assert.Contains("no active object placeItem", t.Run("show placeItem"));
            // Each placement took the double tap once, so a surface measured beside the items gives one shot.
            t.Run("click MeasureButton");
            // Straight-down poses mark three corners and then repeat the first, closing a triangle
            // spanning x -2 to -1 and z 0.5 to 1.5.
            foreach (string corner in new[] { "-2 1.5 0.5", "-1 1.5 0.5", "-1 1.5 1.5", "-2 1.5 0.5" }) t.Run("pose " + corner + " 90 0", "click PointButton");
            // The double tap is made over (-1.3, 0.8), which lies inside that triangle.
            t.Run("pose -1.3 1.5 0.8 90 0", "tap 540 960 2", "wait 0.2");
            // Split gives one more piece than there are matches, so subtracting one counts the
            // shot lines in the log.
            Assert.Equal(1, t.Log.Split("Screen SHOOOT").Length - 1);
            // RemoveAll clears the clones, the point markers, the list and the point count.
            t.Run("click PointButton", "click RemoveAll", "wait 0.1");
            Assert.Null(t.Find("Oslo sofa(Clone)"));
            Assert.Null(t.Find("pointmas(Clone)"));
            Assert.Empty(ARController.Instance.myGameObjects);
            Assert.Equal(0, HelloARController.instance.numberPoint);
        }
    }

    [Fact]
    public void BackKeyQuits()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // The quit flag starts false in a new host, and escape sets it.
            Assert.False(Application.quitRequested);
            t.Run("key escape");
            Assert.True(Application.quitRequested);
        }
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(90, true)]
    [InlineData(-1, false)]
    public void FloorCalibrationPlaneFollowsPitchesFromLevelToStraightDown(float pitch, bool shown)
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            t.OpenInAR("Living room", "Sofas", "Oslo sofa");
            t.Run("pose 0 1.5 0 " + pitch + " 0");
            // Pitch 0 (level) and 90 (straight down) show the floor plane, while -1 (just upward)
            // hides it.
            Assert.Equal(shown, ARController.Instance.CalibPlaneChild.activeSelf);
            // The plane's rotation is 90 minus the pitch about X: 90 when level and 0 when looking
            // straight down.
            if (shown) Assert.Equal(Quaternion.Euler(90 - pitch, 0, 0), ARController.Instance.CalibPlaneChild.transform.rotation);
        }
    }

    [Fact]
    public void CeilingAndWallCalibrationPlanesFollowThePitch()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            t.OpenInAR("Lighting", "Ceiling lamps", "Dome pendant");
            // For a ceiling item, 1 degree down hides the plane and 90 degrees up shows it.
            t.Run("pose 0 1.5 0 1 0");
            Assert.False(ARController.Instance.CalibPlaneChild.activeSelf);
            t.Run("pose 0 1.5 0 -90 0");
            Assert.True(ARController.Instance.CalibPlaneChild.activeSelf);
            // At pitch -90 the ceiling plane is at 90 + 270 = 360 about X, where the floor rule 90
            // - pitch would give 180.
            Assert.Equal(Quaternion.Euler(90 + 270, 0, 0), ARController.Instance.CalibPlaneChild.transform.rotation);
            // Switching to Wall mid-session turns the quad 90 degrees about X, and the plane takes
            // the pitch itself, 20.
            t.Run("call ARController.ARController.ChooseSurface Wall", "pose 0 1.5 0 20 0");
            Assert.Equal(new Vector3(90, 0, 0), ARController.Instance.CalibPlaneQuad.transform.localEulerAngles);
            Assert.Equal(Quaternion.Euler(20, 0, 0), ARController.Instance.CalibPlaneChild.transform.rotation);
        }
    }

    [Fact]
    public void WallItemIsTaggedWallTurnsAboutZAndItsDragHidesTheCalibrationPlane()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            t.OpenInAR("Living room", "Sofas", "Oslo sofa");
            // At a wall, looking level from 1.5 m places the body at z 3, at height 1.5 plus
            // 0.007.
            t.Run("call ARController.ARController.ChooseSurface Wall", "pose 0 1.5 0 0 0", "click PlaceButton");
            GameObject body = t.Find("Oslo sofa(Clone)/body");
            // The body carries the wall tag, and a wall item gets no base plane.
            Assert.Equal("wall", body.tag);
            Assert.Equal(new Vector3(0, 1.507f, 3), body.transform.position);
            Assert.Null(body.transform.Find("BasePlane(Clone)"));
            Assert.Contains("itemselected", t.Run("tap 540 960 2", "show itemselected"));
            // On_Drag is called directly with only a picked object and no touch, and dragging the
            // wall item hides the plane.
            ARController.Instance.On_Drag(new HedgehogTeam.EasyTouch.Gesture { pickedObject = body });
            Assert.False(ARController.Instance.CalibPlaneChild.activeSelf);
            t.Run("call ARController.ARController.ChooseSurface Floor", "pose 0 1.5 0 30 0");
            // The plane is forced on so there is something to hide; On_DragWall hides it even with
            // a null gesture.
            ARController.Instance.CalibPlaneChild.SetActive(true);
            ARController.Instance.On_DragWall(null);
            Assert.False(ARController.Instance.CalibPlaneChild.activeSelf);
        }
    }
}
