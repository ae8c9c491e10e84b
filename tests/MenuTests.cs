using System.Linq;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void SignInLogsThePlayer()
    {
        Scenes.Machine("Host");
        PlayerLoop.Frame();
        Assert.Contains("Signed in " + AuthenticationService.Instance.PlayerId, Log);
    }

    [Fact]
    public void CreateHostsAPublicLobbyWithTheRelayJoinCode()
    {
        (NetworkManager host, _) = Scenes.Machine("Host");
        LobbyCreator creator = Scenes.Make("LobbyCreator").AddComponent<LobbyCreator>();
        PlayerLoop.Frame();
        creator.Create();

        Lobby lobby = LobbyService.Instance.QueryLobbiesAsync().Result.Results.Single();
        Assert.Equal(("MyLobby", 4, "Sx", "sxMap"), (lobby.Name, lobby.MaxPlayers, lobby.Data["GameDifficulty"].Value, lobby.Data["MapName"].Value));
        Assert.Contains("Relay join code: " + lobby.Data["JoinCode"].Value, Log);
        Assert.True(host.IsServer);
    }
}
