/*
 * Drives the AR measuring tool through scripted TestHost commands. Poses and clicks place floor
 * points, and the tests then read HelloARController's public lists, counters and texts to check
 * lines, length labels, angles, closed outlines with their areas and surfaces, undo, dragging,
 * double-tap top-view shots and removal. Point, Square and Triangle build outlines from command
 * strings. Most tests start from Measuring, inside a using block that ends the host. The Area
 * helper and the Triangulator test call the area and triangulation code directly with hand-built
 * corners.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GoogleARCore.Examples.HelloAR;
using UnityEngine;
using Xunit;

public class MeasureTests
{
    /// <summary>
    /// A property, so each access reads HelloARController.instance at that moment rather than a
    /// value captured when the class was first used.
    /// </summary>
    static HelloARController Hello { get { return HelloARController.instance; } }

    /// <summary>Holds the phone straight over a floor point and presses the point button.</summary>
    static void Point(TestHost t, float x, float z)
    {
        // Formatted with the invariant culture so the command keeps a dot, as in 0.5, even after a
        // test switches CurrentCulture to de-DE, where the default would write 0,5.
        t.Run(string.Format(CultureInfo.InvariantCulture, "pose {0} 1.5 {1} 90 0", x, z), "click PointButton");
    }

    /// <summary>
    /// Waits 0.1 s before pressing the measure button and returns the host undisposed; callers wrap
    /// it in using so Dispose restores Console.Error and deletes the data folder.
    /// </summary>
    static TestHost Measuring()
    {
        TestHost t = new TestHost();
        t.Run("wait 0.1", "click MeasureButton");
        return t;
    }

    /// <summary>
    /// Four corners, then a fifth press at (0.52, 0.51) near the first. The shoelace sum of the
    /// four corners is 2.714, half of which is the 1.357 the close test expects; taking (0.52,
    /// 0.51) as a fifth corner would give about 1.345 instead.
    /// </summary>
    static void Square(TestHost t)
    {
        Point(t, 0.5f, 0.5f);
        Point(t, 1.62f, 0.53f);
        Point(t, 1.65f, 1.71f);
        Point(t, 0.47f, 1.68f);
        Point(t, 0.52f, 0.51f);
    }

    static void Triangle(TestHost t)
    {
        // Three corners and a closing press near the first; their shoelace sum is 0.5257, so the
        // area is about 0.263, listed as S2=0.26.
        Point(t, 2.5f, 0.5f);
        Point(t, 3.53f, 0.52f);
        Point(t, 3.51f, 1.03f);
        Point(t, 2.52f, 0.51f);
    }

    [Fact]
    public void MeasureModeSwitchesTheCursorWhichFollowsTheHitAndTheScanHint()
    {
        using (TestHost t = new TestHost())
        {
            t.Run("wait 0.1", "call UIController.UIController.meterControler");
            Assert.Same(Hello.planeClon, Hello.plane);
            Assert.False(Hello.pin.transform.GetChild(0).GetComponent<MeshRenderer>().enabled);
            t.Run("call HelloARController.HelloARController.changeSurfacePoint true", "pose 0.4 1.5 0.2 90 0");
            Assert.Same(Hello.pin, Hello.plane);
            Assert.True(Hello.pin.transform.GetChild(0).GetComponent<MeshRenderer>().enabled);
            Assert.False(Hello.planeClon.GetComponent<MeshRenderer>().enabled);
            // With pitch 90 the phone looks straight down, so the pin lands right under it at x
            // 0.4, z 0.2, and 0.03 above the floor.
            Assert.Equal(new Vector3(0.4f, 0.03f, 0.2f), Hello.pin.transform.position);
            t.Run("call HelloARController.HelloARController.changeSurfacePoint false", "pose 0 1.5 0 45 0");
            Assert.Same(Hello.planeClon, Hello.plane);
            // Pitched 45 degrees from 1.5 m, the ray meets the floor 1.5 m ahead, since tan 45 is
            // 1, which is why the cursor sits at z 1.5.
            Assert.Equal(new Vector3(0, 0.03f, 1.5f), Hello.planeClon.transform.position);
            // For a floor item the hint shows while nothing is hit and the phone does not look up.
            t.Run("call ARController.ARController.ChooseSurface Floor", "pose 0 1.5 0 0 180");
            Assert.True(Hello.scanIcon.activeSelf);
            t.Run("pose 0 1.5 0 30 0");
            Assert.False(Hello.scanIcon.activeSelf);
            t.Run("pose 0 1.5 0 -30 180");
            Assert.False(Hello.scanIcon.activeSelf);
        }
    }

    [Fact]
    public void PointsGetLinesAndLengthLabels()
    {
        using (TestHost t = Measuring())
        {
            Point(t, 0.5f, 0.5f);
            Assert.Equal("firstPoint", Hello.rullPoint[0].GetComponent<MeshRenderer>().sharedMaterials[0].name);
            Assert.Empty(Hello.lineGameobject);
            Point(t, 1.62f, 0.53f);
            Assert.Equal("plain", Hello.rullPoint[1].GetComponent<MeshRenderer>().sharedMaterials[0].name);
            Assert.Equal(new Vector3(0.5f, 0, 0.5f), Hello.rullPoint[0].transform.position);
            LineRenderer line = Hello.lineGameobject[0].GetComponent<LineRenderer>();
            Assert.Equal(new Vector3(1.62f, 0, 0.53f), line.GetPosition(1));
            GameObject label = Hello.textGameobject[0];
            // The length is measured between floor points: sqrt(1.12² + 0.03²) ≈ 1.1204, shown cut
            // to two decimals as 1.12.
            Assert.Equal("1.12", label.GetComponent<TextMesh>().text);
            // The label sits at the segment's midpoint (1.06, 0, 0.515), moved 0.06 towards
            // negative z.
            Assert.Equal(new Vector3(1.06f, 0, 0.455f), label.transform.position);
            // Its z rotation is the segment's angle off the x axis: acos(1.12 / 1.1204) ≈ 1.53
            // degrees.
            Assert.Equal(Mathf.Acos(1.12f / Mathf.Sqrt(1.12f * 1.12f + 0.03f * 0.03f)) * Mathf.Rad2Deg, label.transform.eulerAngles.z, 2);
        }
    }

    [Fact]
    public void AngleAtTheLastPointShowsAndSnappingHoldsTheNextPoint()
    {
        using (TestHost t = Measuring())
        {
            Point(t, 0.5f, 0.5f);
            Point(t, 1.5f, 0.5f);
            t.Run("pose 1.52 1.5 1.5 90 0");
            // From the last point (1.5, 0, 0.5), the way back is (−1, 0, 0) and the cursor lies at
            // (0.02, 0.03, 1.0); the angle between them is about 91.15 degrees, shown as a whole
            // number with a trailing dot.
            Assert.Equal("91.", Hello.angelText.text);
            t.Run("pose 2.5 1.5 0.5 90 0");
            // Straight ahead, the cursor offset is (1, 0.03, 0), so the cursor's height alone
            // holds the angle at about 178.3 rather than 180.
            Assert.Equal("178.", Hello.angelText.text);
            t.Run("click Snap45");
            Assert.Equal(Color.black, Hello.buttonSp[1].color);
            // 3 cm of cursor height tilt the angle: 0.00873 m aside gives 90.5 degrees, near a multiple of 45.
            t.Run("pose 1.50873 1.5 1.5 90 0", "wait 0.033");
            Assert.Equal("90.", Hello.angelText.text);
            // The next-point marker stays on the cursor's own hit and is not moved onto the
            // 45-degree line.
            Assert.Equal(new Vector3(1.50873f, 0.03f, 1.5f), Hello.secondPlane.transform.position);
            // Leaving the snapped angle, the held place stops one frame later; the text and the next point stay there.
            t.Run("pose 1.52 1.5 1.5 90 0", "pose 1.7 1.5 1.5 90 0");
            Assert.Equal("90.", Hello.angelText.text);
            Assert.Equal(new Vector3(1.52f, 0.03f, 1.5f), Hello.secondPlane.transform.position);
            t.Run("click PointButton");
            // The new point takes the held marker's place, its 0.03 height included, not the
            // cursor's current hit at x 1.7.
            Assert.Equal(new Vector3(1.52f, 0.03f, 1.5f), Hello.rullPoint[2].transform.position);
        }
    }

    [Fact]
    public void CloseOutlineRecordsTheAreaAndMakesASurface()
    {
        using (TestHost t = Measuring())
        {
            Square(t);
            // Area texts are cut, not rounded: 1.357 is listed as 1.35, each entry on its own
            // line.
            Assert.Equal("S1=1.35\n", Hello.txtArea.text);
            Assert.Equal(1.357f, Hello.area2[0], 3);
            Assert.Empty(Hello.rullPoint);
            Assert.Equal(0, Hello.numberPoint);
            GameObject surface = Hello.planeForarea.Single();
            Assert.Equal("planeForSurface", surface.tag);
            Assert.Same(Hello.newPlaneParent.transform, surface.transform.parent);
            // Four vertices for five presses: the closing press adds no vertex of its own.
            Assert.Equal(4, surface.GetComponent<MeshFilter>().mesh.vertices.Length);
            Mesh mesh = surface.GetComponent<MeshFilter>().mesh;
            Assert.Equal(6, mesh.triangles.Length);
            for (int i = 0; i < 6; i += 3)
            {
                Vector3 p = mesh.vertices[mesh.triangles[i]], q = mesh.vertices[mesh.triangles[i + 1]], r = mesh.vertices[mesh.triangles[i + 2]];
                // A positive y in the cross product means the triangle faces up, the same
                // clockwise rule the Triangulator test checks.
                Assert.True(Vector3.Cross(q - p, r - p).y > 0);
            }
            Assert.Equal("1.35", surface.transform.GetChild(0).GetComponent<TextMesh>().text);
            Bounds b = surface.GetComponent<MeshRenderer>().bounds;
            Assert.Equal(b.center.x, surface.transform.GetChild(0).position.x, 4);
            Assert.Equal(b.center.z, surface.transform.GetChild(0).position.z, 4);
            // The top-view camera sits over the bounds' centre, at a height equal to the bounds'
            // largest z divided by 1.2.
            Assert.Equal(new Vector3(b.center.x, b.max.z / 1.2f, b.center.z), surface.transform.Find("Camera").position);
            // There are as many point markers as presses, five, but only four length labels, one
            // per edge.
            Assert.Equal(5, surface.GetComponentsInChildrenNamed("pointmas(Clone)"));
            Assert.Equal(4, surface.GetComponentsInChildrenNamed("LengthText(Clone)"));
            // The next outline starts afresh and its area is listed after the first.
            Triangle(t);
            Assert.StartsWith("S1=1.35\nS2=0.26\n", Hello.txtArea.text);
            Assert.Equal(2, Hello.planeForarea.Count);
        }
    }

    [Fact]
    public void TextsKeepTwoDecimalsAndTheDotInACommaCulture()
    {
        using (TestHost t = Measuring())
        {
            // Set after the host is built; de-DE writes decimals with a comma, which none of the
            // texts below may take.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Point(t, 0.5f, 0.5f);
            Point(t, 2f, 0.5f);
            Assert.Equal("1.50", Hello.textGameobject[0].GetComponent<TextMesh>().text);
            t.Run("pose 2.02 1.5 1.5 90 0");
            Assert.Equal("91.", Hello.angelText.text);
            Point(t, 2.1f, 1.5f);
            Point(t, 0.6f, 1.5f);
            // The four corners form a parallelogram with base 1.5 and height 1, so the shoelace
            // area is exactly 1.5, listed with its trailing zero as S1=1.50.
            Point(t, 0.51f, 0.52f);
            Assert.Equal("S1=1.50\n", Hello.txtArea.text);
            Assert.Equal("1.50", Hello.planeForarea[0].transform.GetChild(0).GetComponent<TextMesh>().text);
        }
    }

    [Fact]
    public void DeleteLineRemovesTheLastPointWithItsLineAndLabel()
    {
        using (TestHost t = Measuring())
        {
            Point(t, 0.5f, 0.5f);
            Point(t, 1.62f, 0.53f);
            Point(t, 1.65f, 1.71f);
            // The references are taken before the undo, because the lists shrink afterwards.
            GameObject last = Hello.rullPoint[2], line = Hello.lineGameobject[1], label = Hello.textGameobject[1];
            // The wait lets a frame pass before the removed objects are compared with null.
            t.Run("click UndoButton", "wait 0.033");
            Assert.True(last == null && line == null && label == null);
            Assert.Equal(2, Hello.rullPoint.Count);
            Assert.Single(Hello.lineGameobject);
            Assert.Single(Hello.textGameobject);
            Assert.Equal(2, Hello.numberPoint);
        }
    }

    [Fact]
    public void DeleteLineDropsTheLastAreaWhenTheOutlineIsReopened()
    {
        using (TestHost t = Measuring())
        {
            Point(t, 0.5f, 0.5f);
            Point(t, 1.62f, 0.53f);
            Point(t, 1.65f, 1.71f);
            // An area entry with areaNum 3 is put in by hand, so the undo has a recorded area to
            // drop.
            Hello.area.Add(1.5f);
            Hello.areaNum.Add(3);
            t.Run("click UndoButton");
            Assert.Single(Hello.area);
            // The first undo kept the entry; only this second one, taking the outline from two
            // points to one, removes it together with its areaNum.
            t.Run("click UndoButton");
            Assert.Empty(Hello.area);
            Assert.Empty(Hello.areaNum);
        }
    }

    [Fact]
    public void DraggingAPointHidesItsLabelAndTheEndRecomputesIt()
    {
        using (TestHost t = Measuring())
        {
            Point(t, 0.5f, 0.5f);
            Point(t, 1.62f, 0.53f);
            Point(t, 1.65f, 1.71f);
            GameObject label = Hello.textGameobject[1];
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The phone hangs straight over the third point, so a touch at (540, 960), the centre
            // of the 1080x1920 screen, falls on it.
            t.Run("pose 1.65 1.5 1.71 90 0");
            Input.Enqueue(new Touch { position = new Vector2(540, 960), phase = TouchPhase.Began, tapCount = 1 });
            // A 100-pixel move along x drags the point; while the touch lasts, its label is
            // hidden.
            Input.Enqueue(new Touch { position = new Vector2(640, 960), deltaPosition = new Vector2(100, 0), phase = TouchPhase.Moved });
            t.Run("wait 0.066");
            Assert.False(label.activeSelf);
            Input.Enqueue(new Touch { position = new Vector2(640, 960), phase = TouchPhase.Ended, tapCount = 1 });
            t.Run("wait 0.066");
            Assert.True(label.activeSelf);
            Vector3 moved = Hello.rullPoint[2].transform.position;
            Assert.True(moved.x > 1.7f);
            string length = Vector3.Distance(new Vector3(1.62f, 0, 0.53f), moved).ToString(CultureInfo.InvariantCulture);
            // The expected text cuts the invariant-culture distance two digits after the dot, so
            // 1.2345 would become 1.23; the label may neither round nor use the de-DE comma.
            Assert.Equal(length.Substring(0, length.IndexOf('.') + 3), label.GetComponent<TextMesh>().text);
            // The rebuilt label goes back to the new midpoint, moved 0.06 towards negative z.
            Assert.Equal((new Vector3(1.62f, 0, 0.53f) + moved) / 2 - new Vector3(0, 0, 0.06f), label.transform.position);
        }
    }

    [Fact]
    public void DoubleTapOnASurfaceShowsItsTopViewForOneShotThenPutsEverySurfaceBack()
    {
        using (TestHost t = Measuring())
        {
            Square(t);
            Triangle(t);
            GameObject surface = Hello.planeForarea[0];
            GameObject camera = surface.transform.Find("Camera").gameObject;
            // (1.06, 1.11) lies inside the square, so the double tap at screen centre falls on the
            // first surface.
            t.Run("pose 1.06 1.5 1.11 90 0");
            Input.Enqueue(new Touch { position = new Vector2(540, 960), phase = TouchPhase.Began, tapCount = 1 });
            Input.Enqueue(new Touch { position = new Vector2(540, 960), phase = TouchPhase.Ended, tapCount = 1 });
            Input.Enqueue(new Touch { position = new Vector2(540, 960), phase = TouchPhase.Began, tapCount = 2 });
            Input.Enqueue(new Touch { position = new Vector2(540, 960), phase = TouchPhase.Ended, tapCount = 2 });
            t.Run("wait 0.133");
            Assert.False(surface.GetComponent<MeshRenderer>().enabled);
            Assert.True(camera.activeSelf);
            Assert.False(Hello.plane.activeSelf);
            Assert.True(Screenshot.instance.screenShot);
            t.Run("wait 0.033");
            Assert.True(surface.GetComponent<MeshRenderer>().enabled);
            Assert.False(camera.activeSelf);
            Assert.True(Hello.plane.activeSelf);
            Assert.False(Screenshot.instance.screenShot);
            Assert.Contains("imageAfterScreenShot picture 1080x1920", t.Run("show UI_AfterScreenShot"));
            EverySurfaceShowsWithItsTopCameraOff(t, 1);
            // (3, 0.7) is inside the triangle: its edge from (2.5, 0.5) to (3.51, 1.03) crosses x
            // 3 at z ≈ 0.76, above 0.7, so this tap falls within the second surface.
            t.Run("pose 3 1.5 0.7 90 0", "tap 540 960 2", "wait 0.2");
            EverySurfaceShowsWithItsTopCameraOff(t, 2);
        }
    }

    static void EverySurfaceShowsWithItsTopCameraOff(TestHost t, int shots)
    {
        // Splitting on the log marker leaves one more piece than there are markers, so one logged
        // shot gives two pieces and a count of 1.
        Assert.Equal(shots, t.Log.Split("Screen SHOOOT").Length - 1);
        foreach (GameObject surface in Hello.planeForarea)
        {
            Assert.True(surface.activeSelf && surface.GetComponent<MeshRenderer>().enabled);
            Assert.False(surface.transform.Find("Camera").gameObject.activeSelf);
        }
    }

    [Fact]
    public void RemoveAllClearsPointsLinesLabelsAreasAndSurfaces()
    {
        using (TestHost t = Measuring())
        {
            Square(t);
            // Two more points leave an outline open, so the removal covers finished and unfinished
            // work alike.
            Point(t, 2.5f, 0.5f);
            Point(t, 3.53f, 0.52f);
            t.Run("click RemoveAll", "wait 0.033");
            Assert.Null(t.Find("planeForSurface(Clone)"));
            Assert.Null(t.Find("pointmas(Clone)"));
            Assert.Null(t.Find("LengthText(Clone)"));
            Assert.Empty(Hello.area2);
            Assert.Equal("", Hello.txtArea.text);
            Assert.Equal(0, Hello.numberPoint + Hello.numberLine + Hello.numberArray + Hello.areaNumberForText);
        }
    }

    [Theory]
    [InlineData(0.22f, true)]
    [InlineData(0.24f, false)]
    public void AFourthPointCloseToTheFirstClosesTheOutline(float away, bool closes)
    {
        using (TestHost t = Measuring())
        {
            Point(t, 0.5f, 0.5f);
            Point(t, 1.62f, 0.53f);
            Point(t, 1.05f, 1.41f);
            // Only the x offset from the first corner differs, so the closing distance lies
            // between 0.22 and 0.24 m.
            Point(t, 0.5f + away, 0.5f);
            Assert.Equal(closes, Hello.planeForarea.Count == 1);
        }
    }

    /// <summary>
    /// Replaces the points with bare corner objects at floor height and sets numberPoint to their
    /// count before calling AreaFind. The values come in (x, z) pairs, so xz must have an even
    /// length; the calls below repeat the first corner at the end.
    /// </summary>
    static float Area(TestHost t, params float[] xz)
    {
        Hello.rullPoint.Clear();
        for (int i = 0; i < xz.Length; i += 2)
        {
            GameObject p = new GameObject("corner");
            p.transform.position = new Vector3(xz[i], 0, xz[i + 1]);
            Hello.rullPoint.Add(p);
        }
        Hello.numberPoint = Hello.rullPoint.Count;
        return Hello.AreaFind(0);
    }

    [Fact]
    public void AreaIsTheShoelaceSumOfTheClosedOutlineInEitherWinding()
    {
        using (TestHost t = Measuring())
        {
            // The unit square listed in one direction and then the other gives 1 both times, so
            // the winding's sign does not reach the result.
            Assert.Equal(1f, Area(t, 1, 1, 2, 1, 2, 2, 1, 2, 1, 1), 5);
            Assert.Equal(1f, Area(t, 1, 1, 1, 2, 2, 2, 2, 1, 1, 1), 5);
            // An L shape: a 2 by 2 square minus a 1 by 1 corner gives area 3, concave at (1, 1).
            Assert.Equal(3f, Area(t, 0, 0, 2, 0, 2, 1, 1, 1, 1, 2, 0, 2, 0, 0), 5);
            Assert.Equal(3f, Area(t, 0, 0, 0, 2, 1, 2, 1, 1, 2, 1, 2, 0, 0, 0), 5);
        }
    }

    [Fact]
    public void TriangulatorCoversAConcaveOutlineInEitherWinding()
    {
        Vector2[] l = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
        foreach (Vector2[] outline in new[] { l, l.Reverse().ToArray() })
        {
            int[] tris = new Triangulator(outline).Triangulate();
            // Six corners give four triangles, or twelve indices, for either winding of the input.
            Assert.Equal(12, tris.Length);
            float area = 0;
            for (int i = 0; i < tris.Length; i += 3)
            {
                Vector2 a = outline[tris[i]], b = outline[tris[i + 1]], c = outline[tris[i + 2]];
                float twice = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
                // Clockwise, so laid in (x, z) it faces up.
                Assert.True(twice < 0);
                // twice is negative, so subtracting half of it adds each triangle's area; the four
                // must total the L's area of 3.
                area -= twice / 2;
            }
            Assert.Equal(3f, area, 5);
        }
    }
}

static class Hierarchy
{
    /// <summary>
    /// Counts the descendants, not the object itself, whose name matches exactly, walking depth
    /// first, and returns an int count of matching objects.
    /// </summary>
    public static int GetComponentsInChildrenNamed(this GameObject go, string name)
    {
        int n = 0;
        foreach (Transform c in go.transform) n += (c.name == name ? 1 : 0) + c.gameObject.GetComponentsInChildrenNamed(name);
        return n;
    }
}
