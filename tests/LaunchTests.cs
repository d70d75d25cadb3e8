/*
 * Drives a fresh World through launch with music saved as off, sampling the loading bar's label on
 * every tick until MainScreen loads. It then checks that the long-lived managers exist, the
 * starting coin balance, the muted menu music, and finally waits for the lobby with no logged
 * exceptions.
 */
using System.Collections.Generic;
using EngineStandIn;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void Launch_goes_from_the_logo_through_the_splash_managers_to_the_menu_music()
    {
        using var w = new World();
        // Saved before any time passes, so the mute checks on the logo source and on the menu
        // music below depend on it.
        PlayerPrefs.SetInt("Music", 0);
        w.Wait(4.8f);
        Assert.Equal("LogoScreen", Host.ActiveScene);
        Assert.True(w.Find("LogoScreenManager").GetComponent<AudioSource>().mute);

        var shown = new HashSet<string>();
        w.Until(() =>
        {
            if (LoadingBar.Instance != null) shown.Add(LoadingBar.Instance.loadingProgressText.text);
            return Host.ActiveScene == "MainScreen";
        });
        // The HashSet keeps each label once however many ticks it stays shown, so four means four
        // distinct labels, not four frames.
        Assert.Equal(4, shown.Count);
        Assert.Contains("0%", shown);
        Assert.Contains("100%", shown);
        Assert.True(AudioManager.Instance != null && Check_Network.Instance != null && NetworkManager.Instance != null && FacebookManager.Instance != null);
        Assert.True(GPGDemo.Instance != null && NotificationManager.Instance != null && UnityAdsManager.Instance != null);
        Assert.Equal(500, GPGDemo.Instance.coinsValue);
        w.ToMainScreen();
        Assert.Equal("mainScreenMusic", AudioManager.Instance.audioSourceMusic.clip.name);
        Assert.True(AudioManager.Instance.audioSourceMusic.isPlaying);
        Assert.True(AudioManager.Instance.audioSourceMusic.mute);
        w.Until(() => PhotonNetwork.insideLobby);
        Assert.Empty(Host.Exceptions);
    }
}
