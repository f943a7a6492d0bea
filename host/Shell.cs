using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Casino.Utility;

namespace Host
{
    /// <summary>
    /// The host's commands: what a user does on the screen (press, type, look), run on the player loop's thread.
    /// </summary>
    public static class Shell
    {
        public static GameServer.Server Server;

        /// <summary>
        /// The first word picks the command and the trimmed remainder is its argument. An empty
        /// line does nothing, and an unknown word is returned as text, not thrown.
        /// </summary>
        public static string Execute(string line)
        {
            // Splitting into at most two parts keeps spaces inside the argument. For example, "set
            // InputField.text a b" gives the command "set" and the argument "InputField.text a b".
            string[] parts = line.Trim().Split(' ', 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "call": return Call(rest);
                case "set": return Set(rest);
                case "show": return Show(rest);
                // Seconds are parsed with the invariant culture, so "0.5" reads the same under any
                // system locale.
                case "wait": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); return string.Empty;
                // The whole trimmed line, including the word "push", is passed on to the server.
                case "push": return Server == null ? "push: the server runs in the first start" : Server.Command(line.Trim());
                case "load": return Load(rest);
                case "click": return Click(rest);
                case "mouse": return Mouse(rest);
                case "": return string.Empty;
                default: return "unknown command: " + parts[0];
            }
        }

        // load <scene>: a scene a scene button opens; like the code's scene buttons, it first drops the listeners of the scene it leaves
        static string Load(string scene)
        {
            if (Scripts.Network.ConnectionManager.IsInitialized)
                Scripts.Network.ConnectionManager.Connection.RemoveAllEventListeners();
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            return string.Empty;
        }

        // call <Component>.<Method> [args]
        static string Call(string rest)
        {
            string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The member is everything after the first dot of the first word. The target is the
            // first active component of that type name.
            Component target = Find(words[0], out string member);
            if (target == null)
                return "no active " + words[0].Split('.')[0];
            string[] args = words.Skip(1).ToArray();
            // Only the name and the argument count are matched. Among overloads with the same
            // count, the first one reflection returns wins. Arguments are split on spaces, so none
            // can contain one.
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == member && m.GetParameters().Length == args.Length);
            if (method == null)
                return "no method " + member + " with " + args.Length + " arguments";
            ParameterInfo[] pars = method.GetParameters();
            object[] values = pars.Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            method.Invoke(target, values);
            return string.Empty;
        }

        // set <Component>.<field> <value>
        static string Set(string rest)
        {
            // The value is split off only once, so it may contain spaces.
            string[] words = rest.Split(' ', 2);
            Component target = Find(words[0], out string member);
            if (target == null)
                return "no active " + words[0].Split('.')[0];
            string value = words.Length > 1 ? words[1] : string.Empty;
            FieldInfo field = target.GetType().GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
                return "no field " + member;
            object current = field.GetValue(target);
            // When a field holds a UI control, the control's value is set and the field keeps its
            // reference. For example, "set X.toggle true" sets isOn.
            if (current is InputField input) input.text = value;
            else if (current is Toggle toggle) toggle.isOn = bool.Parse(value);
            else if (current is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (current is Text text) text.text = value;
            else field.SetValue(target, Convert(value, field.FieldType));
            return string.Empty;
        }

        // mouse <x> <y> [<x2> <y2>]: the left button pressed at a point (world units, as show prints them), dragged to the second, released
        static string Mouse(string rest)
        {
            // At least two numbers are required. Three numbers act like two: the second point is
            // used only when there are four.
            float[] v = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            Press(new Vector3(v[0], v[1], 0), v.Length > 3 ? new Vector3(v[2], v[3], 0) : (Vector3?)null);
            return string.Empty;
        }

        /// <summary>
        /// Pressing, moving and releasing each get their own Engine.Frame, so the game sees the
        /// button go down, the drag and the release on separate frames.
        /// </summary>
        static void Press(Vector3 at, Vector3? to)
        {
            Input.mousePosition = at;
            Input.SetMouseButton(true);
            Engine.Frame();
            if (to != null)
            {
                Input.mousePosition = to.Value;
                Engine.Frame();
            }
            Input.SetMouseButton(false);
            Engine.Frame();
        }

        // click <object> [n]: presses the object's own Button (the n-th active object of that name, from 1, in the order show prints them);
        // an object without one is tapped on its place: the top-most (last drawn) active Button lying there is pressed, its own children's first
        static string Click(string rest)
        {
            // A trailing number is taken as the index: "Card 3" picks the third active "Card". A
            // word that is not a number stays part of the name, and the failed parse leaves n at
            // 0.
            int n = 1, space = rest.LastIndexOf(' ');
            string name = space > 0 && int.TryParse(rest.Substring(space + 1), out n) ? rest.Substring(0, space) : rest;
            Transform[] all = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>(false)).ToArray();
            // Math.Max turns an index of 0 or below into the first match.
            Transform at = all.Where(t => t.name == name).Skip(Math.Max(n, 1) - 1).FirstOrDefault();
            if (at == null)
                return "no active " + rest;
            Button own = at.GetComponents<Button>().FirstOrDefault(b => b.enabled && b.interactable); // looked up without adding one to a placeholder
            // Buttons are tried in this order: the object's own, then the last interactable one
            // among its active children, then the last interactable one anywhere within one world
            // unit of its position.
            Button top = own ?? at.GetComponentsInChildren<Transform>(false).SelectMany(t => t.GetComponents<Button>()).LastOrDefault(b => b.interactable) // drawn over it: its children
                ?? all.SelectMany(t => t.GetComponents<Button>()).LastOrDefault(b => b.interactable && Vector3.Distance(b.transform.position, at.position) < 1);
            if (top == null)
                return Tap(at) ? string.Empty : "no button at " + rest;
            // Invoking onClick runs the listeners directly, with no pointer events.
            top.onClick.Invoke();
            return string.Empty;
        }

        // no Button there either: the mouse taps a point of the object that nothing beside it covers, else nothing drawn over it (a card of a fanned hand)
        static bool Tap(Transform at)
        {
            // The object must have a RectTransform, because the cast is not checked.
            Vector3[] c = new Vector3[4];
            ((RectTransform)at).GetWorldCorners(c);
            RectTransform[] beside = at.parent == null ? new RectTransform[0] : at.parent.Cast<RectTransform>().Where(t => t != at && t.gameObject.activeSelf).ToArray();
            // a point that nothing beside it covers, else one that nothing drawn over it (a later sibling) covers
            foreach (RectTransform[] cover in new[] { beside, beside.Where(b => b.GetSiblingIndex() > at.GetSiblingIndex()).ToArray() })
                foreach (float fy in new[] { .9f, .7f, .5f, .3f, .1f })
                    foreach (float fx in new[] { .5f, .2f, .8f })
                    {
                        // Corner 0 is bottom-left, 1 is top-left and 3 is bottom-right. With fx .5
                        // and fy .9, the point is centred across the width and near the top. Rows
                        // are tried from the top down, and each row is tried at the centre, then
                        // left, then right.
                        Vector3 p = c[0] + (c[3] - c[0]) * fx + (c[1] - c[0]) * fy;
                        if (cover.Any(b => RectTransformUtility.RectangleContainsScreenPoint(b, p, null)))
                            continue;
                        Press(p, null);
                        return true;
                    }
            return false;
        }

        /// <summary>
        /// Enums are parsed by name. Other types go through ChangeType with the invariant culture.
        /// </summary>
        static object Convert(string value, Type type)
        {
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only the short type name is compared, without namespace. Roots are searched in order and
        /// the first match wins; inactive objects are skipped.
        /// </summary>
        static Component Find(string path, out string member)
        {
            int dot = path.IndexOf('.');
            string typeName = dot < 0 ? path : path.Substring(0, dot);
            member = dot < 0 ? string.Empty : path.Substring(dot + 1);
            foreach (GameObject root in Engine.Roots)
                foreach (Component c in root.GetComponentsInChildren<Component>(false))
                    if (c.GetType().Name == typeName)
                        return c;
            return null;
        }

        // show [object]: the active objects with their texts and values
        static string Show(string name)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("scene " + Engine.ActiveScene + (Waiting.IsShowing ? " (waiting)" : string.Empty));
            foreach (GameObject root in Engine.Roots)
                Print(root.transform, name, name == string.Empty, 0, sb);
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// An inactive object hides its whole subtree. Once the named object is reached, it and
        /// everything under it are printed, indented from that object, so an empty name prints
        /// everything.
        /// </summary>
        static void Print(Transform t, string name, bool inside, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeSelf)
                return;
            inside = inside || t.name == name;
            if (inside)
            {
                string values = string.Join(" ", t.GetComponents<Component>().Select(Describe).Where(s => s != null));
                sb.AppendLine(new string(' ', depth * 2) + t.name + (values.Length > 0 ? " " + values : string.Empty));
            }
            foreach (Transform child in t)
                Print(child, name, inside, inside ? depth + 1 : depth, sb);
        }

        static string Describe(Component c)
        {
            switch (c)
            {
                case Text text: return "\"" + text.text + "\"";
                case InputField input: return "[" + input.text + "]";
                case Toggle toggle: return toggle.isOn ? "(on)" : "(off)";
                case Slider slider: return "<" + slider.value.ToString(CultureInfo.InvariantCulture) + ">";
                // An enabled Image with no sprite prints nothing.
                case Image image: return !image.enabled ? "Image(off)" : image.sprite != null ? "{" + image.sprite.name + "}" : null;
                case Button button: return button.interactable ? "Button" : "Button(off)";
                // A sprite whose parent also has a SpriteRenderer is left out, so a group shows
                // only its top position. Positions are rounded to two decimals, e.g. @1.5,-2.33.
                case SpriteRenderer r: return r.transform.parent != null && r.transform.parent.GetComponents<SpriteRenderer>().Length > 0 ? null
                    : string.Format(CultureInfo.InvariantCulture, "@{0:0.##},{1:0.##}", r.transform.position.x, r.transform.position.y);
                case Transform t: return Place(t);
                default: return c.GetType().Name;
            }
        }

        // where an object lies when it is not where it was put: scale, local position, rotation (a window closed at scale 0, a dragged one, a wheel)
        static string Place(Transform t)
        {
            string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "{0:0.##},{1:0.##},{2:0.##}", v.x, v.y, v.z);
            List<string> s = new List<string>();
            // Returning null when nothing differs lets Describe drop the Transform from the line.
            if (t.localScale.x != 1 || t.localScale.y != 1) s.Add("scale " + V(t.localScale));
            if (t.localPosition != Vector3.zero) s.Add("at " + V(t.localPosition));
            if (t.localEulerAngles != Vector3.zero) s.Add("rot " + V(t.localEulerAngles));
            return s.Count > 0 ? "(" + string.Join(" ", s) + ")" : null;
        }
    }
}
