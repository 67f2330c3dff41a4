// Stand-in for the Unity player's own loop; not Unity. The host registers scene builders, steps
// frames on a simulated clock and delivers the player's taps and drags.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Seconds of simulated time a frame: 60 frames a second.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;
        private static int frameCount;

        internal static IEnumerable<GameObject> Objects
        {
            get { return objects; }
        }

        /// <summary>
        /// The live objects without a parent, in the order they were made.
        /// </summary>
        public static List<GameObject> Roots
        {
            get { return objects.Where(o => o.transform.parent == null).ToList(); }
        }

        /// <summary>
        /// Registers the code that builds a scene, run when the scene is loaded by name.
        /// </summary>
        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// An object outside every scene, like a prefab: never woken, updated or dropped.
        /// </summary>
        public static GameObject CreateAsset(string name)
        {
            return new GameObject(name, true);
        }

        /// <summary>
        /// Drops every object, kept ones too, the preferences and the ads on screen, as a fresh start
        /// of the player.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in objects)
            {
                gameObject.Destroy();
            }
            objects.Clear();
            coroutines.Clear();
            pendingScene = null;
            PlayerPrefs.DeleteAll();
            RemoteSettings.Load(new string[0]);
            EventSystem.current.currentSelectedGameObject = null;
            BannerView.Shown = null;
            InterstitialAd.Shown = null;
        }

        /// <summary>
        /// One frame: Start where due, Update, coroutines whose wait is over, then a scene load.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            RemoteSettings.Deliver();
            foreach (Behaviour behaviour in Running())
            {
                if (!behaviour.started && Runs(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (Behaviour behaviour in Running())
            {
                if (behaviour.started && Runs(behaviour))
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.frame < frameCount && Time.time >= coroutine.resumeAt && coroutines.Contains(coroutine))
                {
                    Step(coroutine);
                }
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject gameObject in objects.Where(o => !o.Root.kept).ToList())
                {
                    gameObject.Destroy();
                    objects.Remove(gameObject);
                }
                StopInactiveCoroutines();
                scenes[scene]();
            }
        }

        /// <summary>
        /// Runs frames for the given simulated seconds.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int i = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0; --i)
            {
                Frame();
            }
        }

        /// <summary>
        /// A tap reaches a Button only while it is active, enabled and interactable.
        /// </summary>
        public static bool Tap(GameObject target)
        {
            Button button = target ? target.GetComponent<Button>() : null;
            if (!button || !button.enabled || !button.interactable || !target.activeInHierarchy)
            {
                return false;
            }
            EventSystem.current.currentSelectedGameObject = target;
            button.onClick.Invoke();
            return true;
        }

        /// <summary>
        /// Drags the object dx units to the right over the given seconds, a step each frame.
        /// </summary>
        public static bool Drag(GameObject target, float dx, float seconds)
        {
            if (!target || !target.activeInHierarchy)
            {
                return false;
            }
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            PointerEventData eventData = new PointerEventData { delta = new Vector2(dx / frames, 0f) };
            foreach (IBeginDragHandler handler in target.GetComponents<IBeginDragHandler>())
            {
                handler.OnBeginDrag(eventData);
            }
            for (int i = 0; i < frames; ++i)
            {
                foreach (IDragHandler handler in target.GetComponents<IDragHandler>())
                {
                    handler.OnDrag(eventData);
                }
                Frame();
            }
            foreach (IEndDragHandler handler in target.GetComponents<IEndDragHandler>())
            {
                handler.OnEndDrag(eventData);
            }
            return true;
        }

        internal static void Register(GameObject gameObject)
        {
            objects.Add(gameObject);
        }

        internal static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered.");
            }
            pendingScene = name;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine, frame = frameCount };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopInactiveCoroutines()
        {
            coroutines.RemoveAll(c => !c.owner || !c.owner.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Calls the lifecycle method the behaviour's own class declares, private or not, as Unity
        /// does; an exception is printed and play goes on.
        /// </summary>
        internal static void Call(Behaviour behaviour, string name)
        {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(Behaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance
                        | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        private static List<Behaviour> Running()
        {
            return objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.Components.OfType<Behaviour>()).Where(b => b.awake).ToList();
        }

        private static bool Runs(Behaviour behaviour)
        {
            return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        private static void Step(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(coroutine);
                return;
            }
            WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
            coroutine.frame = frameCount;
            coroutine.resumeAt = wait == null ? 0f : Time.time + wait.seconds;
        }
    }
}
