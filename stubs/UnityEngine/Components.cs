// Stand-in for the Unity engine's built-in components (UnityEngine.dll), not Unity itself: they hold
// the state the scripts set and read; there is no physics simulation, rendering or sound output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Transform : Component
    {
        /// <summary>
        /// Setting parent here only swaps the field, so localPosition is kept and the world
        /// position moves with the new parent, unlike Unity, whose parent setter keeps the world
        /// position and recomputes the local one.
        /// </summary>
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            // There is no scale in this stub: a parent's offset is only rotated, unlike Unity,
            // where the parent's scale also stretches the child's local position.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0, 0, 1); }
        }

        /* Turns about its own axes. */
        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }

        /* Moves along its own axes. */
        public void Translate(float x, float y, float z)
        {
            position = position + rotation * new Vector3(x, y, z);
        }
    }

    public enum ForceMode
    {
        VelocityChange
    }

    public enum RigidbodyConstraints
    {
        None
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        public void AddForce(float x, float y, float z, ForceMode mode)
        {
            velocity = velocity + new Vector3(x, y, z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    /* An axis-aligned box around the object's position. */
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        /* Distance and normal of the face where the ray enters; false when it misses or starts inside. */
        internal bool Cast(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 c = transform.position + center;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { c.x - size.x / 2, c.y - size.y / 2, c.z - size.z / 2 };
            float[] hi = { c.x + size.x / 2, c.y + size.y / 2, c.z + size.z / 2 };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                inside &= o[i] > lo[i] && o[i] < hi[i];
                if (d[i] == 0)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        near = float.PositiveInfinity;
                    }
                    continue;
                }
                float enter = ((d[i] > 0 ? lo[i] : hi[i]) - o[i]) / d[i];
                float exit = ((d[i] > 0 ? hi[i] : lo[i]) - o[i]) / d[i];
                if (enter > near)
                {
                    near = enter;
                    axis = i;
                }
                far = Math.Min(far, exit);
            }
            float[] n = new float[3];
            n[axis] = d[axis] > 0 ? -1 : 1;
            normal = new Vector3(n[0], n[1], n[2]);
            distance = near;
            return !inside && near <= far && near >= 0;
        }
    }

    public enum WrapMode
    {
        Once, Loop
    }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1;
    }

    /* Plays one state at a time; a clip plays until its length has run out at its speed, or for
     * ever when it loops.
     */
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        private AnimationState current;
        private float startTime;

        public AnimationState this[string name]
        {
            get { return states[name]; }
        }

        public bool isPlaying
        {
            get { return current != null && IsPlaying(current.name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states[newName] = new AnimationState { name = newName, clip = clip };
        }

        public bool IsPlaying(string name)
        {
            return current != null && current.name == name && (current.clip.wrapMode == WrapMode.Loop ||
                Time.time - startTime < current.clip.length / Math.Abs(current.speed));
        }

        public void Play(string animation)
        {
            current = states[animation];
            startTime = Time.time;
        }

        /* A state that is already playing goes on; another starts. */
        public void CrossFade(string animation, float fadeLength)
        {
            // fadeLength is ignored, and the state switches at once with no blending, unlike
            // Unity, which fades the weights over fadeLength seconds.
            if (!IsPlaying(animation))
            {
                Play(animation);
            }
        }

        public void Stop()
        {
            current = null;
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /* Plays while a clip's length has not run out; lastPlayed tells the host what was heard last. */
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioClip lastPlayed;
        private float endTime;

        public bool isPlaying
        {
            get { return Time.time < endTime; }
        }

        public void Play()
        {
            if (clip != null)
            {
                PlayOneShot(clip);
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            lastPlayed = clip;
            endTime = Math.Max(endTime, Time.time + clip.length);
        }

        public void Stop()
        {
            endTime = Time.time;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        /// <summary>
        /// material is a plain field here, read and written as is, unlike Unity, where reading
        /// renderer.material gives the renderer its own copy of its shared material.
        /// </summary>
        public Material material;
    }
}
