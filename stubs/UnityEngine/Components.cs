// Stand-in for the Unity engine (UnityEngine): physics 2D bodies and colliders (no collision
// detection: the host reports triggers), renderers, sprites, materials, text meshes, line
// renderers, animators and audio. Nothing is drawn or heard; each keeps its values.
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public sealed class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Force ? force * (Time.fixedDeltaTime / mass) : force / mass;
        }

        internal void Step(float dt)
        {
            // A kinematic body here neither falls nor moves. Unity's kinematic Rigidbody2D ignores
            // gravity and forces but still moves by its velocity.
            if (isKinematic) return;
            velocity += Physics2D.gravity * gravityScale * dt;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public sealed class CircleCollider2D : Collider2D { }
    public sealed class PolygonCollider2D : Collider2D { }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        /// <summary>
        /// Does nothing, as no collisions are detected here, while Unity stops contacts between the
        /// two colliders.
        /// </summary>
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    public class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; private set; }
        public float endWidth { get; private set; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetVertexCount(int count) => Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public sealed class Animator : Behaviour { }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    public sealed class AudioSource : Behaviour
    {
        float oneShotUntil = float.MinValue;
        bool playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying => playing || Time.time < oneShotUntil;

        public void Play()
        {
            playing = true;
            Debug.Log("[Sound] " + gameObject.name + " plays " + clip?.name);
        }

        public void Stop()
        {
            playing = false;
            oneShotUntil = float.MinValue;
        }

        /// <summary>A one-shot counts as playing for one second.</summary>
        public void PlayOneShot(AudioClip oneShot)
        {
            oneShotUntil = Time.time + 1f;
            Debug.Log("[Sound] " + oneShot?.name);
        }
    }
}
