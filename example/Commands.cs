using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The player's typed input and a look at the screen, one command a line.</summary>
    public static class Commands
    {
        /// <summary>
        /// Parses with the invariant culture, so "0.5" reads the same whatever the machine's
        /// locale.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// Maps a point in world units to screen pixels through the main camera, on the z = 0
        /// plane.
        /// </summary>
        static Vector2 Screen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));

        /// <summary>Runs one command; false for quit.</summary>
        public static bool Execute(string line)
        {
            // Runs of spaces count as one separator. A blank line gives no parts and is ignored
            // without stopping the loop.
            string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return true;
            switch (a[0])
            {
                case "quit": return false;
                // One frame is run after the click so its effects show in the next "show".
                case "click": Click(a[1], a.Length > 2 ? a[2] : null); Engine.Frame(); break;
                case "drag": Drag(F(a[1]), F(a[2]), F(a[3]), F(a[4])); break;
                case "touch":
                    // Began and Ended go to separate frames, so scripts polling the touch see both
                    // phases.
                    Input.SetTouch(Screen(F(a[1]), F(a[2])), TouchPhase.Began); Engine.Frame();
                    Input.SetTouch(Screen(F(a[1]), F(a[2])), TouchPhase.Ended); Engine.Frame();
                    break;
                // The key is parsed by its KeyCode member name, and the match is case-sensitive.
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1])); Engine.Frame(); break;
                case "trigger": Trigger(a[1], a[2]); Engine.Frame(); break;
                case "wait": Engine.Run(F(a[1])); break;
                case "show": Console.WriteLine(Show()); break;
                default: Console.WriteLine("Unknown command: " + a[0]); break;
            }
            return true;
        }

        /// <summary>What a UI button's onClick does: the method of the scene's first active
        /// component of that class, with an optional number for its one parameter; a property
        /// such as Dropdown.value is set to the number, as choosing an entry does.</summary>
        public static void Click(string target, string arg)
        {
            string[] parts = target.Split('.');
            // Matches only the simple class name, in GameManager's assembly, ignoring namespaces.
            // The first match wins.
            Type type = typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == parts[0]);
            // FindObjectsOfType returns only active objects, so an inactive component cannot be
            // clicked.
            Component c = type == null ? null : UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().FirstOrDefault();
            // Matches by name and by parameter count, 0 without a number and 1 with one, at any
            // visibility. Without such a method, it falls back to a public property's setter.
            MethodInfo m = type?.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(mi => mi.Name == parts[1] && mi.GetParameters().Length == (arg == null ? 0 : 1))
                ?? type?.GetProperty(parts[1])?.GetSetMethod();
            if (c == null || m == null)
            {
                Console.WriteLine("Nothing to click: " + target);
                return;
            }
            object[] args = arg == null ? null : new[] { Arg(m.GetParameters()[0].ParameterType, arg) };
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>
        /// An enum is given by its integer value, for example "2" for the member whose value is 2.
        /// Other types go through ChangeType with the invariant culture.
        /// </summary>
        static object Arg(Type type, string s) =>
            type.IsEnum ? Enum.ToObject(type, int.Parse(s)) : Convert.ChangeType(s, type, CultureInfo.InvariantCulture);

        /// <summary>A press, a move over a few frames and a release, in world units.</summary>
        public static void Drag(float x1, float y1, float x2, float y2)
        {
            Input.SetTouch(Screen(x1, y1), TouchPhase.Began);
            Engine.Frame();
            const int steps = 30;
            // With 30 steps from x1 = 0 to x2 = 3, the moves land at 0.1, 0.2 and so on up to
            // exactly 3.
            for (int i = 1; i <= steps; i++)
            {
                Input.SetTouch(Screen(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps), TouchPhase.Moved);
                Engine.Frame();
            }
            Input.SetTouch(Screen(x2, y2), TouchPhase.Ended);
            Engine.Frame();
        }

        /// <summary>The physics reporting that the other object's collider entered the first's trigger.</summary>
        public static void Trigger(string path, string otherPath)
        {
            GameObject g = GameObject.Find(path), other = GameObject.Find(otherPath);
            if (g == null || other == null)
            {
                Console.WriteLine("No object at " + (g == null ? path : otherPath));
                return;
            }
            g.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
        }

        /// <summary>
        /// Builds the root-to-object path joined by "/", such as "Canvas/CoinsText", the form
        /// GameObject.Find accepts.
        /// </summary>
        static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        /// <summary>The active scene, then each active object that shows something (a text, input
        /// field, toggle, disabled button, sprite, slider, collider or open panel).</summary>
        public static string Show()
        {
            List<string> lines = new List<string> { "scene " + SceneManager.GetActiveScene().name };
            // Only active objects are returned. RectTransforms are included, so UI objects are
            // listed too.
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>())
            {
                GameObject g = t.gameObject;
                string path = PathOf(t), lower = g.name.ToLowerInvariant();
                // Each matching component adds its own line, so one object can appear several
                // times.
                if (g.GetComponent<Text>() is Text text) lines.Add(path + ": " + text.text);
                if (g.GetComponent<TextMesh>() is TextMesh mesh) lines.Add(path + ": " + mesh.text);
                if (g.GetComponent<InputField>() is InputField field) lines.Add(path + ": " + field.text);
                if (g.GetComponent<Toggle>() is Toggle toggle) lines.Add(path + ": " + (toggle.isOn ? "on" : "off"));
                // Only disabled selectables are listed. Enabled ones add nothing here.
                if (g.GetComponent<Selectable>() is Selectable selectable && !selectable.enabled) lines.Add(path + " (disabled)");
                if (g.GetComponent<SpriteRenderer>() is SpriteRenderer sprite && sprite.sprite != null) lines.Add(path + ": sprite " + sprite.sprite.name);
                if (g.GetComponent<Slider>() is Slider slider) lines.Add(path + ": " + slider.value.ToString(CultureInfo.InvariantCulture) + "/" + slider.maxValue.ToString(CultureInfo.InvariantCulture));
                if (g.GetComponent<Collider2D>() != null) lines.Add(path + " (collider) at " + t.position);
                // "Open" is judged by name alone: any active object whose name contains panel,
                // screen or popup is reported.
                if (lower.Contains("panel") || lower.Contains("screen") || lower.Contains("popup")) lines.Add(path + " [open]");
            }
            return string.Join(Environment.NewLine, lines);
        }
    }
}
