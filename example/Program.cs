// The start: plays the engine's part for the game's first scene, the splash. It makes the splash
// scene's objects, runs about 3.5 s of frames and prints the logo's scale and the active scene as
// they change.
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static void Main()
    {
        Host.Reset("SplashScene");

        var logo = new GameObject("Logo");
        logo.transform.localScale = Vector3.zero;
        var splash = new GameObject("SplashSceneScript");
        splash.SetActive(false);
        var script = splash.AddComponent<SplashSceneScript>();
        script.logo = logo;
        script.source = splash.AddComponent<AudioSource>();
        script.source.clip = new AudioClip { name = "Splash Sound" };
        splash.SetActive(true);

        string last = null;
        for (int frame = 0; frame <= 210; frame++)
        {
            Host.Frame();
            string line = "scale " + (System.Math.Floor(logo.transform.localScale.x * 10f) / 10f).ToString("0.0") + ", scene " + SceneManager.GetActiveScene().name;
            if (line != last)
            {
                System.Console.WriteLine(Time.time.ToString("0.00") + " s: " + line);
                last = line;
            }
        }
    }
}
