// Stands in for Unity's UI types, and for the namespaces that the scripts only name in using lines.
using System;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent
        {
            Action<bool> a;
            public void AddListener(Action<bool> call) => a += call;
            internal void Invoke(bool value) => a?.Invoke(value);
        }

        bool on;
        [NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Raises onValueChanged only when the value changes.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Empty in this stub, unlike Unity's SceneManager, which has static members for loading and
    /// querying scenes.
    /// </summary>
    public class SceneManager { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem { }
}

namespace UnityEngine.Rendering
{
    public class GraphicsSettings { }
}
