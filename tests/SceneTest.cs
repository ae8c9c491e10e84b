using System;
using System.IO;
using System.Text.RegularExpressions;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays Unity's part on an empty scene, as the example does, and reads what the scripts log.
public abstract class SceneTest : IDisposable
{
    private readonly StringWriter log = new StringWriter();

    protected SceneTest() => Console.SetOut(log);

    protected string Log => log.ToString();

    protected int Count(string text) => Regex.Matches(Log, Regex.Escape(text)).Count;

    public void Dispose()
    {
        PlayerLoop.Quit();
        SceneManager.LoadScene("Empty");
        foreach (Lobby lobby in LobbyService.Instance.QueryLobbiesAsync().Result.Results)
            LobbyService.Instance.DeleteLobbyAsync(lobby.Id);
    }
}
