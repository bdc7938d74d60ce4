/*
 * Covers several scene components: a pooled, rate-limited sound group, labels that turn toward the
 * camera, a poster's UV layout, and teleporting to a floor point aimed at by the left hand.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void TheSoundGroupPlaysAFreePooledSourceAtMostOncePerDelay()
    {
        var scene = Play.Scene("press sound");
        var pool = scene.Find("audio").transform;
        int Playing() => pool.Cast<Transform>().Count(source => source.GetComponent<AudioSource>().isPlaying);
        var first = pool.GetComponentInChildren<AudioSource>();
        Assert.True(first.isPlaying);
        Assert.InRange(first.volume, 0.5f, 1);
        Assert.InRange(first.pitch, 0.8f, 1.2f);

        // The second press comes within the delay and plays nothing new. After 0.6 s a second
        // source starts while the first still plays.
        scene.Do("press sound");
        Assert.Equal(1, Playing());
        scene.Do("wait 0.6");
        scene.Do("press sound");
        Assert.Equal(2, Playing());
        scene.Do("wait 2");
        scene.Do("press sound");
        // Later presses reuse a free source, so the pool stays at two.
        Assert.Equal(2, pool.Cast<Transform>().Count());
        Assert.True(first.isPlaying);
    }

    [Fact]
    public void TheNameLabelFacesTheCameraAndTheUILabelSharesItsOrientation()
    {
        var scene = Play.Scene("move head 3 1 0", "aim head 0 1 5", "wait 0.02");
        Play.Near(new Vector3(3, -1, -2).normalized, scene.Find("name-label").transform.forward);
        // The UI label's forward equals the head's look direction, from (3, 1, 0) to (0, 1, 5).
        Play.Near(new Vector3(-3, 0, 5).normalized, scene.Find("ui-label").transform.forward);
    }

    [Fact]
    public void ThePosterShowsThePictureOnItsFirstFourVerticesOnly()
    {
        var uv = Play.Scene().Find("poster").GetComponent<MeshFilter>().sharedMesh.uv;
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) }, uv[..4]);
        Assert.All(uv[4..], corner => Assert.Equal(new Vector2(-1, -1), corner));
    }

    [Fact]
    public void ReleasingTheTeleportAimOnTheFloorMovesThePlayerThereUpright()
    {
        var scene = Play.Scene();
        var player = scene.Find("player").transform;
        player.rotation = Quaternion.Euler(10, 0, 20);
        Array.ForEach(new[] { "move left 0 1 -0.5", "aim left 0.5 0 -4", "grab left floor", "release left", "wait 0.02" }, scene.Do);
        // The player, tilted beforehand, lands on the aimed floor point with its up vector
        // restored to world up.
        Play.Near(new Vector3(0.5f, 0, -4), player.position);
        Play.Near(Vector3.up, player.up);
    }
}
