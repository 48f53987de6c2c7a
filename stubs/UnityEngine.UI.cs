// Stand-in for Unity's UI (UnityEngine.UI): texts, images and the controls that the game's
// dialogs use, with their value-changed and click events; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        private string value = string.Empty;

        public string text
        {
            get { return value; }
            set { this.value = value ?? string.Empty; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any click fires here, since PointerEventData carries no button. Unity's Button fires
            // only for the left pointer button, and its interactable check also heeds enclosing
            // CanvasGroups.
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }

    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff;
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on;

        /// <summary>
        /// Turning a grouped toggle on turns the others of its group off first; the last toggle on
        /// in a group that allows no switching off stays on. The event fires on each change.
        /// </summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                    return;
                if (group != null && !value && !group.allowSwitchOff && !anyOtherOn())
                    return;
                on = value;
                if (group != null && value)
                {
                    foreach (Toggle t in FindObjectsOfType<Toggle>())
                    {
                        if (t != this && t.group == group)
                            t.isOn = false;
                    }
                }
                onValueChanged.Invoke(on);
            }
        }

        private bool anyOtherOn()
        {
            foreach (Toggle t in FindObjectsOfType<Toggle>())
            {
                if (t != this && t.group == group && t.on)
                    return true;
            }
            return false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public float minValue = 0f;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();
        private float current;

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current)
                    return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        private string value = string.Empty;

        public string text
        {
            get { return value; }
            // The value is stored as given. Unity's InputField cuts text that is set down to its
            // character limit when one is set.
            set { this.value = value ?? string.Empty; }
        }
    }
}
