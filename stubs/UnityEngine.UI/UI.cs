// Stand-in for Unity's UnityEngine.UI (Graphic, Image, Text, Button, Slider, Mask, CanvasScaler): a plain replacement so the game's scripts run outside the engine.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        internal override void AfterCopy() => onClick = new ButtonClickedEvent();
    }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        float current;

        /// <summary>
        /// In this stub minValue and maxValue are fixed at 0 and 1 with no setters, so every value
        /// is clamped to 0 to 1. In Unity's Slider both limits can be set.
        /// </summary>
        public float minValue { get; } = 0f;
        public float maxValue { get; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v != current)
                {
                    current = v;
                    onValueChanged.Invoke(v);
                }
            }
        }

        internal override void AfterCopy() => onValueChanged = new SliderEvent();
    }

    public class Mask : MonoBehaviour
    {
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
    }
}
