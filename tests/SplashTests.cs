/*
 * Checks the splash scene: the logo grows from zero to full size within 0.9 s while audio plays,
 * and the main menu loads between 2.9 s and 3.1 s.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SplashTests
{
    [Fact]
    public void LogoScalesInThenMainMenuOpensAfterThreeSeconds()
    {
        Scene.Open("SplashScene");
        var splash = Scene.Make<SplashSceneScript>();
        splash.logo.transform.localScale = Vector3.zero;

        Host.Run(0.4f);
        // At 0.4 s the scale must be partway, between 0.1 and 0.9, which proves the logo grows
        // over time and does not jump.
        float midway = splash.logo.transform.localScale.x;
        Host.Run(0.5f);
        Assert.InRange(midway, 0.1f, 0.9f);
        Assert.Equal(1f, splash.logo.transform.localScale.x);
        Assert.True(splash.source.isPlaying);

        // At 2.9 s the splash is still active, and by 3.1 s MainMenuScene has replaced it.
        Host.Run(2f);
        Assert.Equal("SplashScene", SceneManager.GetActiveScene().name);
        Host.Run(0.2f);
        Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        Scene.NoErrors();
    }
}
