// Stand-in for the Unity engine's UI (UnityEngine.UI): Text, Image, InputField, Button and ScrollRect keep
// their values; nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string textValue = "";

        public string text
        {
            get => textValue;
            set => textValue = value ?? "";
        }

    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        /// <summary>Gives the control the focus; there is no keyboard or pointer here, so nothing follows.</summary>
        public virtual void Select() { }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        [SerializeField] string textValue = "";

        public string text
        {
            get => textValue;
            set => textValue = value ?? "";
        }

        /// <summary>Opens the field for typing; text is set directly here, so nothing follows.</summary>
        public void ActivateInputField() { }
    }

    public class ScrollRect : EventSystems.UIBehaviour
    {
        public RectTransform content;
        public float verticalNormalizedPosition;
    }
}
