using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the player's input on a freshly loaded scene, as the start does.
public static class Play
{
    public static GameScene Scene(params string[] commands)
    {
        var scene = GameScene.Load();
        foreach (var command in commands) scene.Do(command);
        return scene;
    }

    // What the game prints while the commands run.
    public static string Output(GameScene scene, params string[] commands) => Output(() => Array.ForEach(commands, scene.Do));

    public static string Output(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");
}
