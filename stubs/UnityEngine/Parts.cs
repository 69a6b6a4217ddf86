// A stand-in for Unity's plain parts (UnityEngine): renderer, light, camera, sound, particles,
// assets and the editor's attributes. Nothing is drawn or heard: a started clip prints its name.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Light : Component
    {
    }

    public class Camera : Component
    {
        /// <summary>
        /// Any camera on an active object serves here; Unity's needs the MainCamera tag.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        /// <summary>
        /// Stays true until Stop, unlike Unity, where it turns false once a clip that doesn't loop
        /// ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void PlayOneShot(AudioClip clip) => Debug.Log("[sound] " + clip?.name);

        public void Play()
        {
            isPlaying = true;
            Debug.Log("[music] " + clip?.name);
        }

        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T));
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}
