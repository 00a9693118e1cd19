// Stand-in for the Unity engine: the frame loop, messages, coroutines, Invoke, Destroy, Instantiate,
// Time, Input, Resources, Screen and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static bool started { get; private set; }
        /// <summary>
        /// Every frame lasts this long, so deltaTime is frame_time times timeScale, unlike Unity,
        /// where frame length follows the real clock.
        /// </summary>
        public static float frame_time = 0.02f;
        public static int frame_count { get; private set; }
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object obj, float at)> timed_destroys = new List<(Object, float)>();
        internal static readonly List<(Animator anim, string function, float at)> anim_events = new List<(Animator, string, float)>();
        private static readonly List<Object> destroy_queue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static float fixed_accum;

        /// <summary>A clean slate: no objects, time 0, no input.</summary>
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            objects.Clear(); coroutines.Clear(); invokes.Clear(); timed_destroys.Clear(); anim_events.Clear();
            destroy_queue.Clear(); Physics2D.contacts.Clear(); Resources.assets.Clear(); Input.Clear();
            started = false; frame_count = 0; fixed_accum = 0;
            Time.now = 0; Time.deltaTime = 0; Time.timeScale = 1;
        }

        /// <summary>Awake and OnEnable for every active script of the built scene.</summary>
        public static void Begin()
        {
            if (started) return;
            started = true;
            foreach (var g in objects.ToList())
                if (g.activeInHierarchy)
                    foreach (var c in g.components.ToList()) Wake(c);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / frame_time);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Step()
        {
            Begin();
            frame_count++;
            double start = Time.now;
            float dt = frame_time * Time.timeScale;
            fixed_accum += dt;
            while (fixed_accum >= Time.fixedDeltaTime - 1e-6f)
            {
                fixed_accum -= Time.fixedDeltaTime;
                Time.now += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                foreach (var mb in Live().Where(m => m.enabled && m.started)) Call(mb, "FixedUpdate", null);
                Physics2D.Simulate(Time.fixedDeltaTime);
                Flush();
            }
            Time.now = start + dt;
            Time.deltaTime = dt;
            RunStarts();
            foreach (var mb in Live().Where(m => m.enabled && m.started)) Call(mb, "Update", null);
            foreach (var agent in FindAll<AI.NavMeshAgent>()) agent.Tick(dt);
            RunCoroutines();
            RunTimers();
            foreach (var mb in Live().Where(m => m.enabled && m.started)) Call(mb, "LateUpdate", null);
            Input.EndFrame();
            Flush();
        }

        private static IEnumerable<MonoBehaviour> Live() => Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.awoken);
        internal static IEnumerable<T> FindAll<T>() where T : Behaviour => Object.FindObjectsOfType<T>().Where(c => c.enabled);

        private static void RunStarts()
        {
            foreach (var mb in Live().Where(m => m.enabled && !m.started))
            {
                if (mb.started || mb.IsDead || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.started = true;
                if (Call(mb, "Start", null) is IEnumerator routine) StartCoroutine(mb, routine);
            }
        }

        // ---- messages ----

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).LastOrDefault();
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a message by name on one script, private ones too; an exception is logged, as Unity does.</summary>
        public static object Call(MonoBehaviour mb, string name, object arg)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException, mb.GetType().Name + "." + name);
                return null;
            }
        }

        private static void LogException(Exception e, string where) =>
            Debug.LogError(e.GetType().Name + ": " + e.Message + " in " + where + "\n" + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());

        public static void SendMessage(GameObject g, string name, object arg)
        {
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                if (!mb.IsDead) Call(mb, name, arg);
        }

        // ---- lifecycle ----

        internal static void Wake(Component c)
        {
            if (c is Animator a && a.enabled) a.Activate();
            if (!(c is MonoBehaviour mb) || mb.IsDead) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.IsDead && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null);
        }

        internal static void Activated(GameObject g)
        {
            if (!started) return;
            foreach (var c in g.components.ToList()) if (g.activeInHierarchy) Wake(c);
            foreach (var child in g.transform.children.ToList())
                if (child.gameObject.activeSelf) Activated(child.gameObject);
        }

        internal static void Deactivated(GameObject g)
        {
            if (!started) return;
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.awoken && mb.enabled) Call(mb, "OnDisable", null);
                mb.StopAllCoroutines();
            }
            anim_events.RemoveAll(e => e.anim.gameObject == g);
            foreach (var child in g.transform.children.ToList())
                if (child.gameObject.activeSelf) Deactivated(child.gameObject);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj.destroy_queued) return;
            obj.destroy_queued = true;
            destroy_queue.Add(obj);
        }

        /// <summary>Destroys what Destroy queued; the host calls it after each command, the loop after each phase.</summary>
        public static void Flush()
        {
            while (destroy_queue.Count > 0)
            {
                var obj = destroy_queue[0];
                destroy_queue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.IsDead) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) Deactivated(g);
                DestroyTree(g);
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabled && c.gameObject.activeInHierarchy) Call(mb, "OnDisable", null);
                    mb.StopAllCoroutines();
                    if (mb.awoken) Call(mb, "OnDestroy", null);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyTree(GameObject g)
        {
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                mb.StopAllCoroutines();
                if (mb.awoken) Call(mb, "OnDestroy", null);
            }
            foreach (var child in g.transform.children.ToList()) DestroyTree(child.gameObject);
            foreach (var c in g.components) c.destroyed = true;
            g.destroyed = true;
            objects.Remove(g);
            invokes.RemoveAll(i => i.owner.gameObject == g);
            anim_events.RemoveAll(e => e.anim.gameObject == g);
        }

        // ---- coroutines and timers ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            try
            {
                co.resume_frame = frame_count + 1;
                co.resume_at = 0;
                // Only WaitForSeconds is honoured here: null or any other yielded value, a yielded
                // Coroutine included, resumes on the next frame, whereas Unity waits for a yielded
                // Coroutine to finish.
                if (!co.routine.MoveNext()) co.stopped = true;
                else if (co.routine.Current is WaitForSeconds w) co.resume_at = Time.time + w.seconds;
            }
            catch (Exception e)
            {
                co.stopped = true;
                LogException(e, "coroutine of " + co.owner.GetType().Name);
            }
        }

        private static void RunCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.stopped || co.owner.IsDead || !co.owner.gameObject.activeInHierarchy) { co.stopped = true; continue; }
                if (frame_count < co.resume_frame || Time.time < co.resume_at - 1e-5f) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.stopped);
        }

        private static void RunTimers()
        {
            foreach (var i in invokes.Where(i => Time.time >= i.at - 1e-5f).ToList())
            {
                invokes.Remove(i);
                if (!i.owner.IsDead) Call(i.owner, i.method, null);
            }
            foreach (var e in anim_events.Where(e => Time.time >= e.at - 1e-5f).ToList())
            {
                anim_events.Remove(e);
                if (!e.anim.IsDead && e.anim.gameObject.activeInHierarchy) SendMessage(e.anim.gameObject, e.function, null);
            }
            foreach (var d in timed_destroys.Where(d => Time.time >= d.at - 1e-5f).ToList())
            {
                timed_destroys.Remove(d);
                QueueDestroy(d.obj);
            }
        }

        // ---- serialization: Instantiate and AddComponent ----

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == typeof(Engine).Assembly) return true;
            // Any public or SerializeField field is copied whatever its type, unlike Unity, whose
            // serializer also leaves out types it cannot hold, such as dictionaries and plain
            // interface fields.
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object)
                && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        /// <summary>Gives a new script's serialized arrays, lists and strings empty values, as the serializer does.</summary>
        internal static void FillEmpty(Object o)
        {
            foreach (var f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(o, "");
                else if (f.FieldType.IsArray) f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(o, Activator.CreateInstance(f.FieldType));
            }
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var source = original is Component comp ? comp.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            foreach (var pair in map.ToList()) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            clone.name = source.name + "(Clone)";
            var t = clone.transform;
            if (parent != null) t.AttachClone(parent);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            if (!position.HasValue && parent == null) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
            if (started && clone.activeInHierarchy) Activated(clone);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var g = new GameObject(true) { tag = source.tag, layer = source.layer };
            g.name = source.name;
            g.internal_set_active(source.activeSelf);
            map[source] = g;
            foreach (var c in source.components.Where(c => !c.IsDead))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = g;
                g.components.Add(copy);
                if (c is Transform) g.transform = (Transform)copy;
                map[c] = copy;
            }
            objects.Add(g);
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.AttachClone(g.transform);
            return g;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).set_enabled_silent(b.enabled);
            foreach (var f in Fields(from.GetType()))
            {
                if (f.Name == "children" || f.Name == "parent_transform") continue;
                f.SetValue(to, Remap(f.GetValue(from), map));
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Events.UnityEvent e: return e.Copy();
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Remap(item, map));
                    return copy;
                // Dictionaries are copied into the clone, unlike Unity, whose Instantiate does not
                // carry Dictionary fields over.
                case IDictionary dict:
                    var d = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry e in dict) d[e.Key] = e.Value;
                    return d;
                default: return value;
            }
        }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resume_frame;
        internal float resume_at;
        internal bool stopped;
    }

    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode
    {
        None, Space, Return, Escape, Tab, Backspace, LeftShift, LeftControl, UpArrow, DownArrow, LeftArrow, RightArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Mouse0, Mouse1
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>Set by the host: a key pressed or released before the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed) held.Remove(key);
        }
        internal static void EndFrame() { down.Clear(); }
        internal static void Clear() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>Set by the host: the asset at a Resources path.</summary>
        public static void Register(string path, Object asset) => assets[path.Replace('\\', '/')] = asset;
        public static Object Load(string path) => assets.TryGetValue(path.Replace('\\', '/'), out var a) ? a : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080 screen, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Debug
    {
        public static Action<string> output = Console.WriteLine;
        public static void Log(object message) => output(message is null ? "Null" : message.ToString());
        public static void LogError(object message) => Log("Error: " + message);
        /// <summary>
        /// These debug drawing calls draw nothing, unlike Unity, which draws the lines in the Scene
        /// view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
