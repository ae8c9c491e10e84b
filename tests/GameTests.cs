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

    public GameTests()
    {
        (host, _) = Scenes.Machine("Host");
        host.StartHost();
        level = new Level();
    }

    [Fact]
    public void DamageLowersTheBarAndStopsAtZero()
    {
        PlayerLoop.Frame();
        Image bar = level.healthBar.GetComponent<Image>();
        Assert.Equal(1f, bar.fillAmount);
        level.player.GetComponent<IDamagable>().TakeDamage(30);
        Assert.Equal(0.7f, bar.fillAmount);
        level.player.GetComponent<IDamagable>().TakeDamage(100);
        PlayerLoop.Frame();
        Assert.Equal(0f, bar.fillAmount);
    }
}
