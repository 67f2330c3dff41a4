// Stand-in for Unity's UI, events, event system and scene manager; not Unity. Nothing is drawn:
// the host reads the state, and taps and drags come in through Engine.Tap and Engine.Drag.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            this.listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in this.listeners.ToList())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>
        /// Set by each tap to the object tapped.
        /// </summary>
        public GameObject currentSelectedGameObject { get; set; }
    }

    public class PointerEventData
    {
        /// <summary>
        /// How far the pointer moved since the last drag event.
        /// </summary>
        public Vector2 delta;
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// At the end of the frame, drops the scene but what is kept and builds the named one.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    /// <summary>
    /// Moves its content with a horizontal drag; no inertia or elasticity.
    /// </summary>
    public class ScrollRect : Behaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public bool horizontal = true;

        /// <summary>
        /// t puts the content at x = -t times its width beyond the view (its sizeDelta.x).
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get { return this.content.sizeDelta.x == 0f ? 0f : -this.content.localPosition.x / this.content.sizeDelta.x; }
            set
            {
                Vector3 position = this.content.localPosition;
                this.content.localPosition = new Vector3(-value * this.content.sizeDelta.x, position.y, position.z);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (this.horizontal)
            {
                Vector3 position = this.content.localPosition;
                this.content.localPosition = new Vector3(position.x + eventData.delta.x, position.y, position.z);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
