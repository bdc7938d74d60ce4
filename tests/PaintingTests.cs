/*
 * Sprays paint from the spraycan onto a 256 x 128 canvas texture and measures how far the red
 * paint spreads. It then checks that a starting client shows the painted texture, that textures
 * written and read through FishNet's Writer and Reader keep their alpha, and that a bad length
 * prefix gives null.
 */
using System.Linq;
using _PROJECT.Components.Drawing;
using FishNet.Serializing;
using UnityEngine;
using Xunit;

public class PaintingTests
{
    private const string Spray = "grab right spraycan|move right -3 1.5 1.7|wait 0.02|trigger right on|wait 0.2";

    // How far from the canvas's centre the red paint on its 256 x 128 texture reaches, or -1.
    private static float PaintReach(Texture2D texture) => Enumerable.Range(0, 256 * 128)
        .Where(i => texture.GetPixel(i % 256, i / 256).g == 0).Select(i => new Vector2(i % 256 - 128, i / 256 - 64).magnitude).DefaultIfEmpty(-1).Max();

    [Fact]
    public void TheTriggerSpraysSplatsSizedByDistanceOnlyWithinReach()
    {
        var scene = Play.Scene(Spray.Split('|'));
        var canvas = scene.Find("canvas").GetComponent<TextureDrawing>().CurrentTexture;
        Assert.True(scene.Find("spraycan-particles").GetComponent<ParticleSystem>().isPlaying);
        // While the trigger is held, its transform tilts so its up vector leans toward +x.
        // Releasing the trigger restores straight up.
        Assert.True(scene.Find("spraycan-trigger").transform.up.x > 0.1f);
        // 0.175 m from the wall of 0.5 m reach: a splat of 35 pixels.
        Assert.InRange(PaintReach(canvas), 30, 36);

        scene.Do("trigger right off");
        Assert.False(scene.Find("spraycan-particles").GetComponent<ParticleSystem>().isPlaying);
        Play.Near(Vector3.up, scene.Find("spraycan-trigger").transform.up);
        // From (-2.5, 1.5, 1) the wall is out of reach, so spraying prints No hit and the paint
        // reach stays the same.
        Assert.Contains("No hit", Play.Output(scene, "move right -2.5 1.5 1", "wait 0.02", "trigger right on", "wait 0.2"));
        Assert.InRange(PaintReach(canvas), 30, 36);
    }

    [Fact]
    public void AClientThatStartsKeepsThePaintedCanvasWhichTravelsAsPng()
    {
        var scene = Play.Scene(Spray.Split('|'));
        var canvas = scene.Find("canvas");
        canvas.GetComponent<NetworkDrawingManager>().OnStartClient();
        var shown = (Texture2D)canvas.GetComponent<Renderer>().sharedMaterial.mainTexture;
        Assert.Equal(256, shown.width);
        Assert.True(PaintReach(shown) > 0);

        var writer = new Writer();
        writer.WriteTexture2D(shown);
        var copy = new Reader(writer.GetArraySegment()).ReadTexture2D();
        // Only alpha is compared, pixel by pixel, within 0.002 for each of the 32768 pixels.
        Assert.All(Enumerable.Range(0, 256 * 128), i => Assert.Equal(shown.GetPixel(i % 256, i / 256).a, copy.GetPixel(i % 256, i / 256).a, 0.002f));
    }

    [Fact]
    public void ALengthPrefixBeyondWhatRemainsGivesNullAndAnError()
    {
        var writer = new Writer();
        writer.WriteInt32(100);
        writer.WriteBytes(new byte[10], 0, 10);
        // The prefix announces 100 bytes, but only 10 follow.
        Assert.Contains("Error: Failed to load texture", Play.Output(() => Assert.Null(new Reader(writer.GetArraySegment()).ReadTexture2D())));
    }
}
