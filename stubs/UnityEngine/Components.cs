// Stand-in for the Unity engine: camera, renderers, light, audio, particles, animator and navigation.
// Values only: nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// With no camera tagged MainCamera this gives any enabled camera, unlike Unity, which then
        /// gives null.
        /// </summary>
        public static Camera main =>
            Engine.FindAll<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? Engine.FindAll<Camera>().FirstOrDefault();

        private float Unit => 2 * orthographicSize / Screen.height;
        /// <summary>
        /// Treats every camera as orthographic and unrotated, unlike Unity, which uses the camera's
        /// real projection and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var p = transform.position;
            return new Vector3(p.x + (s.x - Screen.width / 2f) * Unit, p.y + (s.y - Screen.height / 2f) * Unit, p.z + s.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3((w.x - p.x) / Unit + Screen.width / 2f, (w.y - p.y) / Unit + Screen.height / 2f, w.z - p.z);
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>The scene's animation events: (trigger, or null for the default state; time; function).</summary>
        public List<(string trigger, float time, string function)> events = new List<(string, float, string)>();
        public string last_trigger;

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name)
        {
            last_trigger = name;
            Schedule(name);
        }

        internal void Activate() => Schedule(null);
        private void Schedule(string trigger)
        {
            if (!Engine.started || !gameObject.activeInHierarchy) return;
            foreach (var e in events.Where(e => e.trigger == trigger))
                Engine.anim_events.Add((this, e.function, Time.time + (speed > 0 ? e.time / speed : e.time)));
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshPath { }

    public class NavMeshObstacle : Behaviour { }

    /// <summary>Walks straight to its destination at speed, each frame, unless stopped.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        public bool updateRotation = true;
        public bool updateUpAxis = true;
        private Vector3 target;
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; private set; }
        public NavMeshPath path { get; } = new NavMeshPath();

        public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }
        public bool SetDestination(Vector3 p)
        {
            target = new Vector3(p.x, p.y, transform.position.z);
            hasPath = true;
            // Always true here, with no navigation mesh to check, unlike Unity, which returns
            // false when the destination cannot be requested.
            return true;
        }
        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }
        public float remainingDistance => hasPath ? Vector2.Distance(transform.position, target) : 0;
        public Vector3 pathEndPosition => hasPath ? target : transform.position;
        public Vector3 desiredVelocity => hasPath && remainingDistance > stoppingDistance ? (target - transform.position).normalized * speed : Vector3.zero;

        /// <summary>
        /// Moves in a straight line at full speed with no acceleration or obstacles, unlike Unity's
        /// agent, which follows a path on the baked navigation mesh.
        /// </summary>
        internal void Tick(float dt)
        {
            velocity = Vector3.zero;
            if (!hasPath || isStopped || speed <= 0 || dt <= 0) return;
            var to = (Vector2)(target - transform.position);
            float left = to.magnitude - stoppingDistance;
            if (left <= 0) return;
            float step = Mathf.Min(speed * dt, left);
            var move = (Vector3)(to.normalized * step);
            transform.position += move;
            velocity = move / dt;
        }
    }
}
