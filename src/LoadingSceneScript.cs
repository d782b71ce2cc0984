using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading scene between two scenes: it opens the scene saved under "NextScene".
/// </summary>
public class LoadingSceneScript : MonoBehaviour
{
    void Start()
    {
        // Leaves the loading banner up for a moment.
        Invoke("MoveToNext", 2f);
    }

    public void MoveToNext()
    {
        SceneManager.LoadScene(PlayerPrefs.GetString("NextScene"));
    }
}
