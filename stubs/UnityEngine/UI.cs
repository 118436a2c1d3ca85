// Stand-in for the Unity engine's UI, events and event system (not Unity's code), written from what
// the game's scripts call.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ForEach(l => l());
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => listeners.ForEach(l => l(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public void Select()
        {
            if (EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool on;
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set { if (on != value) { on = value; onValueChanged.Invoke(value); } }
        }
    }

    public class Slider : Selectable
    {
        float current, max = 1;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
        public float maxValue { get => max; set { max = value; this.value = current; } }

        public float value
        {
            get => current;
            set
            {
                // The lower bound is fixed at 0, as this stub has no minValue, whereas Unity
                // clamps between minValue and maxValue.
                value = System.Math.Clamp(value, 0, max);
                if (current != value) { current = value; onValueChanged.Invoke(value); }
            }
        }
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        /// <summary>
        /// No sprite gives null here, whereas Unity falls back to the material's texture or a white
        /// texture.
        /// </summary>
        public Texture mainTexture => sprite?.texture;
    }

    public class InputField : Selectable
    {
        string content = "";
        public Text textComponent { get; set; }
        public bool isFocused => EventSystem.current && EventSystem.current.currentSelectedGameObject == gameObject;

        public string text
        {
            get => content;
            set { content = value; if (textComponent) textComponent.text = value; }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public class EventTrigger : MonoBehaviour
    {
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class EventSystem : MonoBehaviour
    {
        bool selecting;
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }

        void Awake() => current = this;

        /// <summary>A change of selection calls OnSelect on the new object's select handlers.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting || selected == currentSelectedGameObject) return;
            selecting = true;
            currentSelectedGameObject = selected;
            // The previously selected object gets no OnDeselect here, which Unity sends before
            // OnSelect.
            foreach (ISelectHandler handler in selected.GetComponents<ISelectHandler>()) handler.OnSelect(new BaseEventData());
            selecting = false;
        }
    }
}
