// Stand-in for the Unity engine's UI (UnityEngine.UI): the widgets hold their values and fire their events; no layout, no drawing.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Material material { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string t = "";
        public string text { get => t; set => t = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public Font font { get; set; }
    }

    public class Image : MaskableGraphic
    {
        float fill = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image ?? GetComponent<Image>(); set => targetGraphic = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on = true;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float v;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public bool wholeNumbers { get; set; }
        public float value
        {
            get => v;
            set { var n = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue); if (n == v) return; v = n; onValueChanged.Invoke(n); }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        string t = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        /// <summary>
        /// This stub ignores characterLimit and contentType when setting text, while Unity's
        /// InputField cuts the text to characterLimit when the limit is above zero.
        /// </summary>
        public string text { get => t; set { value ??= ""; if (t == value) return; t = value; onValueChanged.Invoke(value); } }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public ContentType contentType { get; set; }
        public int characterLimit { get; set; }
        /// <summary>
        /// Always false in this stub, unlike Unity, where it reports whether the field currently
        /// has keyboard focus.
        /// </summary>
        public bool isFocused => false;
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 pos = new Vector2(0, 1);
        RectTransform c;
        // A placeholder scroll view has a "Content" child.
        public RectTransform content { get => c != null ? c : go.ph ? c = (RectTransform)transform.Find("Content") : null; set => c = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public Vector2 normalizedPosition { get => pos; set { if (pos == value) return; pos = value; onValueChanged.Invoke(value); } }
        public float horizontalNormalizedPosition { get => pos.x; set => normalizedPosition = new Vector2(value, pos.y); }
        public float verticalNormalizedPosition { get => pos.y; set => normalizedPosition = new Vector2(pos.x, value); }
        public void StopMovement() => velocity = Vector2.zero;
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, .5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
    }

    public class Outline : Shadow { }
}
