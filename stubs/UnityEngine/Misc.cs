// Stand-in for UnityEngine's plain data components and assets, attributes, LayerMask, FormerlySerializedAs and Unity.Collections.LowLevel.Unsafe.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class Renderer : Component
    {
        public Material material;
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class ParticleSystem : Component
    {
    }

    public class Camera : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        bool playing;
        float started;
        /// <summary>
        /// Playback is only simulated from Time.time and the clip length, so no sound is produced
        /// and volume has no effect, unlike Unity, where isPlaying follows the real audio output.
        /// </summary>
        public bool isPlaying => playing && clip != null && (loop || Time.time - started < clip.length);

        public void Play()
        {
            playing = true;
            started = Time.time;
        }
    }

    public class Material : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public struct LayerMask
    {
        public int value;
        /// <summary>
        /// Only the int-to-LayerMask conversion exists here; Unity also converts a LayerMask back
        /// to int implicitly.
        /// </summary>
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }
}

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) => this.oldName = oldName;
        public string oldName { get; }
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
}
