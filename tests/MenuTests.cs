/*
 * Each test starts one or more simulated machines, with Scenes.Switch choosing which one later
 * calls act on, and checks lobbies through LobbyService queries and the captured log. The Host
 * helper gives a signed-in host machine that has already created its lobby, so most tests begin
 * with one listed public lobby. Lobbies made directly with CreateLobbyAsync add others with no
 * data or a bad join code.
 */
using System.Linq;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    // The host machine's menu, signed in, after Create.
    private static (NetworkManager, LobbyCreator) Host()
    {
        (NetworkManager host, _) = Scenes.Machine("Host");
        LobbyCreator creator = Scenes.Make("LobbyCreator").AddComponent<LobbyCreator>();
        // One frame runs sign-in before Create.
        PlayerLoop.Frame();
        creator.Create();
        return (host, creator);
    }

    /// <summary>
    /// Single throws unless exactly one lobby is listed, so callers also rely on that count.
    /// </summary>
    private static Lobby Listed() => LobbyService.Instance.QueryLobbiesAsync().Result.Results.Single();

    /// <summary>
    /// Empty data and two slots; isPrivate decides whether queries list it.
    /// </summary>
    private static Lobby Bare(bool isPrivate) => LobbyService.Instance.CreateLobbyAsync("Bare", 2, new CreateLobbyOptions { Data = new(), IsPrivate = isPrivate }).Result;

    [Fact]
    public void SignInLogsThePlayer()
    {
        Scenes.Machine("Host");
        PlayerLoop.Frame();
        // The logged id must match the player id the authentication service now holds.
        Assert.Contains("Signed in " + AuthenticationService.Instance.PlayerId, Log);
    }

    [Fact]
    public void CreateHostsAPublicLobbyWithTheRelayJoinCode()
    {
        (NetworkManager host, _) = Host();
        Lobby lobby = Listed();
        // Create uses the name MyLobby, four slots and the difficulty and map data.
        Assert.Equal(("MyLobby", 4, "Sx", "sxMap"), (lobby.Name, lobby.MaxPlayers, lobby.Data["GameDifficulty"].Value, lobby.Data["MapName"].Value));
        // The relay join code stored in the lobby is the one logged, both alone and inside the
        // "Now…Sx" line.
        Assert.Contains("Relay join code: " + lobby.Data["JoinCode"].Value, Log);
        Assert.Contains("Now" + lobby.Data["JoinCode"].Value + "Sx", Log);
        Assert.True(host.IsServer);
    }

    [Fact]
    public void HeartbeatOnTheFirstFrameWithALobbyThenEveryMaxSeconds()
    {
        Host();
        // Create alone sends nothing; the first one-second frame sends one.
        Assert.Equal(0, Count("Heartbeat sent"));
        PlayerLoop.Frame(1);
        Assert.Equal(1, Count("Heartbeat sent"));
        // Fourteen more seconds send none and the next frame sends the second, 15 seconds after
        // the first.
        for (int i = 0; i < 14; i++) PlayerLoop.Frame(1);
        Assert.Equal(1, Count("Heartbeat sent"));
        PlayerLoop.Frame(1);
        Assert.Equal(2, Count("Heartbeat sent"));
    }

    [Fact]
    public void QuitDeletesTheLobbyAndShutsDownAndOnlyWarnsWithoutOne()
    {
        (NetworkManager host, _) = Host();
        // This second creator has no lobby of its own, so on quit it only warns.
        Scenes.Make("Other").AddComponent<LobbyCreator>();
        PlayerLoop.Quit();
        // Quit removes the host's lobby and stops the host's NetworkManager.
        Assert.Empty(LobbyService.Instance.QueryLobbiesAsync().Result.Results);
        Assert.False(host.IsListening);
        Assert.Contains("Warning: Only the host can delete the lobby.", Log);
    }

    [Fact]
    public void ListingShowsOneRowPerPublicLobby()
    {
        Host();
        Bare(false);
        Bare(true);
        GameObject content = Scenes.Finder();
        // The private Bare lobby gets no row, and the public one shows Unknown for its absent
        // difficulty and map.
        Assert.Equal(new[] { "MyLobby 1/4 Sx sxMap", "Bare 1/2 Unknown Unknown" }, Scenes.Rows(content));
        // Listing again must replace the rows, leaving two children rather than four.
        GameObject.Find("LobbyFinder").GetComponent<LobbyFinder>().ListLobbies();
        PlayerLoop.Frame();
        Assert.Equal(2, content.transform.childCount);
    }

    [Fact]
    public void RowsPollTheirLobbyEveryIntervalUntilDisabled()
    {
        Host();
        GameObject content = Scenes.Finder();
        PlayerLoop.Frame(0.5f);
        // Another player joins after the first half-second frame.
        LobbyService.Instance.JoinLobbyByIdAsync(Listed().Id);
        for (int i = 0; i < 3; i++) PlayerLoop.Frame(0.5f);
        // Three more half-second frames still show 1/4; the fourth shows 2/4.
        Assert.Equal("MyLobby 1/4 Sx sxMap", Scenes.Rows(content).Single());
        PlayerLoop.Frame(0.5f);
        Assert.Equal("MyLobby 2/4 Sx sxMap", Scenes.Rows(content).Single());
        // With the row's displayer disabled, a further join and four seconds of frames leave it at
        // 2/4.
        content.transform.GetChild(0).GetComponent<LobbyDataDisplayer>().enabled = false;
        LobbyService.Instance.JoinLobbyByIdAsync(Listed().Id);
        for (int i = 0; i < 8; i++) PlayerLoop.Frame(0.5f);
        Assert.Equal("MyLobby 2/4 Sx sxMap", Scenes.Rows(content).Single());
    }

    [Fact]
    public void JoiningFromTheListConnectsToTheHostAndNeedsAJoinCode()
    {
        Host();
        Bare(false);
        // Stale is public, with a JoinCode that no relay allocation has.
        LobbyService.Instance.CreateLobbyAsync("Stale", 2, new CreateLobbyOptions { Data = new() { ["JoinCode"] = new DataObject(DataObject.VisibilityOptions.Public, "STALE", default) } });
        (NetworkManager client, _) = Scenes.Machine("Client");
        GameObject content = Scenes.Finder();
        // Rows follow creation order: MyLobby, Bare, Stale. Bare has no JoinCode, Stale's fails at
        // the relay, and the client stays unconnected.
        content.transform.GetChild(1).GetComponent<LobbyDataDisplayer>().JoinLobby();
        Assert.Contains("Error: Join code is missing or invalid.", Log);
        content.transform.GetChild(2).GetComponent<LobbyDataDisplayer>().JoinLobby();
        Assert.Contains("Error: Error joining relay: Join code not found", Log);
        Assert.False(client.IsListening);
        content.transform.GetChild(0).GetComponent<LobbyDataDisplayer>().JoinLobby();
        // Joining MyLobby connects as client 1 and adds it to that lobby only, giving counts 2, 1,
        // 1.
        Assert.Equal((true, 1UL), (client.IsListening, client.LocalClientId));
        Assert.Equal(new[] { 2, 1, 1 }, LobbyService.Instance.QueryLobbiesAsync().Result.Results.Select(l => l.Players.Count));
    }

    [Fact]
    public void JoiningByCodeConnectsToThatHostAndLogsAWrongCode()
    {
        Host();
        (NetworkManager client, LobbyManager lobbies) = Scenes.Machine("Client");
        // A wrong code only logs an error; the right one from the lobby data, followed by
        // StartClient, connects as client 1.
        lobbies.JoinWithRelay("WRONG");
        Assert.Contains("Error: Error joining relay: Join code not found", Log);
        lobbies.JoinWithRelay(Listed().Data["JoinCode"].Value);
        lobbies.StartClient();
        Assert.Equal((true, 1UL), (client.IsListening, client.LocalClientId));
    }

    [Fact]
    public void DirectHostAndClientsConnect()
    {
        (NetworkManager host, LobbyManager hostLobbies) = Scenes.Machine("Host");
        (NetworkManager client, LobbyManager clientLobbies) = Scenes.Machine("Client");
        (NetworkManager second, _) = Scenes.Machine("Second");
        UiManager ui = Scenes.Make("UiManager").AddComponent<UiManager>();
        // Switch picks the machine each start acts on; the UiManager buttons start the third
        // machine as client 2 and later restart the host after Shutdown.
        Scenes.Switch(host);
        hostLobbies.StartHost();
        Scenes.Switch(client);
        clientLobbies.StartClient();
        Scenes.Switch(second);
        ui.startClient();
        Assert.Equal((true, 1UL, 2UL), (host.IsServer, client.LocalClientId, second.LocalClientId));
        Scenes.Switch(host);
        host.Shutdown();
        ui.startHost();
        Assert.True(host.IsServer);
    }

    [Fact]
    public void ChangeSceneOnTheServerReachesEveryMachineAndNotFromAClient()
    {
        (NetworkManager host, LobbyManager hostLobbies) = Scenes.Machine("Host");
        host.StartHost();
        (NetworkManager client, LobbyManager clientLobbies) = Scenes.Machine("Client");
        client.StartClient();
        // A client asking for the scene change leaves both machines without an active scene, while
        // the same call on the host moves both to Game.
        clientLobbies.ChangeScene("Game");
        Assert.Equal((null, null), (host.SceneManager.ActiveScene, client.SceneManager.ActiveScene));
        Scenes.Switch(host);
        hostLobbies.ChangeScene("Game");
        Assert.Equal(("Game", "Game"), (host.SceneManager.ActiveScene, client.SceneManager.ActiveScene));
    }
}
