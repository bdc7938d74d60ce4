/*
 * Tests two kinds of portal. A camera portal places an eye camera at its target, clips that camera
 * at the target surface, and renders into the surface's texture only while the player looks at it.
 * It also moves the player through with position and facing carried over. A stencil portal
 * teleports the player, leaves its occlusion closed, and re-arms only after the player has walked
 * away. Portal eye cameras are also kept off XR device tracking.
 */
using UnityEngine;
using UnityEngine.XR;
using Xunit;

public class PortalTests
{
    // Whether the eye camera's near plane lets a point through.
    private static bool Drawn(Camera eye, Vector3 point)
    {
        var clip = eye.projectionMatrix * eye.worldToCameraMatrix * new Vector4(point.x, point.y, point.z, 1);
        // Clip space here runs z from -w to w, so a point with z below -w lies in front of the
        // near plane and is cut away.
        return clip.z >= -clip.w;
    }

    [Fact]
    public void ACameraPortalShowsItsTargetWhileInViewAndTakesThePlayerThrough()
    {
        var scene = Play.Scene("move player 6 0 -3", "wait 0.02");
        var eye = scene.Find("portal1-left").GetComponent<Camera>();
        var surface = scene.Find("portal1-surface").GetComponent<Renderer>();
        Play.Near(new Vector3(12, 1.6f, 3), eye.transform.position);
        Play.Near(new Vector3(0, 0, -1), eye.transform.forward);
        // The eye sits at (12, 1.6, 3) looking down -z, and its near plane falls between z 1 and z
        // -2, so anything between the eye and that plane is hidden.
        Assert.False(Drawn(eye, new Vector3(12, 1.6f, 1)));
        Assert.True(Drawn(eye, new Vector3(12, 1.6f, -2)));
        Assert.Same(eye.targetTexture, surface.sharedMaterial.GetTexture("_TexL"));

        scene.Do("aim head 6 1.6 -10");
        scene.Do("wait 0.02");
        // Looking away swaps the surface to a plain colour shader and turns the eye off. Looking
        // back restores both.
        Assert.Equal("Unlit/Color", surface.sharedMaterial.shader.name);
        Assert.False(eye.enabled);
        scene.Do("aim head 6 1.6 10");
        scene.Do("wait 0.02");
        Assert.Equal("Portal/ViewThrough", surface.sharedMaterial.shader.name);
        Assert.True(eye.enabled);

        var player = scene.Find("player").transform;
        scene.Do("move player 6 0 -0.1");
        scene.Do("wait 1.5");
        // Entering at (6, 0, -0.1) comes out at (12, 0, 0.1) facing -z, mirrored across z 0.
        Play.Near(new Vector3(12, 0, 0.1f), player.position);
        Play.Near(new Vector3(0, 0, -1), player.forward);

        // Portal3's eye is inactive and its surface is hidden, and walking into it leaves the
        // player where they stepped.
        Assert.False(scene.Find("portal3-left").activeInHierarchy);
        Assert.False(scene.Find("portal3-surface").GetComponent<Renderer>().enabled);
        scene.Do("move player 18 0 -0.1");
        scene.Do("wait 0.1");
        Play.Near(new Vector3(18, 0, -0.1f), player.position);
    }

    [Fact]
    public void APortalArrivedAtTakesThePlayerBackOneSecondAfterTheyLeaveIt()
    {
        var scene = Play.Scene("move player 6 0 -0.1", "wait 0.1", "move player 12 0 -3", "wait 1.1", "move player 12 0 -0.1", "wait 0.1");
        Play.Near(new Vector3(6, 0, 0.1f), scene.Find("player").transform.position);

        scene = Play.Scene("move player -8 0 -7.1", "wait 0.1");
        var arrival = scene.Find("stencil1").GetComponent<StencilPortal>();
        Assert.False(arrival._shouldTeleport);
        scene.Do("move player -8 0 -5");
        scene.Do("wait 1.1");
        // Just after arriving at stencil1, it will not send the player back. Once they walk away
        // and wait over a second, it will.
        Assert.True(arrival._shouldTeleport);
    }

    [Fact]
    public void AStencilPortalTakesThePlayerThroughTogglesItsOcclusionAndCanRemoveItself()
    {
        var scene = Play.Scene("move player -8 0 -3.1", "wait 0.02");
        Play.Near(new Vector3(-8, 0, -6.9f), scene.Find("player").transform.position);
        Assert.False(scene.Find("stencil1").GetComponent<OcclusionPortal>().open);

        scene.Do("wait 0.4");
        Assert.NotNull(scene.Find("stencil2"));
        scene.Do("wait 0.2");
        // stencil2 still exists 0.4 s after the teleport and is gone by 0.6 s.
        Assert.Contains("No object named stencil2", Play.Output(scene, "show stencil2"));
    }

    [Fact]
    public void PortalEyeCamerasAreKeptFromTheXRDevice()
    {
        var scene = Play.Scene();
        Assert.Contains(scene.Find("portal3-right").GetComponent<Camera>(), XRDevice.untrackedCameras);
        Assert.DoesNotContain(scene.Find("head").GetComponent<Camera>(), XRDevice.untrackedCameras);
    }
}
