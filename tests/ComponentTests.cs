/*
 * Builds small scenes object by object through TestHost commands (new, add, set, listen, call) to
 * check single components. The timer, counter and randomizers feed a ValueDisplayer, transform
 * presets move an instantiated clone, LookAtTransform and FolowCamera turn objects, and several
 * helpers act once. listen wires a component's event to another component's method with a fixed
 * argument. WithDisplay supplies the Shown display that most tests read back through Shown(t).
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentTests
{
    /// <summary>A ValueDisplayer named Shown that writes into a Text and a TextMesh.</summary>
    static TestHost WithDisplay()
    {
        TestHost t = new TestHost();
        t.Run("new Shown Canvas", "add Shown Text", "new Shown3D", "add Shown3D TextMesh", "add Shown ValueDisplayer",
            "set Shown.ValueDisplayer.displayText2D Shown", "set Shown.ValueDisplayer.displayText3D Shown3D");
        return t;
    }

    /// <summary>
    /// Reads only the 2D Text; the TextMesh copy is checked by name where a test needs it.
    /// </summary>
    static string Shown(TestHost t) { return t.Find("Shown").GetComponent<UnityEngine.UI.Text>().text; }

    [Fact]
    public void TimerReachesStepsDownAndIsInterrupted()
    {
        using (TestHost t = WithDisplay())
        {
            // StartTimer 1 fires OnTimerReached between 0.9 s and 1.1 s; before that the display
            // is still empty.
            t.Run("new Timer", "add Timer TimerModul",
                "listen Timer.TimerModul.OnTimerReached Shown.ValueDisplayer.DisplayText reached",
                "listen Timer.TimerModul.OnTimerStepDone Shown.ValueDisplayer.DisplayText Timer",
                "listen Timer.TimerModul.OnTimerInterupted Shown.ValueDisplayer.DisplayText stopped",
                "call Timer.TimerModul.StartTimer 1");
            Assert.Contains("Shown \"\"", t.Run("wait 0.9", "show Shown"));
            Assert.Contains("Shown \"reached\"", t.Run("wait 0.2", "show Shown"));
            // StartStepTimer 2.5 steps down once a second: 2.5 − 1 = 1.5 at 1.1 s and 2.5 − 3 =
            // −0.5 two seconds later, so the steps go on past zero.
            t.Run("call Timer.TimerModul.StartStepTimer 2.5");
            Assert.Contains("Shown \"reached\"", t.Run("wait 0.9", "show Shown"));
            Assert.Contains("Shown \"1.5\"", t.Run("wait 0.2", "show Shown"));
            Assert.Contains("Shown3D \"1.5\"", t.Run("show Shown3D"));
            Assert.Contains("Shown \"-0.5\"", t.Run("wait 2", "show Shown"));
            // StopTimer half-way fires OnTimerInterupted, and no reached event replaces that text
            // during the following second.
            t.Run("call Timer.TimerModul.StartTimer 1", "wait 0.5", "call Timer.TimerModul.StopTimer", "wait 1");
            Assert.Equal("stopped", Shown(t));
        }
    }

    [Fact]
    public void CounterIsCountedAndTheDisplayAppendsPrependsAndRemoves()
    {
        using (TestHost t = WithDisplay())
        {
            // Two Count calls give 2. The append calls add to both texts, and RemoveExistigText
            // clears them so the next append starts from empty.
            t.Run("new Counter", "add Counter CounterModule", "call Counter.CounterModule.Count", "call Counter.CounterModule.Count",
                "call Shown.ValueDisplayer.DisplayText Counter");
            Assert.Equal("2", Shown(t));
            t.Run("call Shown.ValueDisplayer.AppendTextToEnd \" apples\"", "call Shown.ValueDisplayer.AppendTextToStart \"= \"");
            Assert.Equal("= 2 apples", Shown(t));
            Assert.Equal("= 2 apples", t.Find("Shown3D").GetComponent<TextMesh>().text);
            t.Run("call Shown.ValueDisplayer.RemoveExistigText", "call Shown.ValueDisplayer.AppendTextToEnd x");
            Assert.Equal("x", Shown(t));
        }
    }

    [Fact]
    public void RandomizersPickFromTheirNumbersOrEvents()
    {
        using (TestHost t = WithDisplay())
        {
            // Each pick must be one of the listed numbers, and each event pick must fire one of
            // the two entries. The text is cleared before every event call, so a leftover value
            // cannot pass the check.
            t.Run("new R", "add R RandomizeNumbers", "set R.RandomizeNumbers.numbersToBeRandomized 7,8,9",
                "listen R.RandomizeNumbers.OnRandomDone Shown.ValueDisplayer.DisplayText R");
            for (int i = 0; i < 10; i++)
            {
                t.Run("call R.RandomizeNumbers.RandomizeBetweenNumbers");
                Assert.Contains(Shown(t), new[] { "7", "8", "9" });
            }
            t.Run("new E", "add E RandomizeEventsModule",
                "listen E.RandomizeEventsModule.EventsToBeRandomlyInvoked.0 Shown.ValueDisplayer.DisplayText first",
                "listen E.RandomizeEventsModule.EventsToBeRandomlyInvoked.1 Shown.ValueDisplayer.DisplayText second");
            for (int i = 0; i < 10; i++)
            {
                t.Run("call Shown.ValueDisplayer.RemoveExistigText", "call E.RandomizeEventsModule.Randomize");
                Assert.Contains(Shown(t), new[] { "first", "second" });
            }
        }
    }

    [Fact]
    public void RandomizeNumbersPicksFromFewEntriesAndEveryValueOfItsRangeWithoutRepeats()
    {
        using (TestHost t = WithDisplay())
        {
            // A single entry can be picked twice in a row, so the no-repeat rule below does not
            // block a one-value list.
            t.Run("new R", "add R RandomizeNumbers", "set R.RandomizeNumbers.numbersToBeRandomized 7",
                "listen R.RandomizeNumbers.OnRandomDone Shown.ValueDisplayer.DisplayText R", "call R.RandomizeNumbers.RandomizeBetweenNumbers",
                "call Shown.ValueDisplayer.RemoveExistigText", "call R.RandomizeNumbers.RandomizeBetweenNumbers");
            Assert.Equal("7", Shown(t));
            t.Run("set R.RandomizeNumbers.numbersToBeRandomized 7,8", "call Shown.ValueDisplayer.RemoveExistigText", "call R.RandomizeNumbers.RandomizeBetweenNumbers");
            Assert.Contains(Shown(t), new[] { "7", "8" });
            // With the range on, picks run from 2 to 5 inclusive. 40 calls must reach all four
            // values, and no two consecutive picks may be equal.
            t.Run("set R.RandomizeNumbers.useNumbersRangeForRandimizing true", "set R.RandomizeNumbers.randomNumbersRange.startRandomFrom 2",
                "set R.RandomizeNumbers.randomNumbersRange.startRandomTo 5");
            var picked = new System.Collections.Generic.List<string>();
            for (int i = 0; i < 40; i++)
            {
                t.Run("call R.RandomizeNumbers.RandomizeBetweenNumbers");
                picked.Add(Shown(t));
                if (i > 0) Assert.NotEqual(picked[i - 1], picked[i]);
            }
            Assert.Equal(new[] { "2", "3", "4", "5" }, picked.Distinct().OrderBy(v => v));
        }
    }

    [Fact]
    public void InstantiatedCloneTakesTheTransformPresets()
    {
        using (TestHost t = new TestHost())
        {
            // The listener hands each new clone of Template to T as its target, so the presets at
            // index 0 act on the clone.
            t.Run("new Template", "new Holder", "set Holder.Transform.position 10,0,0", "new I", "add I InstantiateModule", "new T", "add T TransformControllModul",
                "set T.TransformControllModul.transformesDatas.0.Position 1,2,3", "set T.TransformControllModul.transformesDatas.0.Rotation 0,90,0",
                "set T.TransformControllModul.transformesDatas.0.Scale 2,2,2",
                "listen I.InstantiateModule.OnObjectInstantiated T.TransformControllModul.SetTargetTransformFromModul I",
                "call I.InstantiateModule.InstantiateObject Template");
            Transform clone = t.Find("Template(Clone)").transform;
            // From the clone's identity transform, SetPosition gives (1,2,3), AddToLocalRotation
            // adds 90° about y, and MultiplyWithLocalScale gives (2,2,2).
            t.Run("call T.TransformControllModul.SetPosition 0", "call T.TransformControllModul.AddToLocalRotation 0", "call T.TransformControllModul.MultiplyWithLocalScale 0");
            Assert.Equal(new Vector3(1, 2, 3), clone.position);
            Assert.Equal(new Vector3(0, 90, 0), clone.eulerAngles);
            Assert.Equal(new Vector3(2, 2, 2), clone.localScale);
            // AddToPosition makes (2,4,6), and MultiplyWithPosition scales each axis by (1,2,3),
            // giving (2,8,18).
            t.Run("call T.TransformControllModul.AddToPosition 0", "call T.TransformControllModul.MultiplyWithPosition 0", "call T.TransformControllModul.SetLocalScale 0");
            Assert.Equal(new Vector3(2, 8, 18), clone.position);
            // SetParentAndReset puts the clone under Holder with no local offset, so its world
            // position is Holder's (10,0,0), with unit scale and no rotation.
            t.Run("call T.TransformControllModul.SetParentAndReset Holder");
            Assert.Same(t.Find("Holder").transform, clone.parent);
            Assert.Equal(new Vector3(10, 0, 0), clone.position);
            Assert.Equal(Vector3.one, clone.localScale);
            Assert.Equal(Quaternion.identity, clone.localRotation);
        }
    }

    [Fact]
    public void TransformPresetsTellWorldFromLocalSpaceAndIgnoreAnEmptyList()
    {
        using (TestHost t = new TestHost())
        {
            // With no preset entries, SetLocalPosition 0 leaves the child where it was, at
            // Holder's position.
            t.Run("new Holder", "set Holder.Transform.position 10,0,0", "new Child Holder", "new T", "add T TransformControllModul",
                "call T.TransformControllModul.SetTargetTransform Child", "call T.TransformControllModul.SetLocalPosition 0");
            Transform child = t.Find("Child").transform;
            Assert.Equal(new Vector3(10, 0, 0), child.position);
            // Local (1,2,3) under Holder at (10,0,0) gives world (11,2,3). SetPosition then sets
            // world (1,2,3), so local x is 1 − 10 = −9.
            t.Run("set T.TransformControllModul.transformesDatas.0.Position 1,2,3", "call T.TransformControllModul.SetLocalPosition 0");
            Assert.Equal(new Vector3(11, 2, 3), child.position);
            t.Run("call T.TransformControllModul.SetPosition 0");
            Assert.Equal(new Vector3(1, 2, 3), child.position);
            Assert.Equal(new Vector3(-9, 2, 3), child.localPosition);
        }
    }

    [Fact]
    public void LookAtTurnsFollowersToTheTargetKeepingChosenAxesAndFolowCameraStaysUpright()
    {
        using (TestHost t = new TestHost())
        {
            // From (5,0,0) to (0,0,5) the direction is (−5,0,5), a yaw of atan2(−5,5) = −45°, read
            // back as 315°.
            t.Run("new Target", "set Target.Transform.position 0,0,5", "new Follower", "set Follower.Transform.position 5,0,0",
                "new L", "add L LookAtTransform", "set L.LookAtTransform.targetTransform Target", "call L.LookAtTransform.AddFollowerTransform Follower", "wait 0.04");
            Transform follower = t.Find("Follower").transform;
            Assert.Equal(new Vector3(0, 315, 0), follower.eulerAngles);
            // With IngorAxisY on, the yaw stays at 315 while the pitch follows the target. From
            // (−5,5,0) the direction is (5,−5,5): a drop of 5 over a horizontal 5√2, so atan(1/√2)
            // ≈ 35.26°.
            t.Run("call L.LookAtTransform.IngorAxisY true", "set Follower.Transform.position -5,5,0", "wait 0.04");
            Assert.Equal(315f, follower.eulerAngles.y, 3);
            Assert.Equal(35.26f, follower.eulerAngles.x, 2);
            // With the camera flag set before Start, the main camera (at 0, 1.5, 0) becomes the target.
            t.Run("new M", "new Watcher", "set Watcher.Transform.position 0,1.5,4", "add M LookAtTransform",
                "set M.LookAtTransform.UseSceneCameraAsTargetTransform true", "set M.LookAtTransform.lookingTransforms.0 Watcher", "wait 0.04");
            // The watcher is level with the camera and 4 ahead on z, so facing the camera is a
            // 180° turn. The second setup sets the camera target by a call instead and gets the
            // same rotation.
            Assert.Equal(Quaternion.Euler(0, 180, 0), t.Find("Watcher").transform.rotation);
            t.Run("new N", "new Watcher2", "set Watcher2.Transform.position 0,1.5,4", "add N LookAtTransform", "set N.LookAtTransform.lookingTransforms.0 Watcher2",
                "call N.LookAtTransform.SetSceneCameraAsTargetTransform true", "wait 0.04");
            Assert.Equal(Quaternion.Euler(0, 180, 0), t.Find("Watcher2").transform.rotation);
            t.Run("new F", "set F.Transform.position 0,3,3", "add F FolowCamera", "set F.FolowCamera.cam ARCamera", "wait 0.04");
            // F is above the camera and in front of it, yet ends with only the 180° turn and no
            // pitch.
            Assert.Equal(Quaternion.Euler(0, 180, 0), t.Find("F").transform.rotation);
        }
    }

    [Fact]
    public void SmallHelpersDoTheirOneThing()
    {
        using (TestHost t = new TestHost())
        {
            // openOnAwake opens Url once the object starts, and OpenURL opens its argument; both
            // are recorded in that order.
            t.Run("new U", "add U OpenUrlModul", "set U.OpenUrlModul.openOnAwake true", "set U.OpenUrlModul.Url https://shop.example/", "wait 0.04",
                "call U.OpenUrlModul.OpenURL https://shop.example/again");
            Assert.Equal(new[] { "https://shop.example/", "https://shop.example/again" }, Application.openedURLs);
            t.Run("new Target", "new A", "add A AnimEvents", "set A.AnimEvents.currentGAmeObject Target", "call A.AnimEvents.DisableGameCurrentObject");
            Assert.Null(t.Find("Target"));
            t.Run("new C Canvas", "new C1 C", "new C2 C", "set C1.RectTransform.localPosition 0,-100,0", "set C2.RectTransform.localPosition 0,-300,0",
                "add C ContentSizeFitterCustom", "set C.ContentSizeFitterCustom.contentElements.0 C1", "set C.ContentSizeFitterCustom.contentElements.1 C2",
                "wait 0.04", "call C.ContentSizeFitterCustom.UpdateSize");
            Assert.Equal(new Vector2(100, 370), ((RectTransform)t.Find("C").transform).sizeDelta);
            // Both sizes fit cells of half the height: 600 / 2 = 300 and 300 / 2 = 150.
            Assert.Contains("G size (400.00, 600.00) cells (300.00, 300.00)", t.Run("new G Canvas", "set G.RectTransform.sizeDelta 400,600", "add G GridLayoutGroup",
                "add G GridController", "set G.GridController.rect G", "wait 0.04", "show G"));
            Assert.Contains("cells (150.00, 150.00)", t.Run("set G.RectTransform.sizeDelta 400,300", "wait 0.04", "show G"));
            t.Run("new S", "add S pending", "wait 0.1");
            // A z angle of 345° is −15° on the 0–360 scale, reached after 0.1 s.
            Assert.Equal(345f, t.Find("S").transform.eulerAngles.z, 3);
            // The gyro is switched off first, so the check shows that GyroControll turns it on.
            Input.gyro.enabled = false;
            t.Run("new Gy", "add Gy GyroControll", "wait 0.04");
            Assert.True(Input.gyro.enabled);
            // The tap at 540,960 is the centre of the default 1080x1920 screen, aimed from the
            // posed camera toward P's collider two units ahead on z. The last log line must then
            // be the click.
            t.Run("new P", "add P BoxCollider", "add P planeDoubleClick", "set P.Transform.position 0,1.5,2", "pose 0 1.5 0 0 0", "tap 540 960");
            Assert.EndsWith("Error: click\n", t.Log);
        }
    }
}
