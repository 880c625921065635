// Stand-in for the Unity engine, which is not rebuilt: EventSystem, pointer events, UIBehaviour and CanvasGroup
using System.Collections.Generic;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current => systems.Count > 0 ? systems[0] : null;
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        public bool IsPointerOverGameObject() => EngineLoop.PointerOverUI;
        protected override void OnEnable() => systems.Add(this);
        protected override void OnDisable() => systems.Remove(this);
    }

    public class PointerEventData
    {
        /// <summary>
        /// The argument is dropped. Unity's PointerEventData keeps the event system it was given.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}
