// Part of the headless stand-in for the Unity engine: UnityEngine.UI components (state and events only, nothing drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        // The canvas renderer's alpha as CrossFadeAlpha last asked it to fade, and over how long (nothing is drawn).
        public float alpha = 1f;
        public float alphaFadeDuration;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // The alpha is set at once and ignoreTimeScale is ignored, unlike Unity, which fades
            // the CanvasRenderer's alpha over the duration.
            this.alpha = alpha;
            alphaFadeDuration = duration;
        }
    }

    public class MaskableGraphic : Graphic
    {
        public bool maskable = true;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public Font font;
        public TextAnchor alignment;
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        private float m_FillAmount = 1f;
        private Sprite m_OverrideSprite;
        public Sprite sprite;
        public Type type;
        public bool preserveAspect;

        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set { m_OverrideSprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// This stub leaves the size unchanged, unlike Unity, which sets the RectTransform to the
        /// sprite's pixel size.
        /// </summary>
        public void SetNativeSize()
        {
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        // The image the selectable tints: the scene sets it.
        public Image image;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField]
        private bool m_IsOn;
        [SerializeField]
        private ToggleGroup m_Group;

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group?.m_Toggles.Remove(this);
                m_Group = value;
                if (value != null)
                {
                    value.m_Toggles.Add(this);
                    if (m_IsOn)
                    {
                        value.NotifyToggleOn(this);
                    }
                }
            }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value)
            {
                return;
            }
            // A toggle in a group always turns off here, whatever allowSwitchOff holds, unlike
            // Unity, which keeps the group's last toggle on when allowSwitchOff is false.
            m_IsOn = value;
            if (value && m_Group != null)
            {
                m_Group.NotifyToggleOn(this);
            }
            if (notify)
            {
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff;
        [SerializeField]
        internal List<Toggle> m_Toggles = new List<Toggle>();

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t.isOn);
        }

        public void SetAllTogglesOff()
        {
            foreach (Toggle t in m_Toggles.ToArray())
            {
                t.isOn = false;
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        [SerializeField]
        private Vector2 m_NormalizedPosition;

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                if (m_NormalizedPosition != value)
                {
                    // Only the stored value and the event change, unlike Unity, which also moves
                    // the content within the viewport.
                    m_NormalizedPosition = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        [SerializeField]
        private float m_Value;

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
                if (v != m_Value)
                {
                    m_Value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }

        public float normalizedValue
        {
            get { return Mathf.InverseLerp(minValue, maxValue, m_Value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
    }

    public class LayoutElement : Behaviour
    {
        public bool ignoreLayout;
        public float minWidth = -1f;
        public float minHeight = -1f;
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
        public float flexibleWidth = -1f;
        public float flexibleHeight = -1f;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
    }

    // Stacks the active children from the top down, each by its height, as the layout pass would.
    public class VerticalLayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
        public float spacing;

        private void LateUpdate()
        {
            float y = -padding.top;
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    RectTransform rect = child as RectTransform;
                    child.localPosition = new Vector3(child.localPosition.x, y, child.localPosition.z);
                    y -= (rect != null ? rect.sizeDelta.y : 0f) + spacing;
                }
            }
        }
    }

    public class GridLayoutGroup : Behaviour
    {
    }

    public class ContentSizeFitter : Behaviour
    {
    }

    public class Mask : Behaviour
    {
    }

    public class Shadow : Behaviour
    {
    }

    public class Outline : Shadow
    {
    }
}
