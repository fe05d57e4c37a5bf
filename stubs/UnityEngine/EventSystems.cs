// Stand-in for the Unity engine (UnityEngine.EventSystems): handler interfaces, event data and selection dispatch.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class EventSystem : MonoBehaviour
    {
        private bool _selecting;

        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        protected virtual void OnEnable() { if (current == null) current = this; }
        /// <summary>
        /// Disabling the current system sets current to null here even while another EventSystem is
        /// enabled, unlike Unity, which then makes the next enabled EventSystem current.
        /// </summary>
        protected virtual void OnDisable() { if (current == this) current = null; }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        // OnDeselect on the handlers of the old selection, then OnSelect on those of the new one.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (_selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == currentSelectedGameObject) return;
            _selecting = true;
            try
            {
                var old = currentSelectedGameObject;
                if (old != null)
                    foreach (var h in old.GetComponents<IDeselectHandler>())
                        if (!(h is Behaviour b) || b.isActiveAndEnabled) h.OnDeselect(pointer);
                currentSelectedGameObject = selected;
                if (selected != null)
                    foreach (var h in selected.GetComponents<ISelectHandler>())
                        if (!(h is Behaviour b) || b.isActiveAndEnabled) h.OnSelect(pointer);
            }
            finally { _selecting = false; }
        }
    }

    public class BaseEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem) { _eventSystem = eventSystem; }

        public GameObject selectedObject
        {
            get { return _eventSystem.currentSelectedGameObject; }
            set { _eventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 delta { get; set; }
    }
}
