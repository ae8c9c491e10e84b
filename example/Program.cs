// The start: plays Unity's part. It builds what the scenes and prefabs would hold, presses what a
// player presses, runs frames and prints what the scripts log ("--" lines are its own).
using System;
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.InputSystem;

// Scenes.Make adds LobbyCreator to an active object, so it wakes at once with Awake and then
// OnEnable. Its Start waits for a Frame, and the next line runs that Frame before Create is
// called.
Console.WriteLine("-- Host machine: menu");
(NetworkManager hostNet, LobbyManager hostLobbies) = Scenes.Machine("Host");
LobbyCreator creator = Scenes.Make("LobbyCreator").AddComponent<LobbyCreator>();
PlayerLoop.Frame();
creator.Create();

Console.WriteLine("-- Client machine: menu");
(NetworkManager clientNet, LobbyManager clientLobbies) = Scenes.Machine("Client");
PlayerLoop.Frame();
GameObject content = Scenes.Finder();
// Printed before another Frame, so the rows show only what the finder did on waking, before its
// Start.
Console.WriteLine("-- Rows: " + string.Join("; ", Scenes.Rows(content)));
PlayerLoop.Frame();
// Joins through the first row. With no rows, GetChild(0) throws, since it indexes the children
// list directly.
content.transform.GetChild(0).GetComponent<LobbyDataDisplayer>().JoinLobby();
Console.WriteLine($"-- Client connected: {clientNet.IsListening}, client id {clientNet.LocalClientId}");
// Four half-second frames pass two seconds. A coroutine waiting 1.5 s, for example, drops to 1.0,
// 0.5 and 0 and resumes on the third.
for (int i = 0; i < 4; i++) PlayerLoop.Frame(0.5f);
Console.WriteLine("-- Rows after polling: " + string.Join("; ", Scenes.Rows(content)));

Console.WriteLine("-- Host changes the scene");
// Without this, the client's manager, enabled last, would still be the Singleton when the host
// changes the scene.
Scenes.Switch(hostNet);
hostLobbies.ChangeScene("Game");
Console.WriteLine($"-- Active scene: host {hostNet.SceneManager.ActiveScene}, client {clientNet.SceneManager.ActiveScene}");

Console.WriteLine("-- Game scene");
var level = new Level();
PlayerLoop.Frame();
Console.WriteLine($"-- Player at {level.player.transform.position}, cursor {Cursor.lockState}, version text \"{level.version.GetComponent<TextMeshProUGUI>().text}\"");
Console.WriteLine($"-- Looking at the cube: outline {level.cube.GetComponent<Outline>().enabled}, name shown \"{level.itemName.GetComponent<TextMeshProUGUI>().text}\"");
Scenes.Press("<Keyboard>/e");
Scenes.Press("<Keyboard>/space");
Scenes.Hold("<Keyboard>/space", 0f, 3);
Console.WriteLine($"-- In the air at {level.player.transform.position}");
Scenes.Hold("<Keyboard>/space", 0f, 10);
Console.WriteLine($"-- Landed at {level.player.transform.position}");
Scenes.Hold("<Gamepad>/leftStick", new Vector2(1, 0), 5);
Console.WriteLine($"-- Walked right to {level.player.transform.position}; crate velocity {level.crate.GetComponent<Rigidbody>().velocity}");
foreach (int damage in new[] { 30, 100 })
{
    level.player.GetComponent<IDamagable>().TakeDamage(damage);
    Console.WriteLine($"-- Took {damage} damage: health bar {level.healthBar.GetComponent<UnityEngine.UI.Image>().fillAmount}");
}
// Rotate turns the camera 90 degrees about its own y axis. Its forward goes from (0, 0, 1) to (1,
// 0, 0), away from the cube at z 4.
level.camera.transform.Rotate(0, 90, 0);
PlayerLoop.Frame();
Console.WriteLine($"-- Looking away: outline {level.cube.GetComponent<Outline>().enabled}, name shown \"{level.itemName.GetComponent<TextMeshProUGUI>().text}\"");

Console.WriteLine("-- Quit");
// Sends OnApplicationQuit to every component in the scene, active or not. That includes the
// objects of both machines, since they share one process.
PlayerLoop.Quit();

// What the scenes and prefabs hold, built as Unity would load them: serialized fields set before the object wakes.
public static class Scenes
{
    /// <summary>
    /// The object is built active, switched off if asked, and only then parented. Under an inactive
    /// parent it is not live, so components added to it later don't wake until that parent is
    /// activated.
    /// </summary>
    public static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent);
        return go;
    }

    // One machine's menu: its NetworkManager with the transport, and its LobbyManager.
    public static (NetworkManager, LobbyManager) Machine(string name)
    {
        GameObject network = Make(name + " NetworkManager");
        network.AddComponent<UnityTransport>();
        // AddComponent wakes the NetworkManager on this live object, and its OnEnable makes it the
        // Singleton. So the machine built last is the current one.
        return (network.AddComponent<NetworkManager>(), Make(name + " LobbyManager").AddComponent<LobbyManager>());
    }

    // Enabling a machine's manager makes it the Singleton.
    public static void Switch(NetworkManager machine)
    {
        // Setting enabled sends a message only when the value changes, so the manager is turned
        // off first. Setting true alone on an enabled manager would not run OnEnable.
        machine.enabled = false;
        machine.enabled = true;
    }

    // The lobby list: a LobbyFinder, its content object and the row prefab. Returns the content.
    public static GameObject Finder()
    {
        // The prefab stays inactive, so its own LobbyDataDisplayer never wakes. Instantiate
        // activates each copy after pointing the copy's fields at the copy's own texts.
        GameObject prefab = Make("LobbyRow", active: false);
        LobbyDataDisplayer row = prefab.AddComponent<LobbyDataDisplayer>();
        foreach (string field in new[] { "lobbyNameText", "playersInLobby", "lobbyDifficulty", "lobbyMap" })
            row.Set(field, Make(field, prefab.transform).AddComponent<TextMeshProUGUI>());
        GameObject content = Make("Content");
        // Built inactive so that LobbyFinder's Awake and OnEnable run only after SetActive finds
        // both fields set. Set returns the component, so the calls chain.
        GameObject finder = Make("LobbyFinder", active: false);
        finder.AddComponent<LobbyFinder>().Set("ContentHolder", content).Set("LobbyDataPrefab", prefab);
        finder.SetActive(true);
        return content;
    }

    public static string[] Rows(GameObject content) => content.transform.Cast<Transform>()
        .Select(row => string.Join(" ", row.Cast<Transform>().Select(text => text.GetComponent<TextMeshProUGUI>().text))).ToArray();

    /// <summary>
    /// The press is set before the frame, so actions bound to the control are performed before that
    /// frame's Update. Setting 0 afterwards performs nothing.
    /// </summary>
    public static void Press(string control)
    {
        InputSystem.Set(control, 1f);
        PlayerLoop.Frame();
        InputSystem.Set(control, 0f);
    }

    // Holds a control at a value for some frames of 0.1 s, then lets it go.
    public static void Hold(string control, object value, int frames)
    {
        InputSystem.Set(control, value);
        for (int i = 0; i < frames; i++) PlayerLoop.Frame(0.1f);
        // The release value keeps the stored type. A stick read as Vector2 would fail to unbox a
        // stored float.
        InputSystem.Set(control, value is Vector2 ? new Vector2() : 0f);
    }
}

// The game scene: its managers and UI, the spawn points, the ground, a cube to look at, a crate to push, the camera and the player.
public class Level
{
    public readonly GameObject player, cube, crate, camera, itemName, version, healthBar;

    /// <summary>
    /// owner becomes the player's OwnerClientId. The default 0 matches a manager whose
    /// LocalClientId is 0, as StartHost sets it.
    /// </summary>
    public Level(ulong owner = 0)
    {
        Scenes.Make("GameManager").AddComponent<GameManager>();
        Scenes.Make("InputManager").AddComponent<InputManager>();
        Scenes.Make("GameScene").AddComponent<GameScene>();
        version = Scenes.Make("Version");
        version.AddComponent<TextMeshProUGUI>();
        version.AddComponent<VersionDisplay>();
        var events = new EventManager();
        // Inactive until eventManager is set, so ItemNameDisplayText wakes with it. The same
        // EventManager instance also goes to PlayerInteractionSystem below.
        itemName = Scenes.Make("ItemName", active: false);
        itemName.AddComponent<TextMeshProUGUI>();
        itemName.AddComponent<ItemNameDisplayText>().Set("eventManager", events);
        itemName.SetActive(true);

        GameObject spawns = Scenes.Make("SpawnManager");
        Scenes.Make("Spawn 0", spawns.transform).transform.position = new Vector3(0, 1, 0);
        Scenes.Make("Spawn 1", spawns.transform).transform.position = new Vector3(0, 1, -3);
        Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
        cube = Box("Cube", new Vector3(0, 1.5f, 4), new Vector3(1, 1, 1));
        // Layer 6 is the one bit in castMask (1 << 6 = 64). The crate's layer 8 is in pushLayers
        // (1 << 8 = 256), and the ground's layer 0 is in neither.
        cube.layer = 6;
        cube.AddComponent<ObservableObject>();
        cube.AddComponent<ObjectDataHolder>().Name = "Cube";
        cube.AddComponent<InteractableObject>();
        crate = Box("Crate", new Vector3(3, 0.5f, 0), new Vector3(1, 1, 1));
        crate.layer = 8;
        crate.AddComponent<Rigidbody>();
        camera = Scenes.Make("Main Camera");
        // The camera sits at the cube's centre height of 1.5, with the cube 4 ahead along z,
        // within castLength 5.
        camera.transform.position = new Vector3(0, 1.5f, 0);
        camera.AddComponent<Camera>();

        // Built inactive so every component gets its fields before SetActive(true) wakes them, in
        // the order they were added.
        player = Scenes.Make("Player", active: false);
        player.AddComponent<CharacterController>();
        player.AddComponent<PlayerMovementSystem>().Set("movementSpeed", 5f).Set("runSpeed", 10f).Set("gravitySpeed", 20f).Set("jumpHeight", 6f).Set("rotationSense", 0.9f);
        player.AddComponent<PlayerInteractionSystem>().Set("castLength", 5).Set("castMask", (LayerMask)(1 << 6)).Set("eventManager", events);
        healthBar = Scenes.Make("HealthBar");
        healthBar.AddComponent<PlayerHealthBar>().Set("image", healthBar.AddComponent<UnityEngine.UI.Image>());
        player.AddComponent<PlayerHealthSystem>().Set("healthBar", healthBar.GetComponent<PlayerHealthBar>());
        player.AddComponent<SpawnManager>().Set("spawnPoses", new Transform[0]); // an unset serialized array loads empty
        player.AddComponent<NetworkObject>().OwnerClientId = owner;
        player.AddComponent<PlayerNetworkSystem>().Set("fpsCam", Scenes.Make("FirstPersonCamera", player.transform).AddComponent<CinemachineCamera>());
        BasicRigidBodyPush push = player.AddComponent<BasicRigidBodyPush>();
        push.canPush = true;
        push.pushLayers = 1 << 8;
        player.SetActive(true);
    }

    public static GameObject Box(string name, Vector3 position, Vector3 size)
    {
        GameObject box = Scenes.Make(name);
        box.transform.position = position;
        box.AddComponent<BoxCollider>().size = size;
        return box;
    }
}
