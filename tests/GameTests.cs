/*
 * Each test builds a started host and a Level, drives Unity frames and simulated input, then
 * checks positions, UI components and the captured log. Positions are compared as Vector3 strings,
 * so every check holds to two decimals. Several tests hand the local player to client 1 by
 * changing its NetworkObject owner, to show that input, interaction and the first-person camera
 * follow ownership rather than the object itself.
 */
using Unity.Cinemachine;
using Unity.Netcode;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class GameTests : SceneTest
{
    private readonly NetworkManager host;
    private readonly Level level;

    /// <summary>
    /// The host is started before the Level is made, so the level's objects come up on a machine
    /// that is already running as host.
    /// </summary>
    public GameTests()
    {
        (host, _) = Scenes.Machine("Host");
        host.StartHost();
        level = new Level();
    }

    /// <summary>
    /// Vector3.ToString rounds to two decimals, so comparing strings ignores float noise such as
    /// 2.4999.
    /// </summary>
    private string Position => level.player.transform.position.ToString();

    private static GameObject Player(string name, ulong owner)
    {
        // Made inactive so the spawnPoses field and the owner id are already set when the
        // components' Awake and OnEnable run on SetActive(true).
        GameObject player = Scenes.Make(name, active: false);
        player.AddComponent<SpawnManager>().Set("spawnPoses", new Transform[0]);
        player.AddComponent<NetworkObject>().OwnerClientId = owner;
        player.SetActive(true);
        return player;
    }

    [Fact]
    public void DamageLowersTheBarAndStopsAtZero()
    {
        PlayerLoop.Frame();
        Image bar = level.healthBar.GetComponent<Image>();
        // A full-health player shows a full bar after the first frame.
        Assert.Equal(1f, bar.fillAmount);
        level.player.GetComponent<IDamagable>().TakeDamage(30);
        // 30 damage lowers the fill by 0.3 with no frame in between; the further 100 would go
        // below zero, and the bar must stop at 0.
        Assert.Equal(0.7f, bar.fillAmount);
        level.player.GetComponent<IDamagable>().TakeDamage(100);
        PlayerLoop.Frame();
        Assert.Equal(0f, bar.fillAmount);
    }

    [Fact]
    public void SpawnTakesThePointOfTheOwnersClientId()
    {
        PlayerLoop.Frame();
        // The level's own player, owner 0, lands on (0, 1, 0).
        Assert.Equal("(0.00, 1.00, 0.00)", Position);
        // Both run on the host machine, as every machine holds every player.
        GameObject second = Player("Second", 1);
        GameObject past = Player("Past", 2);
        PlayerLoop.Frame();
        // Owner 1 gets the point at z = -3, while owner 2 has no point here and stays at the
        // origin where it was made.
        Assert.Equal(("(0.00, 1.00, -3.00)", "(0.00, 0.00, 0.00)"), (second.transform.position.ToString(), past.transform.position.ToString()));
        // With the scene's SpawnManager object renamed, a new owner-0 player logs that none was
        // found and is left at the origin.
        GameObject.Find("SpawnManager").name = "Spawns";
        GameObject lost = Player("Lost", 0);
        PlayerLoop.Frame();
        Assert.Contains("Error: SpawnManager not found in the scene.", Log);
        Assert.Equal("(0.00, 0.00, 0.00)", lost.transform.position.ToString());
    }

    [Fact]
    public void MovementWalksRunsAndTurnsAlongTheFacing()
    {
        PlayerLoop.Frame();
        // Five forward frames walk 0.5 each, taking z from 0 to 2.5.
        Scenes.Hold("<Gamepad>/leftStick", new Vector2(0, 1), 5);
        Assert.Equal("(0.00, 1.00, 2.50)", Position);
        InputSystem.Set("<Keyboard>/leftShift", 1f);
        // With left Shift held, one forward frame runs 1.0, to 3.5.
        Scenes.Hold("<Gamepad>/leftStick", new Vector2(0, 1), 1);
        Assert.Equal("(0.00, 1.00, 3.50)", Position);
        // Backward with Shift still held moves only 0.5, from 3.5 to 3.0.
        Scenes.Hold("<Gamepad>/leftStick", new Vector2(0, -1), 1);
        InputSystem.Set("<Keyboard>/leftShift", 0f);
        Assert.Equal("(0.00, 1.00, 3.00)", Position);
        // A 10-unit mouse delta turns the facing to +x, so the next forward frame adds 0.5 to x
        // and leaves z at 3.
        Scenes.Hold("<Mouse>/delta", new Vector2(10, 0), 1);
        Scenes.Hold("<Gamepad>/leftStick", new Vector2(0, 1), 1);
        Assert.Equal("(0.50, 1.00, 3.00)", Position);
        // Another machine's player doesn't follow this machine's input.
        level.player.GetComponent<NetworkObject>().OwnerClientId = 1;
        Scenes.Press("<Keyboard>/space");
        Scenes.Hold("<Gamepad>/leftStick", new Vector2(0, 1), 1);
        // Neither the jump nor the stick moves the unowned player, and nothing logs "Jumped".
        Assert.Equal(("(0.50, 1.00, 3.00)", 0), (Position, Count("Jumped")));
    }

    [Fact]
    public void JumpRisesAndFallsBackWithoutSteeringInTheAir()
    {
        PlayerLoop.Frame();
        Scenes.Press("<Keyboard>/space");
        // Three frames after the jump lift y from 1 to 2.2 while the sideways stick leaves x at 0.
        Scenes.Hold("<Gamepad>/leftStick", new Vector2(1, 0), 3);
        Assert.Equal("(0.00, 2.20, 0.00)", Position);
        // Ten frames with Space released bring the player down; one more frame must leave it below
        // 1.1 and exactly where it landed.
        Scenes.Hold("<Keyboard>/space", 0f, 10);
        string landed = Position;
        PlayerLoop.Frame();
        Assert.True(level.player.transform.position.y < 1.1f);
        Assert.Equal(landed, Position);
    }

    [Fact]
    public void LookingOutlinesAndNamesTheCubeWithinLengthAndMask()
    {
        Outline outline = level.cube.GetComponent<Outline>();
        TextMeshProUGUI text = level.itemName.GetComponent<TextMeshProUGUI>();
        PlayerLoop.Frame();
        // At the start the camera looks at the cube, so it is outlined and its name is shown.
        Assert.Equal((true, "Cube"), (outline.enabled, text.text));
        // Turned 90 degrees away, the outline switches off and the text is cleared to null.
        level.camera.transform.Rotate(0, 90, 0);
        PlayerLoop.Frame();
        Assert.Equal((false, null), (outline.enabled, text.text));
        level.camera.transform.Rotate(0, -90, 0);
        // Facing the cube again but on layer 0, outside the mask, it stays without an outline.
        level.cube.layer = 0;
        PlayerLoop.Frame();
        Assert.False(outline.enabled);
        level.cube.layer = 6;
        // Back on layer 6, but with the camera moved to z = -2 the cube is out of the look's
        // reach.
        level.camera.transform.position = new Vector3(0, 1.5f, -2);
        PlayerLoop.Frame();
        Assert.False(outline.enabled);
    }

    [Fact]
    public void IntractInteractsOnlyWithWhatIsLookedAtByTheOwnedPlayer()
    {
        PlayerLoop.Frame();
        Scenes.Press("<Keyboard>/e");
        // E while the owned player looks at the cube logs it once.
        Assert.Contains("im a cube", Log);
        // With owner 1 the press is ignored; owned again but turned 90 degrees away, the press
        // finds nothing.
        level.player.GetComponent<NetworkObject>().OwnerClientId = 1;
        Scenes.Press("<Keyboard>/e");
        level.player.GetComponent<NetworkObject>().OwnerClientId = 0;
        level.camera.transform.Rotate(0, 90, 0);
        PlayerLoop.Frame();
        Scenes.Press("<Keyboard>/e");
        Assert.Equal(1, Count("im a cube"));
        // An observable object that can't be interacted with.
        GameObject plain = Level.Box("Plain", new Vector3(-4, 1.5f, 0), new Vector3(1, 1, 1));
        plain.layer = 6;
        plain.AddComponent<ObservableObject>();
        // The earlier 90 plus this 180 gives 270, facing -x toward the box at x = -4.
        level.camera.transform.Rotate(0, 180, 0);
        PlayerLoop.Frame();
        Assert.True(plain.GetComponent<Outline>().enabled);
        // The box is outlined like the cube, yet E on it logs nothing new, so being observable
        // does not make an object interactable.
        Scenes.Press("<Keyboard>/e");
        Assert.Equal(1, Count("im a cube"));
    }

    [Fact]
    public void WalkingIntoACratePushesItOnlyWhenAllowed()
    {
        PlayerLoop.Frame();
        Rigidbody crate = level.crate.GetComponent<Rigidbody>();
        Scenes.Hold("<Gamepad>/leftStick", new Vector2(1, 0), 5);
        // Five frames walking right into the crate give it a velocity of 1.1 along x.
        Assert.Equal("(1.10, 0.00, 0.00)", crate.velocity.ToString());
        BasicRigidBodyPush push = level.player.GetComponent<BasicRigidBodyPush>();
        CharacterController controller = level.player.GetComponent<CharacterController>();
        // No push with canPush off, a kinematic crate, a crate on another layer, or a hit from above.
        for (int blocked = 0; blocked < 4; blocked++)
        {
            (push.canPush, crate.isKinematic, level.crate.layer, crate.velocity) = (blocked != 0, blocked == 1, blocked == 2 ? 7 : 8, new Vector3());
            // Case 0 turns canPush off, case 1 makes the crate kinematic, case 2 puts it on layer
            // 7 instead of 8, and case 3 starts the player above it at y 2.2 moving down; the
            // others move 0.5 toward +x from (2, 1, 0).
            level.player.transform.position = blocked == 3 ? new Vector3(2.3f, 2.2f, 0) : new Vector3(2, 1, 0);
            controller.Move(blocked == 3 ? new Vector3(0.2f, -0.5f, 0) : new Vector3(0.5f, 0, 0));
            // The crate's velocity was zeroed for each case, so any push would show here.
            Assert.Equal(0f, crate.velocity.magnitude);
        }
    }

    [Fact]
    public void FirstPersonCameraStaysOnlyOnTheOwnedPlayer()
    {
        // The second player is built inactive, owned by client 1, with its own CinemachineCamera
        // set as fpsCam before it activates.
        GameObject other = Scenes.Make("Other", active: false);
        other.AddComponent<NetworkObject>().OwnerClientId = 1;
        CinemachineCamera otherCam = Scenes.Make("Cam", other.transform).AddComponent<CinemachineCamera>();
        other.AddComponent<PlayerNetworkSystem>().Set("fpsCam", otherCam);
        other.SetActive(true);
        PlayerLoop.Frame();
        // After one frame only the owned player's first-child camera stays enabled.
        Assert.True(level.player.transform.GetChild(0).GetComponent<CinemachineCamera>().enabled);
        Assert.False(otherCam.enabled);
    }

    [Fact]
    public void GameSceneLocksAndHidesTheCursor()
    {
        (Cursor.lockState, Cursor.visible) = (CursorLockMode.None, true);
        // Unlocked and visible first, so only the frame can have locked and hidden the cursor.
        PlayerLoop.Frame();
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
    }

    [Fact]
    public void VersionShowsTheGameVersion()
    {
        PlayerLoop.Frame();
        Assert.Equal("V 1.0", level.version.GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void DropdownSampleShowsTheSelectionOrAsksForOne()
    {
        GameObject sample = Scenes.Make("Sample");
        TextMeshProUGUI text = sample.AddComponent<TextMeshProUGUI>();
        TMP_Dropdown without = Scenes.Make("Without").AddComponent<TMP_Dropdown>(), with = Scenes.Make("With").AddComponent<TMP_Dropdown>();
        DropdownSample dropdowns = sample.AddComponent<DropdownSample>();
        dropdowns.Set("text", text).Set("dropdownWithoutPlaceholder", without).Set("dropdownWithPlaceholder", with);
        (without.value, with.value) = (2, 1);
        // The dropdown without a placeholder gives 2 and the one with it gives 1, joined as "2 -
        // 1" in that order.
        dropdowns.OnButtonClick();
        Assert.Equal("Selected values:\n2 - 1", text.text);
        // A value of -1 on the placeholder dropdown counts as no selection and shows the error
        // instead.
        with.value = -1;
        dropdowns.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
    }

    [Fact]
    public void SecondManagersDestroyThemselvesAtTheEndOfTheFrame()
    {
        // This UiManager is made first, while GameManager and InputManager come from the level by
        // name; these three must be the ones that stay.
        UiManager ui = Scenes.Make("UiManager").AddComponent<UiManager>();
        GameManager game = GameObject.Find("GameManager").GetComponent<GameManager>();
        InputManager input = GameObject.Find("InputManager").GetComponent<InputManager>();
        var seconds = new Component[] { Scenes.Make("G").AddComponent<GameManager>(), Scenes.Make("U").AddComponent<UiManager>(), Scenes.Make("I").AddComponent<InputManager>() };
        // Unity overloads == for destroyed objects, so the checks use == and != null; all three
        // extras exist until the frame ends.
        Assert.All(seconds, second => Assert.True(second != null));
        PlayerLoop.Frame();
        Assert.All(seconds, second => Assert.True(second == null));
        // Each Singleton still points at the first instance.
        Assert.Equal(new Component[] { game, ui, input }, new Component[] { GameManager.Singleton, UiManager.Singleton, InputManager.Singleton });
    }

    [Fact]
    public void InputManagerReadsMovementAndLook()
    {
        InputSystem.Set("<Gamepad>/leftStick", new Vector2(0.5f, -1));
        InputSystem.Set("<Mouse>/delta", new Vector2(2, 3));
        (Vector2 movement, Vector2 look) = (InputManager.Singleton.GetMovement(), InputManager.Singleton.GetLook());
        InputSystem.Set("<Gamepad>/leftStick", new Vector2());
        InputSystem.Set("<Mouse>/delta", new Vector2());
        Assert.Equal((0.5f, -1f, 2f, 3f), (movement.x, movement.y, look.x, look.y));
    }
}
