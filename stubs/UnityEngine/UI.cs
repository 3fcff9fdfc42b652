// Stand-in for Unity's UI (UnityEngine.UI), scenes (UnityEngine.SceneManagement) and event
// system (UnityEngine.EventSystems). Nothing is drawn; the host calls the buttons' handlers.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;
        /// <summary>The event system of the scene; one always exists here.</summary>
        public static EventSystem current
        {
            get => currentSystem ?? (currentSystem = new EventSystem());
            set => currentSystem = value;
        }
        /// <summary>No UI is hit by touches here: the host presses buttons by calling them.</summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }

    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : UIBehaviour { }

    public class Button : Selectable { }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; } = true;
    }

    public class Slider : Selectable
    {
        float current;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        /// <summary>
        /// Unity's Slider also clamps into minValue..maxValue and re-clamps when a bound changes;
        /// here a changed bound leaves the stored value as is, and no event is raised.
        /// </summary>
        public float value { get => current; set => current = Math.Clamp(value, minValue, Math.Max(minValue, maxValue)); }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        int selected;
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        public UnityEngine.Events.UnityEvent<int> onValueChanged = new UnityEngine.Events.UnityEvent<int>();

        /// <summary>Setting another value shows its option's text and raises onValueChanged.</summary>
        public int value
        {
            get => selected;
            set
            {
                // Unity's Dropdown clamps a new value into the options' range and ignores it when
                // there are none; here any index is stored, and one past the options still raises
                // onValueChanged, caption unchanged.
                if (selected == value) return;
                selected = value;
                if (captionText != null && value < options.Count) captionText.text = options[value].text;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.Events
{
    /// <summary>A UI event whose listeners the scene wires.</summary>
    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> call) => listeners.Add(call);
        public void Invoke(T arg) { foreach (Action<T> l in listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        internal Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        internal static Scene active;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() => active;
        /// <summary>Loads at the end of the frame, through the builder the host registered.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        internal static void RaiseActiveSceneChanged(Scene from, Scene to) => activeSceneChanged?.Invoke(from, to);
        internal static void ResetEvents() { activeSceneChanged = null; active = default; }
    }
}
