// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform, coroutines); not Unity. Engine.cs drives it frame by frame.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Base of scene objects and assets; tests true while it is alive.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists.destroyed;
        }

        /// <summary>
        /// Clones the object with its components and children as a new root, then wakes it.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored in this stub, unlike Unity, which gives the clone
            // that rotation.
            GameObject clone = original.Clone(null);
            clone.name = original.name + "(Clone)";
            clone.transform.localPosition = position;
            clone.SetActive(original.activeSelf);
            return clone;
        }

        /// <summary>
        /// Keeps the object's root through scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            // This stub keeps the whole root when given a child, whereas Unity keeps only root
            // objects and logs a warning for a child.
            GameObject gameObject = target as GameObject ?? ((Component)target).gameObject;
            gameObject.Root.kept = true;
        }

        internal Object Copy()
        {
            return (Object)this.MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private bool active = true;
        internal bool kept;
        internal readonly bool asset;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            // Every object gets a RectTransform in this stub, whereas Unity gives a new GameObject
            // a plain Transform.
            this.transform = this.AddComponent<RectTransform>();
            if (!asset)
            {
                Engine.Register(this);
            }
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return this.active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                return this.active && !this.asset && !this.destroyed
                    && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy);
            }
        }

        internal GameObject Root
        {
            get { return this.transform.parent == null ? this : this.transform.parent.gameObject.Root; }
        }

        internal IEnumerable<Component> Components
        {
            get { return this.components; }
        }

        /// <summary>
        /// The first live object in the scene with this name that is active in the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            this.Attach(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return this.components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return this.components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return this.GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object's components, then those of its active children, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            IEnumerable<T> found = this.components.OfType<T>();
            foreach (Transform child in this.transform.children.Where(c => c.gameObject.activeSelf))
            {
                found = found.Concat(child.gameObject.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        public void SetActive(bool value)
        {
            if (this.active == value)
            {
                return;
            }
            this.active = value;
            if (value)
            {
                this.Wake();
            }
            else
            {
                Engine.StopInactiveCoroutines();
            }
        }

        /// <summary>
        /// Runs Awake on every behaviour below this object that is first active now.
        /// </summary>
        internal void Wake()
        {
            foreach (Behaviour behaviour in this.components.OfType<Behaviour>().ToList())
            {
                behaviour.Wake();
            }
            foreach (Transform child in this.transform.children.ToList())
            {
                child.gameObject.Wake();
            }
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject clone = new GameObject(this.name);
            clone.active = parent != null && this.active;
            clone.transform.parent = parent;
            clone.transform.localPosition = this.transform.localPosition;
            ((RectTransform)clone.transform).sizeDelta = ((RectTransform)this.transform).sizeDelta;
            foreach (Component component in this.components.Where(c => !(c is Transform)))
            {
                Component copy = (Component)component.Copy();
                if (copy is Behaviour behaviour)
                {
                    behaviour.awake = behaviour.started = false;
                }
                clone.Attach(copy);
            }
            foreach (Transform child in this.transform.children)
            {
                child.gameObject.Clone(clone.transform);
            }
            return clone;
        }

        internal void Destroy()
        {
            this.destroyed = true;
            foreach (Component component in this.components)
            {
                component.destroyed = true;
            }
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            this.components.Add(component);
            if (component is Behaviour behaviour)
            {
                behaviour.Wake();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return this.gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return this.gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return this.gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return this.gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awake;
        internal bool started;

        internal void Wake()
        {
            if (this.awake || !this.gameObject.activeInHierarchy)
            {
                return;
            }
            this.awake = true;
            Engine.Call(this, "Awake");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine at once up to its first yield, then once a frame while it waits.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        /// <summary>
        /// Moving an object under an active parent wakes it.
        /// </summary>
        public Transform parent
        {
            get { return this.parentTransform; }
            set
            {
                this.parentTransform?.children.Remove(this);
                this.parentTransform = value;
                value?.children.Add(this);
                this.gameObject.Wake();
            }
        }

        public int childCount
        {
            get { return this.children.Count; }
        }

        public Transform GetChild(int index)
        {
            return this.children[index];
        }
    }

    /// <summary>
    /// Every transform is one: the anchored position is the local position and the lower offset,
    /// the upper offset is that plus the size.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(this.localPosition.x, this.localPosition.y); }
            set { this.localPosition = new Vector3(value.x, value.y, this.localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return this.anchoredPosition; }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(this.localPosition.x + this.sizeDelta.x, this.localPosition.y + this.sizeDelta.y); }
            set { this.sizeDelta = new Vector2(value.x - this.localPosition.x, value.y - this.localPosition.y); }
        }
    }
}
