/*
 * Drives the bow through scripted hand commands. An arrow taken from the quiver is nocked on the
 * notch, drawn by moving the right hand, released, and then followed through its flight, landing
 * and timed removal. The second test checks the launch velocity for a known draw.
 */
using UnityEngine;
using Xunit;

public class BowTests
{
    [Fact]
    public void AnArrowFromTheQuiverIsNockedDrawnAndLaunchedAndSticksInTheTarget()
    {
        var scene = Play.Scene("grab right quiver", "move left 2 1.2 1", "grab left bow", "wait 0.02", "grab right notch");
        var arrow = scene.Find("arrow(Clone)");
        Assert.Same(scene.Find("notch").transform, arrow.transform.parent);

        scene.Do("move right 2 1.2 0.7");
        scene.Do("wait 0.02");
        // The string's second point follows the drawing hand. A 0.3 m draw of the 0.5 m maximum is
        // the 0.6 pull that the release prints.
        Play.Near(new Vector3(2, 1.2f, 0.7f), scene.Find("string").GetComponent<LineRenderer>().GetPosition(1));
        Assert.Contains("pull amount 0.6", Play.Output(scene, "release right"));
        Play.Near(new Vector3(2, 1.2f, 1), scene.Find("string-middle").transform.position);

        scene.Do("wait 1");
        var struck = arrow.transform.position;
        Assert.InRange(struck.z, 3.4f, 3.9f);
        Assert.InRange(struck.y, 1, 1.19f);
        // The arrow is still there 29.8 s after release and is gone by 30.1 s.
        scene.Do("wait 28.8");
        Play.Near(struck, arrow.transform.position);
        Assert.True(arrow.activeSelf);
        scene.Do("wait 0.3");
        Assert.False(arrow.activeSelf);

        // The right hand took no new arrow, so grabbing the notch again launches nothing, and the
        // string still springs back.
        Assert.DoesNotContain("Launching", Play.Output(scene, "grab right notch", "move right 2 1.2 0.7", "release right"));
        Play.Near(new Vector3(2, 1.2f, 1), scene.Find("string-middle").transform.position);
    }

    [Fact]
    public void TheLaunchForceIsThePullTimesTheSpeedAlongTheDraw()
    {
        var scene = Play.Scene("grab right quiver", "move left 0 1.5 1", "grab left bow", "wait 0.02", "grab right notch",
            "move right 0.1 1.4 0.8", "release right");

        // A draw of (0.1, 0.1, 0.2) pulls 0.49 of 0.5 m: 2000 x 0.49 along it, for one 0.02 s step.
        Play.Near(new Vector3(-8, 8, 16), scene.Find("arrow(Clone)").GetComponent<Rigidbody>().velocity);
    }
}
