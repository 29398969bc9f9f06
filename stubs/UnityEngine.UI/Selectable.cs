// Stand-in for Unity's uGUI controls (UnityEngine.UI.Selectable, Button, Toggle, InputField): state and events, no input of their own.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        private ButtonClickedEvent m_OnClick;

        public ButtonClickedEvent onClick => m_OnClick ??= new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] private bool m_IsOn;
        private ToggleEvent m_OnValueChanged;

        public ToggleEvent onValueChanged => m_OnValueChanged ??= new ToggleEvent();
        // As in Unity, a changed value raises onValueChanged.
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] private string m_Text = "";
        private OnChangeEvent m_OnValueChanged;
        private SubmitEvent m_OnEndEdit;

        public OnChangeEvent onValueChanged => m_OnValueChanged ??= new OnChangeEvent();
        public SubmitEvent onEndEdit => m_OnEndEdit ??= new SubmitEvent();
        public string text
        {
            get => m_Text;
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
        }
    }
}
