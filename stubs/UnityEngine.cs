// Stand-in for the Unity engine (UnityEngine and its AI and SceneManagement modules): the scene's
// objects and components, the player loop that sends their messages, transforms, box raycasts, the
// character controller, time, logging. No renderer: nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        internal const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Takes only GameObjects: passing a component throws on the cast, where Unity destroys
        /// just that component.
        /// </summary>
        public static void Destroy(Object obj) => PlayerLoop.destroys.Add((GameObject)obj);

        // A copy of the object, its children and components; references into the original point into the copy.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(parent, map);
            foreach (Object o in map.Values)
                for (Type t = o.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields))
                        if (f.GetValue(o) is Object target && map.TryGetValue(target, out Object mapped)) f.SetValue(o, mapped);
            // Every copied object is activated, even one inactive in the original, where Unity
            // keeps each object's own active state. Until this point the copies stay inactive
            // while their references are remapped.
            foreach (GameObject go in map.Values.OfType<GameObject>()) go.SetActive(true);
            return copy;
        }

        internal Object Clone() => (Object)MemberwiseClone();

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || a is null && b.destroyed || b is null && a.destroyed;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name) : this(name, true) { }

        private GameObject(string name, bool active)
        {
            this.name = name;
            this.active = active;
            scene.Add(this);
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        internal bool live => active && !destroyed && (transform.parent == null || transform.parent.gameObject.live);

        public static GameObject Find(string name) => scene.FirstOrDefault(g => g.live && g.name == name);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

        private Component Add(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(required.type.IsInstanceOfType)) Add(required.type);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (live) component.Wake();
            return component;
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            // Only this object's own components wake or sleep. Children get no OnEnable or
            // OnDisable, and a parent's state is not checked, where Unity goes by the whole
            // hierarchy.
            foreach (Component c in components.ToArray())
                if (value) c.Wake(); else c.Sleep();
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray()) c.Send(methodName, value);
        }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, false) { layer = layer };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            foreach (Component c in components.Where(c => c is not Transform))
                copy.components.Add((Component)(map[c] = c.Clone()));
            foreach (Transform child in transform) child.gameObject.Copy(copy.transform, map);
            return copy;
        }

        internal void Kill()
        {
            foreach (Transform child in transform) child.gameObject.Kill();
            bool wasLive = live;
            foreach (Component c in components)
            {
                if (wasLive) c.Sleep();
                c.destroyed = true;
            }
            destroyed = true;
            scene.Remove(this);
            transform.SetParent(null);
            PlayerLoop.coroutines.RemoveAll(c => c.owner.gameObject.destroyed);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool awoken, on = true;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // The host's part: sets a serialized field by name, as loading a scene does.
        public Component Set(string field, object value)
        {
            for (Type t = GetType(); ; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Fields);
                if (f != null)
                {
                    f.SetValue(this, value);
                    return this;
                }
            }
        }

        // Messages are found by name, private or not, as Unity does.
        internal void Send(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (on) Send("OnEnable");
        }

        internal void Sleep()
        {
            if (on) Send("OnDisable");
        }
    }

    public class Behaviour : Component
    {
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (gameObject.live) Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine, owner = this };
            PlayerLoop.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => PlayerLoop.coroutines.Remove(routine);
    }

    public class ScriptableObject : Object { }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float wait;

        internal void Step()
        {
            // Only WaitForSeconds is counted. Yielding a nested routine or another Coroutine just
            // waits one frame, where Unity waits for it to finish.
            if (routine.MoveNext()) wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
            else PlayerLoop.coroutines.Remove(this);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // The host's part: the frames that Unity's player loop runs, and quitting.
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> destroys = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        private static IEnumerable<Component> Components() => GameObject.scene.ToArray().SelectMany(g => g.components);

        private static MonoBehaviour[] Running() => Components().OfType<MonoBehaviour>().Where(b => b.on && b.gameObject.live).ToArray();

        /// <summary>
        /// No FixedUpdate, LateUpdate or physics step runs, so a Rigidbody's velocity never moves
        /// it. deltaTime is the given value, not measured time.
        /// </summary>
        public static void Frame(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime;
            Coroutine[] waiting = coroutines.ToArray();
            foreach (MonoBehaviour b in Running().Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (MonoBehaviour b in Running().Where(b => b.started)) b.Send("Update");
            foreach (Coroutine c in waiting.Where(coroutines.Contains))
                if ((c.wait -= deltaTime) <= 0) c.Step();
            foreach (GameObject go in destroys.ToArray()) go.Kill();
            destroys.Clear();
        }

        public static void Quit()
        {
            foreach (Component c in Components()) c.Send("OnApplicationQuit");
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parent;
        /// <summary>
        /// Always world space. A child keeps its own position and rotation when its parent moves,
        /// where Unity carries children along.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 down => new Vector3(0, -1, 0);
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        private N.Quaternion q;

        public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };

        // Degrees, applied z, x, then y, as Unity does.
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180) };

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };

        public static Vector3 operator *(Quaternion a, Vector3 v)
        {
            N.Vector3 r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), a.q);
            return new Vector3(r.X, r.Y, r.Z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color yellow => new Color { r = 1, g = 0.92f, b = 0.016f, a = 1 };
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Collider : Component
    {
        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
    }

    // An axis-aligned box of size about its object's position.
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal static IEnumerable<BoxCollider> All(int layerMask) =>
            GameObject.scene.Where(g => g.live && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components.OfType<BoxCollider>()).ToArray();

        internal bool Overlaps(Vector3 center, Vector3 halfExtents) =>
            Enumerable.Range(0, 3).All(i => MathF.Abs(center[i] - transform.position[i]) < halfExtents[i] + size[i] / 2);
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// Uses every layer, where Unity's default mask leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(origin, direction, out _, maxDistance, ~0);

        // The nearest box in the mask within maxDistance; a ray that starts inside a box misses it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            foreach (BoxCollider box in BoxCollider.All(layerMask))
            {
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float lo = box.transform.position[i] - box.size[i] / 2, hi = lo + box.size[i];
                    if (d[i] == 0)
                    {
                        if (origin[i] < lo || origin[i] > hi) near = float.PositiveInfinity;
                        continue;
                    }
                    float t1 = (lo - origin[i]) / d[i], t2 = (hi - origin[i]) / d[i];
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near < 0 || near > far || near > maxDistance || hitInfo.collider != null && near >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = box, distance = near };
            }
            return hitInfo.collider != null;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        // Mass 1.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // ForceMode.Force changes nothing here, where Unity applies it as acceleration over
            // the physics step.
            if (mode == ForceMode.Impulse) velocity = velocity + force;
        }
    }

    public enum ForceMode { Force, Impulse }

    public class ControllerColliderHit
    {
        public Collider collider;
        public Vector3 moveDirection;
    }

    // Radius 0.5. Move shifts the object, then reports each box it now overlaps; it doesn't stop at them.
    public class CharacterController : Component
    {
        public float height = 2;

        public void Move(Vector3 motion)
        {
            transform.position = transform.position + motion;
            foreach (BoxCollider box in BoxCollider.All(~0))
                if (box.gameObject != gameObject && box.Overlaps(transform.position, new Vector3(0.5f, height / 2, 0.5f)))
                    gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = box, moveDirection = motion.normalized });
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera on a live object, where Unity picks the camera by the
        /// MainCamera tag.
        /// </summary>
        public static Camera main => GameObject.scene.Where(g => g.live).SelectMany(g => g.components.OfType<Camera>()).FirstOrDefault(c => c.enabled);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static string version => Assembly.Load("Assembly-CSharp").GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
    }

    public class Texture2D : Object { }

    public class SerializeField : Attribute { }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) => type = requiredComponent;
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// An empty behaviour: no agent ever moves.
    /// </summary>
    public class NavMeshAgent : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        // A new scene in Single mode: every object of the old one is destroyed.
        public static void LoadScene(string sceneName)
        {
            // Destroys everything at once and loads nothing, ignoring sceneName. Unity loads the
            // named scene's objects and completes the load in a later frame.
            foreach (GameObject go in GameObject.scene.ToArray()) go.Kill();
        }
    }
}
