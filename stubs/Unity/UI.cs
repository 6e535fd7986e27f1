// A stand-in for the Unity engine's UI: events, pointer handlers, the uGUI components and
// TextMeshPro's text, holding what the game's scripts set and read.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
        internal override UnityEventBase Copy() { UnityEvent copy = (UnityEvent)MemberwiseClone(); copy.calls = calls.ToList(); return copy; }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
        internal override UnityEventBase Copy() { UnityEvent<T0> copy = (UnityEvent<T0>)MemberwiseClone(); copy.calls = calls.ToList(); return copy; }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public GameObject pointerEnter;
        public Vector2 position;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public List<Entry> triggers = new List<Entry>();

        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.Where(e => e.eventID == id).ToArray()) entry.callback.Invoke(eventData);
        }

        public void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        /// <summary>
        /// Sets color at once, ignoring duration, ignoreTimeScale and useAlpha; Unity's
        /// CrossFadeColor tweens the CanvasRenderer's colour over the duration and leaves color as
        /// it was.
        /// </summary>
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
    }

    public class Image : Graphic { public Sprite sprite; }
    public class RawImage : Graphic { public Texture texture; }
    public class Text : Graphic { public string text = ""; }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public bool IsActive() { return isActiveAndEnabled; }
        /// <summary>
        /// Only the own flag counts here; Unity's IsInteractable is also false when a parent
        /// CanvasGroup blocks interaction.
        /// </summary>
        public bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any click counts here, as PointerEventData carries no button; Unity's Button reacts
            // only to the left button.
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        [SerializeField] private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value) return;
                m_Text = value ?? "";
                onValueChanged.Invoke(m_Text);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData { public string text; }
        public List<OptionData> options = new List<OptionData>();
        public int value;

        public void ClearOptions() { options.Clear(); value = 0; }
        public void AddOptions(List<string> labels) { options.AddRange(labels.Select(l => new OptionData { text = l })); }
    }

    public class GraphicRaycaster : Behaviour { }

    /// <summary>Places its active children in rows of constraintCount cells, each frame, top left first.</summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        public int constraintCount = 1;
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;

        /// <summary>
        /// Unity's grid places children's RectTransforms on layout rebuilds and also applies
        /// padding, start corner and child alignment; here only count, size and spacing are used,
        /// on every Update.
        /// </summary>
        void Update()
        {
            Transform[] cells = transform.children.Where(c => c.gameObject.activeSelf).ToArray();
            for (int i = 0; i < cells.Length; i++)
            {
                int column = i % System.Math.Max(constraintCount, 1), row = i / System.Math.Max(constraintCount, 1);
                cells[i].localPosition = new Vector3(column * (cellSize.x + spacing.x) + cellSize.x / 2, -(row * (cellSize.y + spacing.y) + cellSize.y / 2), 0);
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic { public string text = ""; }
}
