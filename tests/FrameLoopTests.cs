/*
 * Checks that DeActivateWithDelay deactivates its listed objects once its delay has passed,
 * disables itself, and starts timing again when it is re-enabled.
 */
using UnityEngine;
using Xunit;

public class FrameLoopTests : EngineTest
{
    [Fact]
    public void DeActivateWithDelayHidesItsObjectsAfterTheDelayAndStopsItself()
    {
        var target = new GameObject("target");
        var holder = new GameObject("holder");
        // The holder stays inactive while the script is set up, so its objects and delay are in
        // place when activation enables it.
        holder.SetActive(false);
        var script = holder.AddComponent<DeActivateWithDelay>();
        script.objects = new[] { target };
        script.delay = 0.5f;
        holder.SetActive(true);

        // 0.4 s is before the 0.5 s delay and 0.6 s is past it.
        Run(0.4f);
        Assert.True(target.activeSelf);
        Run(0.2f);
        Assert.False(target.activeSelf);
        Assert.False(script.enabled);

        // enabling again resets its timer through OnEnable
        target.SetActive(true);
        script.enabled = true;
        Run(0.3f);
        Assert.True(target.activeSelf);
    }
}
