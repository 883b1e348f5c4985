// Part of the headless stand-in for the Unity engine: UnityEngine.EventSystems (handler interfaces and event data; the host calls the handlers).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        private readonly EventSystem m_EventSystem;
        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public int pointerId;
        public int clickCount;
        public InputButton button;
        public GameObject pointerPress;
    }

    public class EventSystem : Behaviour
    {
        private static EventSystem s_Current;

        public static EventSystem current
        {
            get { return s_Current != null ? s_Current : (s_Current = Object.FindObjectOfType<EventSystem>()); }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Always false in this stub, unlike Unity, which reports whether the pointer is over an
        /// object hit by the event system's raycasters.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        /// <summary>
        /// Only stores the object here, while Unity's SetSelectedGameObject also sends deselect and
        /// select events to the old and new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }
    }
}
