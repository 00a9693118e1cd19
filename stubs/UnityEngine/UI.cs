// Stand-in for the Unity engine: UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
        /// <summary>A clone's own event, holding the same listeners, as Instantiate makes it.</summary>
        internal object Copy() { var copy = (UnityEvent)Activator.CreateInstance(GetType()); copy.listeners.AddRange(listeners); return copy; }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventSystem : MonoBehaviour { }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem event_system) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem event_system) : base(event_system) { }
        public Vector2 position;
        public RaycastResult pointerCurrentRaycast;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public bool native_size;
        /// <summary>
        /// This stub only sets a flag, unlike Unity, which resizes the RectTransform to the
        /// sprite's size.
        /// </summary>
        public void SetNativeSize() { native_size = true; }
    }

    public class Outline : Behaviour { public Color effectColor = new Color(0f, 0f, 0f, 0.5f); }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// This stub has no interactable flag, unlike Unity's Button, which ignores clicks while it
        /// is off.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Slider : MonoBehaviour
    {
        public float minValue;
        public float maxValue = 1;
        public bool wholeNumbers;
        private float current;
        /// <summary>
        /// Setting value raises no onValueChanged event here, unlike Unity's Slider.
        /// </summary>
        public float value
        {
            get => current;
            set => current = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
        }
    }

    public class InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
