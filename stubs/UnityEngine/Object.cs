// A stand-in for Unity (UnityEngine): objects, game objects, components and the hierarchy, with the
// plain behaviour the game's scripts rely on. Not Unity: no rendering, physics or sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            if (!(obj is null)) Frame.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!(obj is null)) Frame.DestroyNow(obj);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.Wake();
            return copy;
        }

        /// <summary>
        /// The copy keeps the original's world position here; Unity's Instantiate with a parent
        /// uses the original's local position under the new parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = Copy(original, parent);
            copy.Wake();
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        // Copies the hierarchy, then every field of its components; a reference into the original's
        // hierarchy points into the copy's, and lists are copied.
        static GameObject Copy(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, parent, map);
            // Every instance field is copied, including private ones without SerializeField,
            // unlike Unity's Instantiate, which copies only serialized fields.
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), map));
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
            copy.transform.parent = parent;
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original.components)
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            foreach (Transform child in original.transform.children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj && map.TryGetValue(obj, out Object inCopy))
                return inCopy;
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            all.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        public Component AddComponent(Type componentType)
        {
            Component component = Attach((Component)Activator.CreateInstance(componentType, true));
            Wake();
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// Transform is kept out of components, so GetComponent&lt;Transform&gt;() gives null in
        /// this stub, unlike Unity, which returns the transform.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Itself first, then the children depth first, inactive ones too.
        public T GetComponentInChildren<T>()
        {
            // Unity's GetComponentInChildren<T>() skips inactive objects unless told to include
            // them.
            foreach (GameObject obj in transform.Tree())
                if (obj.GetComponent<T>() is T found) return found;
            return default;
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            if (!(component is Transform)) components.Add(component);
            return component;
        }

        // Awake for each component that is now active in the hierarchy for the first time.
        internal void Wake()
        {
            foreach (GameObject obj in transform.Tree().Where(g => g.activeInHierarchy).ToList())
                foreach (Component component in obj.components.Where(c => !c.awoken).ToList())
                {
                    component.awoken = true;
                    Frame.Send(component, "Awake");
                }
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Frame.StartCoroutine(this, routine);
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 worldPosition;
        /// <summary>
        /// Setting rotation or localScale leaves the children unchanged in this stub, unlike Unity,
        /// where children turn and scale with their parent.
        /// </summary>
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        // The position in the world; the children move with it.
        public Vector3 position
        {
            get => worldPosition;
            set
            {
                Vector3 move = value - worldPosition;
                foreach (GameObject obj in Tree()) obj.transform.worldPosition += move;
            }
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
                found = found?.children.FirstOrDefault(c => c.gameObject.name == part);
            return found;
        }

        // Turns the forward (z) axis towards the point.
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            float yaw = MathF.Atan2(d.x, d.z), pitch = -MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z));
            rotation = Quaternion.Euler(pitch * 180f / MathF.PI, yaw * 180f / MathF.PI, 0f);
        }

        public void Translate(Vector3 translation) => position += translation;

        internal IEnumerable<GameObject> Tree() =>
            new[] { gameObject }.Concat(children.ToList().SelectMany(c => c.Tree()));
    }
}
