// The game's scene, built in code from the project's own classes as the engine would load it
// (engine scenes are not written; art is blank), and the player's input commands, which play the
// XR device's part. The start and the tests share it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using _PROJECT;
using _PROJECT.Components.Drawing;
using _PROJECT.Components.Mole;
using _PROJECT.Multiplayer;
using _PROJECT.Multiplayer.NewBow;
using _PROJECT.Multiplayer.NewXRPlayerTest;
using Audio;
using FishNet.Object;
using TMPro;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using UnityXR;

public class GameScene
{
    private readonly Dictionary<string, Action> _buttons = new();

    public static GameScene Load()
    {
        Engine.Reset();
        var scene = new GameScene();
        Engine.Load(scene.Build);
        Engine.Run(Engine.Step);
        return scene;
    }

    private void Build()
    {
        var player = Node("player", null, 0, 0, 0);
        player.tag = "Player";
        Box(player, 0.4f, 2, 0.4f).center = new Vector3(0, 1, 0);
        player.AddComponent<TeleportationProvider>();
        var head = Node("head", player, 0, 1.6f, 0);
        head.tag = "MainCamera";
        head.AddComponent<Camera>();
        foreach (var (hand, x) in new[] { ("left", -0.2f), ("right", 0.2f) })
        {
            var node = Node(hand, player, x, 1.2f, 0.3f);
            node.AddComponent<XRDirectInteractor>();
            node.AddComponent<NetworkObject>();
        }

        var manager = Node("interaction-manager", null, 0, 0, 0);
        manager.AddComponent<XRMultiplayerInteractionManager>();
        var managerBehaviour = Node("interaction-manager-behaviour", manager, 0, 0, 0);
        managerBehaviour.AddComponent<XRMultiplayerInteractionManagerBehavior>();
        managerBehaviour.AddComponent<NetworkObject>();
        Node("cup", null, 0.6f, 1, 0.3f).AddComponent<XRGrabInteractable>();

        BuildBow(player);
        BuildMoleMachine();
        BuildPainting();
        BuildPortals();

        var audioSource = Engine.Prefab("audio-source");
        Node("audio", null, 0, 0, 0).AddComponent<AudioSourcePool>().audioSourcePrefab = audioSource.AddComponent<AudioSource>();
        var sounds = ScriptableObject.CreateInstance<AudioClipGroup>();
        sounds.audioClips = new List<AudioClip> { AudioClip.Create("blip", 44100, 1, 44100, false), AudioClip.Create("chime", 66150, 1, 44100, false) };
        (sounds.volumeMin, sounds.volumeMax, sounds.pitchMin, sounds.pitchMax, sounds.delay) = (0.5f, 1, 0.8f, 1.2f, 0.5f);
        _buttons["sound"] = sounds.Play;

        Node("name-label", null, 0, 2, 2).AddComponent<PlayerText>();
        Node("ui-label", null, 1, 2, 2).AddComponent<UILookAt>();
        var poster = Node("poster", null, -1, 1.5f, 3);
        poster.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[24] };
        poster.AddComponent<Poster>();
        var floor = Node("floor", null, 0, -0.05f, -5);
        Box(floor, 4, 0.1f, 4);
        floor.AddComponent<WorldSpaceUpTeleportWorldArea>();
    }

    private static void BuildBow(GameObject player)
    {
        var bow = Node("bow", null, -0.2f, 1.2f, 0.5f);
        bow.AddComponent<Bow>();
        bow.AddComponent<NetworkObject>();
        var bowString = Node("string", bow, 0, 0, 0);
        bowString.AddComponent<LineRenderer>();
        var stringRenderer = bowString.AddComponent<StringRenderer>();
        Set(stringRenderer, "start", Node("string-start", bowString, 0, 0.5f, 0).transform);
        Set(stringRenderer, "middle", Node("string-middle", bowString, 0, 0, 0).transform);
        Set(stringRenderer, "end", Node("string-end", bowString, 0, -0.5f, 0).transform);
        Set(Node("notch", bow, 0, 0, 0).AddComponent<TwoHandedBowNotch>(), "stringRenderer", stringRenderer);

        var arrow = Engine.Prefab("arrow");
        arrow.AddComponent<Arrow>();
        arrow.AddComponent<NetworkObject>();
        var body = arrow.AddComponent<Rigidbody>();
        (body.isKinematic, body.useGravity) = (true, false);
        Set(arrow.AddComponent<ArrowCaster>(), "tip", Node("tip", arrow, 0, 0, 0.4f).transform);
        Set(Node("quiver", player, 0.2f, 1.2f, -0.2f).AddComponent<Quiver>(), "arrowPrefab", arrow);
        Box(Node("target", null, 2, 1.2f, 4), 1, 1, 0.2f);
    }

    private void BuildMoleMachine()
    {
        var points = Engine.Prefab("points");
        points.AddComponent<NetworkObject>();
        var popup = points.AddComponent<PointsText>();
        popup.text = points.AddComponent<TMP_Text>();

        var node = Node("machine", null, 0, 0, 5);
        node.AddComponent<NetworkObject>();
        var machine = node.AddComponent<WhackAMoleMachine>();
        machine.scoreText = Node("score", node, -0.5f, 2, 0).AddComponent<TMP_Text>();
        machine.timerText = Node("timer", node, 0.5f, 2, 0).AddComponent<TMP_Text>();
        machine.moles = new List<Mole>();
        for (var i = 0; i < 3; i++)
        {
            var moleNode = Node($"mole{i + 1}", node, (i - 1) * 0.4f, 1, 0);
            Box(moleNode, 0.3f, 0.3f, 0.3f);
            moleNode.AddComponent<NetworkObject>();
            var mole = moleNode.AddComponent<Mole>();
            Set(mole, "pointsTextPrefab", popup);
            machine.moles.Add(mole);
        }
        _buttons["machine"] = machine.SendStartGameRPC;
    }

    private static void BuildPainting()
    {
        var can = Node("spraycan", null, 0.5f, 1, 0.5f);
        can.AddComponent<NetworkObject>();
        var spray = can.AddComponent<SprayGun>();
        spray.trigger = Node("spraycan-trigger", can, 0, -0.05f, 0);
        spray.sprayPart = Node("spraycan-particles", can, 0, 0, 0.1f).AddComponent<ParticleSystem>();
        spray.sprayPoint = Node("spraycan-nozzle", can, 0, 0, 0.1f).transform;
        spray.sprayColor = Color.red;

        var canvas = Node("canvas", null, -3, 1.5f, 2);
        canvas.transform.localScale = new Vector3(2, 1, 0.05f);
        canvas.layer = LayerMask.NameToLayer("Paintable");
        Box(canvas, 1, 1, 1);
        canvas.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        var blank = new Texture2D(128, 128);
        blank.SetPixels(Enumerable.Repeat(Color.white, 128 * 128).ToArray());
        canvas.AddComponent<TextureDrawing>().initialDrawingTexture = blank;
        canvas.AddComponent<NetworkDrawingManager>();
        canvas.AddComponent<NetworkObject>();
    }

    private static void BuildPortals()
    {
        var portals = new[] { CameraPortal("portal1", 6, true), CameraPortal("portal2", 12, true), CameraPortal("portal3", 18, false) };
        (portals[0].targetPortal, portals[1].targetPortal, portals[2].targetPortal) = (portals[1], portals[0], portals[0]);

        var stencils = new[] { StencilPortal("stencil1", -3), StencilPortal("stencil2", -7) };
        (stencils[0].targetPortal, stencils[1].targetPortal) = (stencils[1], stencils[0]);
        stencils[0].occlusionPortal = stencils[0].gameObject.AddComponent<OcclusionPortal>();
        stencils[0].occlusionPortal.open = true;
        stencils[1].destroyAfterTeleport = true;
    }

    private static Portal CameraPortal(string name, float x, bool allowRender)
    {
        var node = PortalFrame(name, x, 0, out var visible, out var invisible);
        var portal = node.AddComponent<Portal>();
        (portal.allowRender, portal.normalVisible, portal.normalInvisible) = (allowRender, visible, invisible);
        portal.portalLCamera = Eye(name + "-left", node);
        portal.portalRCamera = Eye(name + "-right", node);
        var surface = Node(name + "-surface", node, 0, 0, 0);
        surface.transform.localScale = new Vector3(1.2f, 2, 0.01f);
        portal.viewThroughRenderer = surface.AddComponent<MeshRenderer>();
        portal.viewThroughRenderer.sharedMaterial = new Material(Shader.Find("Portal/ViewThrough"));
        return portal;
    }

    private static StencilPortal StencilPortal(string name, float z)
    {
        var node = PortalFrame(name, -8, z, out var visible, out var invisible);
        var portal = node.AddComponent<StencilPortal>();
        (portal.normalVisible, portal.normalInvisible, portal._shouldTeleport) = (visible, invisible, true);
        portal.portalScene = node.AddComponent<PortalScene>();
        portal.portalScene.boxCollider = node.GetComponent<BoxCollider>();
        return portal;
    }

    // A portal's trigger box and its two sides: the visible one faces the player coming from -z.
    private static GameObject PortalFrame(string name, float x, float z, out Transform visible, out Transform invisible)
    {
        var node = Node(name, null, x, 1, z);
        Box(node, 1.5f, 2.5f, 0.5f).isTrigger = true;
        visible = Node(name + "-visible", node, 0, 0, 0).transform;
        invisible = Node(name + "-invisible", node, 0, 0, 0).transform;
        visible.localRotation = Quaternion.Euler(0, 180, 0);
        return node;
    }

    private static Camera Eye(string name, GameObject portal)
    {
        var eye = Node(name, portal, 0, 0, 0);
        var camera = eye.AddComponent<Camera>();
        eye.AddComponent<XRCameraIgnore>();
        return camera;
    }

    private static GameObject Node(string name, GameObject parent, float x, float y, float z)
    {
        var node = new GameObject(name);
        node.transform.SetParent(parent?.transform, false);
        node.transform.localPosition = new Vector3(x, y, z);
        return node;
    }

    private static BoxCollider Box(GameObject node, float x, float y, float z)
    {
        var box = node.AddComponent<BoxCollider>();
        box.size = new Vector3(x, y, z);
        return box;
    }

    // Sets a serialized field, as the engine does when it loads the scene.
    private static void Set(object component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);

    public GameObject Find(string name) =>
        Engine.Roots.OrderBy(root => !root.activeSelf)
            .Select(root => root.name == name ? root.transform : root.transform.FindRecursive(name))
            .FirstOrDefault(found => found != null)?.gameObject ?? throw new KeyNotFoundException($"No object named {name}");

    public void Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            switch (words[0])
            {
                case "move": Find(words[1]).transform.position = Point(words); break;
                case "aim": Find(words[1]).transform.LookAt(Point(words), Vector3.up); break;
                case "grab":
                    Hand(words[1]).Select(Find(words[2]).GetComponent<IXRSelectInteractable>() ?? throw new KeyNotFoundException($"{words[2]} cannot be grabbed"));
                    break;
                case "release": Hand(words[1]).ReleaseAll(); break;
                case "trigger": Hand(words[1]).Trigger(words[2] == "on"); break;
                case "press": (_buttons.GetValueOrDefault(words[1]) ?? throw new KeyNotFoundException($"No button named {words[1]}"))(); break;
                case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "show": Show(Find(words[1])); break;
                case "save":
                    File.WriteAllBytes(words[2], ((Texture2D)Find(words[1]).GetComponent<Renderer>().sharedMaterial.mainTexture).EncodeToPNG());
                    break;
                default: Console.WriteLine($"Unknown command: {line}"); break;
            }
        }
        catch (KeyNotFoundException exception)
        {
            Console.WriteLine(exception.Message);
        }
        catch (Exception exception) when (exception is IndexOutOfRangeException or FormatException)
        {
            Console.WriteLine($"Cannot read: {line}");
        }
    }

    private XRDirectInteractor Hand(string name) =>
        Find(name).GetComponent<XRDirectInteractor>() ?? throw new KeyNotFoundException($"{name} is not a hand");

    private static Vector3 Point(string[] words) => new(
        float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), float.Parse(words[4], CultureInfo.InvariantCulture));

    private static void Show(GameObject node)
    {
        var transform = node.transform;
        var line = $"{node.name}: position {transform.position}, forward {transform.forward}, up {transform.up}";
        if (!node.activeInHierarchy) line += ", inactive";
        foreach (var component in node.GetComponents<Component>())
            line += component switch
            {
                TMP_Text text => $", text \"{text.text}\"",
                ParticleSystem { isPlaying: true } => ", particles playing",
                Renderer { enabled: false } => ", renderer off",
                Renderer { sharedMaterial: { } material } => $", material {material.shader.name}",
                Behaviour { enabled: false } behaviour => $", {behaviour.GetType().Name} off",
                MeshFilter filter => $", uv {string.Join(" ", filter.sharedMesh.uv)}",
                _ => ""
            };
        Console.WriteLine(line);
    }
}
