// Stand-in for the engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events):
// state-only graphics, buttons whose clicks call their wired handlers, and the pointer interfaces
// that the host's input reaches.
using System;
using System.Collections.Generic;
using EngineStandIn;

namespace UnityEngine.Events
{
    /// <summary>A handler wired to an event: the target, its method's name and one argument.</summary>
    public class PersistentCall
    {
        public readonly object target;
        public readonly string method;
        public readonly object argument;
        public PersistentCall(object target, string method, object argument) { this.target = target; this.method = method; this.argument = argument; }
    }

    public class UnityEvent
    {
        internal readonly List<PersistentCall> calls = new List<PersistentCall>();
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        /// <summary>Wires a handler as the editor would, so that a copy of the object keeps it.</summary>
        public void AddPersistentListener(object target, string method, object argument = null) => calls.Add(new PersistentCall(target, method, argument));
        public void Invoke()
        {
            foreach (PersistentCall c in calls.ToArray())
                if (c.argument == null) Host.Call(c.target, c.method); else Host.Call(c.target, c.method, c.argument);
            foreach (Action a in listeners.ToArray()) a();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 delta;
    }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>
        /// Any value can be set here, where Unity clamps fillAmount to the range 0 to 1.
        /// </summary>
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, EventSystems.IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }
}
