// Stand-in for the Unity engine: audio, particles, animators, 2D colliders, sprites and textures.
// Nothing is heard or drawn; each keeps the state that the scripts set and read.
using System;

namespace UnityEngine
{
    public class AudioClip : Object { }

    /// <summary>
    /// Every clip played is named in Host.Sounds.
    /// </summary>
    public class AudioSource : Behaviour
    {
        bool playing;
        bool paused;

        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public bool isPlaying { get { return playing && !paused; } }

        public void Play()
        {
            playing = true;
            paused = false;
            if (clip != null)
            {
                Host.Sounds.Add(clip.name);
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                Host.Sounds.Add(clip.name);
            }
        }

        public void Stop() { playing = false; }

        public void Pause() { paused = true; }

        public void UnPause() { paused = false; }
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour { }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>
        /// There is no renderer, so the pixels stay blank.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        /// <summary>
        /// Takes the image's size from its PNG header (the IHDR chunk's width and height).
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            width = BigEndian(data, 16);
            height = BigEndian(data, 20);
            return true;
        }

        static int BigEndian(byte[] data, int at)
        {
            return (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; internal set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = "Sprite" };
        }
    }
}
