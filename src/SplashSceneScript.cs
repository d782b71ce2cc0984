/*
 * Grows the logo over 0.85 s while playing its sound, then after a fixed 3 s loads the main menu
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashSceneScript : MonoBehaviour
{
    public GameObject logo;
    public AudioSource source;

    void Start()
    {
        LogoAnimation();
        Invoke("MoveToNext", 3f);
    }

    public void LogoAnimation()
    {
        LeanTween.scale(logo, Vector3.one, 0.85f).setEaseInOutSine();
        source.Play();
    }

    public void MoveToNext()
    {
        SceneManager.LoadScene("MainMenuScene");
    }
}
