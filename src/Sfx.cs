/*
 * Plays background music and sound effects. Start makes sure one music object persists across
 * scenes, picks its clip by scene name and plays it unless Mfx is 1; effects use this object's own
 * AudioSource or AudioSources added to it. Each method that plays an effect checks the Sfx key
 * when called and stays silent when it is 1, while the music methods do not check Mfx.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class Sfx : MonoBehaviour
{

    public AudioClip buttonSound;

    AudioSource audioSource;
    AudioSource gameBgMusic;

    void Start()
    {
        // The music object is created once and kept across scenes. Later scenes find it by tag, so
        // the prefab must carry the "Music" tag.
        GameObject music = GameObject.FindGameObjectWithTag("Music");
        if (music == null)
        {
            music = (GameObject)Instantiate(Resources.Load("Prefabs/Music"));
            DontDestroyOnLoad(music);
            music.name = "Music";

            // Only a newly created music object starts playing here; an existing one is handled
            // below like any other.
            if (PlayerPrefs.GetInt("Mfx", 0) == 0)
            {
                music.GetComponent<AudioSource>().Play();
            }
        }

        gameBgMusic = music.GetComponent<AudioSource>();

        // MainMenuScene gets ele, DressUpScene and EatingScene get elephantGb, and any other scene
        // gets gp.
        if (SceneManager.GetActiveScene().name.Equals("MainMenuScene"))
        {
            gameBgMusic.clip = (AudioClip)Resources.Load("Sounds/ele", typeof(AudioClip)); 
        }
        else if (SceneManager.GetActiveScene().name.Equals("DressUpScene") || SceneManager.GetActiveScene().name.Equals("EatingScene"))
        {
            gameBgMusic.clip = ((AudioClip)Resources.Load("Sounds/Elephant Sounds/elephantGb", typeof(AudioClip))); 
        }
        else
        {
            gameBgMusic.clip = (AudioClip)Resources.Load("Sounds/Sounds Replace/gp", typeof(AudioClip));
        }  

        if (PlayerPrefs.GetInt("Mfx", 0) == 0)
        {
            gameBgMusic.Play();
        }



        // The effect methods use this source, so they rely on Start having run first.
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayButtonSound()
    {
        if (PlayerPrefs.GetInt("Sfx", 0) == 0)
        {
            // PlayOneShot layers clips on the source without changing its clip, so clicks can
            // overlap effects that are already playing.
            audioSource.PlayOneShot(buttonSound);
        }
    }

    public void PlayButtonSound(string logEvent)
    {
        if (PlayerPrefs.GetInt("Sfx", 0) == 0)
        {
            audioSource.PlayOneShot(buttonSound);
        }
    }

    public void PlaySoundEffect(AudioClip clip)
    {
        if (PlayerPrefs.GetInt("Sfx", 0) == 0)
        {
            audioSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// This sets clip and calls Play instead of PlayOneShot, so it replaces the shared source's
    /// current clip, and plays it once even after a looping fade.
    /// </summary>
    public void PlaySoundEffect(AudioClip clip, float delay)
    {
        if (PlayerPrefs.GetInt("Sfx", 0) == 0)
        {
            LeanTween.delayedCall(delay, () =>
            {
                audioSource.clip = clip;
                audioSource.loop = false;
                audioSource.Play();
            });
        }
    }

    public AudioSource PlaySoundEffect(AudioClip clip, bool loop)
    {
        // A new source is added on every call, even with sound off; it then has no clip and stays
        // silent, but the caller can still hold and stop it.
        AudioSource newAudioSource = gameObject.AddComponent<AudioSource>();
        if (PlayerPrefs.GetInt("Sfx", 0) == 0)
        {
            newAudioSource.clip = clip;            
            if (loop)
            {
                newAudioSource.loop = true;
                newAudioSource.Play();
            }
            else
            {
                newAudioSource.Play();
            }
        }

        return newAudioSource;
    }

    public void PlaySoundEffect(string logEvent, AudioClip clip)
    {
        if (PlayerPrefs.GetInt("Sfx", 0) == 0)
        {
            audioSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// As above, but the new AudioSource plays after delay.
    /// </summary>
    public AudioSource PlaySoundEffect(AudioClip clip, bool loop, float delay)
    {
        AudioSource newAudioSource = gameObject.AddComponent<AudioSource>();
        // The Sfx key is checked when called, not when the delay ends.
        if (PlayerPrefs.GetInt("Sfx", 0) == 0)
        {
            LeanTween.delayedCall(delay, () =>
            {
                newAudioSource.clip = clip;
                if (loop)
                {
                    newAudioSource.loop = true;
                    newAudioSource.Play();
                }
                else
                {
                    newAudioSource.Play();
                }
            });
        }

        return newAudioSource;
    }

    public void PlaySoundEffectFade(AudioClip clip, float startVal, float endVal, float duration, bool loop)
    {
        if (PlayerPrefs.GetInt("Sfx", 0) == 0)
        {
            // The volume is left at endVal when the tween ends; with loop, the clip replaces the
            // source's current one.
            audioSource.volume = startVal;
            if (loop)
            {
                audioSource.loop = true;
                audioSource.clip = clip;
                audioSource.Play();
            }
            else
            {
                audioSource.PlayOneShot(clip);
            }
            // Tied to this gameObject, so LeanTween.cancel on it stops the fade.
            LeanTween.value(this.gameObject, startVal, endVal, duration).setOnUpdate((float val) =>
            {
                audioSource.volume = val;
            });
        }
    }

    public void PauseSoundEffect()
    {
        audioSource.Pause();
    }

    public void ResumeSoundEffect()
    {
        audioSource.UnPause();
    }

    public void StopSoundEffect()
    {
        audioSource.Stop();
    }

    public void StopAllSoundEffects()
    {
        // Covers audioSource and every source added by the PlaySoundEffect overloads, but not the
        // music, which sits on its own object.
        foreach (AudioSource item in gameObject.GetComponents<AudioSource>())
        {
            item.Stop();
        }
    }

    public void StartSoundEffect()
    {
    }

    public void FadeOutSoundEffect()
    {
        // The effect stops at the end, and volume is restored to 1 so later sounds on this source
        // are audible.
        LeanTween.value(this.gameObject, 1, 0, .15f)
                 .setOnUpdate((float val) =>
                 {
                     // The tween runs from 1 whatever the current volume, so a quieter source
                     // jumps up first.
                     audioSource.volume = val;
                 })
                 .setOnComplete(() =>
                 {
                     audioSource.Stop();
                     audioSource.volume = 1;
                 });
    }

    public void PauseBgMusic()
    {
        // These act on the persistent music source and ignore Mfx; MusicClicked does that check
        // before calling them.
        gameBgMusic.Pause();
    }

    public void UnPauseBgMusic()
    {
        gameBgMusic.UnPause();
    }

    public void StopBgMusic()
    {
        gameBgMusic.Stop();
    }

    public void PlayBgMusic()
    {
        gameBgMusic.Play();
    }

    public bool IsPlayingBgMusic()
    {
        return gameBgMusic.isPlaying;
    }
}
