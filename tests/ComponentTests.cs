using Xunit;

public class ComponentTests
{
    [Fact]
    public void StepTimerCountsDownOnTheFrameLoop()
    {
        using (TestHost t = new TestHost())
        {
            t.Run("new Timer", "add Timer TimerModul", "new Shown Canvas", "add Shown Text", "add Shown ValueDisplayer",
                "set Shown.ValueDisplayer.displayText2D Shown",
                "listen Timer.TimerModul.OnTimerStepDone Shown.ValueDisplayer.DisplayText Timer",
                "call Timer.TimerModul.StartStepTimer 2.5");
            Assert.Contains("Shown \"\"", t.Run("wait 0.9", "show Shown"));
            Assert.Contains("Shown \"1.5\"", t.Run("wait 0.2", "show Shown"));
            Assert.Contains("Shown \"-0.5\"", t.Run("wait 2", "show Shown"));
        }
    }
}
