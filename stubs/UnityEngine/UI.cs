// Stand-in for Unity UI (namespace UnityEngine.UI: Text, Button, InputField), UnityEngine.Events.UnityEvent(<T0>)
// and the UnityEngine.SceneManagement namespace: plain state that draws nothing; only the members the game calls or its scenes wire.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (Action l in listeners.ToArray()) l();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<Action<T0>> listeners = new List<Action<T0>>();

        public void AddListener(Action<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Action<T0> l in listeners.ToArray()) l(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    public class Button : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>The listeners a scene wires in the editor (the host adds them); a click is onClick.Invoke().</summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }
    }

    public class InputField : MonoBehaviour
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value; } }

        /// <summary>Raised with the text when editing ends (tests invoke it: onEndEdit.Invoke(text)).</summary>
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public class SubmitEvent : UnityEngine.Events.UnityEvent<string> { }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Marker only: the game imports this namespace without using anything from it, and a namespace
    /// must hold at least one public type to be importable from another assembly.</summary>
    public static class StandInMarker { }
}
