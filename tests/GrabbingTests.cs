/*
 * Checks that grabbing and releasing a networked object, the bow, is logged on both server and
 * client and moves the bow with the hand. A cup is selected and released locally with no server
 * traffic.
 */
using _PROJECT.Multiplayer;
using FishNet.Object;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;

public class GrabbingTests
{
    [Fact]
    public void GrabsAndReleasesOfNetworkedObjectsGoThroughTheServerToEveryClient()
    {
        var scene = Play.Scene();
        var grab = Play.Output(scene, "grab left bow", "move left 1 1 1", "wait 0.02");
        Assert.Contains("[SERVER] Received SelectEnter for bow to left", grab);
        Assert.Contains("[CLIENT] Recieved SelectEnter from server for bow to left", grab);
        var bow = scene.Find("bow").transform;
        Play.Near(new Vector3(1, 1, 1), bow.position);

        var release = Play.Output(scene, "release left", "move left 0 1 1", "wait 0.02");
        Assert.Contains("[SERVER] Received SelectExit for bow to left", release);
        Assert.Contains("[CLIENT] Recieved SelectExit from server for bow to left", release);
        // After release the bow stays where the hand left it and does not follow the hand to x 0.
        Play.Near(new Vector3(1, 1, 1), bow.position);

        var cup = scene.Find("cup").GetComponent<XRGrabInteractable>();
        Assert.DoesNotContain("[SERVER]", Play.Output(scene, "grab left cup"));
        Assert.True(cup.isSelected);
        Assert.DoesNotContain("[SERVER]", Play.Output(scene, "release left"));
        Assert.False(cup.isSelected);

        var behaviour = scene.Find("interaction-manager-behaviour").GetComponent<XRMultiplayerInteractionManagerBehavior>();
        var left = scene.Find("left").GetComponent<NetworkObject>();
        var machine = scene.Find("machine").GetComponent<NetworkObject>();
        // Calling the broadcast request directly, with the machine's network object as the second
        // argument, logs a server warning about an unexpected null.
        Assert.Contains("Warning: [SERVER] Unexpected null", Play.Output(() => behaviour.RequestSelectEnterBroadcastRPC(left, machine)));
    }
}
