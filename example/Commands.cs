// The typed commands: each line is a user's input on the device, taken inside one frame; `show`
// prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Vuforia;

namespace Example {
    /// <summary>
    /// Turns each typed line into what a user on the device would cause: pointer events on a named
    /// object, changed mouse, touch or scroll input, a tracking report, extra frames, or a printed
    /// dump of the scene.
    /// </summary>
    public static class Commands {
        /// <summary>
        /// Numbers are parsed and printed with the invariant culture, so "0.5" reads and prints the
        /// same whatever the machine's locale.
        /// </summary>
        static readonly CultureInfo C = CultureInfo.InvariantCulture;

        /// <summary>Runs one command line inside one frame, as Unity dispatches input; `wait` runs before it,
        /// `show` after it, as the screen shows the whole frame.</summary>
        public static void Do(string line) {
            // Only the first space-separated word picks the frame order; an empty or blank line
            // gives an empty word and takes the last branch.
            string command = line.Trim().Split(' ')[0];
            if (command == "wait") {
                // Run itself steps all but one of the frames for wait, and the Step after it adds
                // the last one: if seconds divided by frameTime rounds to 3, the loop in Run steps
                // twice and this Step once, three frames in all.
                Engine.Safe(() => Run(line));
                Engine.Step();
            }
            else if (command == "show") {
                // The frame runs first, so the printout shows the state after that frame's
                // updates.
                Engine.Step();
                Engine.Safe(() => Run(line));
            }
            else Engine.Step(() => Run(line));
        }

        /// <summary>A scene object by name or by a path "Parent/Child", shown or not.</summary>
        public static GameObject Find(string path) { return Engine.Find(path, true); }

        static float F(string s) { return float.Parse(s, C); }

        static void Run(string line) {
            // A null separator splits on any whitespace, and RemoveEmptyEntries drops the gaps
            // left by repeated spaces.
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing.
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            GameObject target = null;
            // These commands act on one object named by the second word; show needs one only when
            // it has an argument.
            if (new[] { "click", "press", "release", "set", "drag", "track" }.Contains(w[0]) || (w[0] == "show" && w.Length > 1)) {
                // For show, the rest of the trimmed line after the four letters of "show" is one
                // path, so a name containing spaces stays whole.
                if (w[0] == "show") w = new[] { "show", line.Trim().Substring(4).Trim() };
                target = Find(w[1]);
                // An unknown name prints a message and sends nothing.
                if (target == null) { Console.WriteLine("No object " + w[1]); return; }
                // Hidden objects refuse input, but show and track still work on objects that are
                // not active in the hierarchy.
                if (w[0] != "show" && w[0] != "track" && !target.activeInHierarchy) { Console.WriteLine(w[1] + " is not shown"); return; }
            }
            // One fresh event object is shared by the down, up and click events of a single
            // command.
            var data = new PointerEventData();
            switch (w[0]) {
                case "click":
                    // A click is sent as down, then up, then click, in the order a tap produces
                    // them.
                    PointerDown(target, data);
                    PointerUp(target, data);
                    EventSystem.Execute<IPointerClickHandler>(target, data, (h, d) => h.OnPointerClick(d));
                    break;
                case "press": PointerDown(target, data); break;
                case "release": PointerUp(target, data); break;
                case "set":
                    // Components are tried in the order slider, toggle, dropdown; for a toggle any
                    // word other than "on" turns it off, and a dropdown takes an integer index.
                    if (target.GetComponent<Slider>() is Slider slider) slider.value = F(w[2]);
                    else if (target.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = w[2] == "on";
                    else if (target.GetComponent<Dropdown>() is Dropdown dropdown) dropdown.value = int.Parse(w[2]);
                    else { Console.WriteLine(w[1] + " is no slider, toggle or dropdown"); return; }
                    // After the value changes, a pointer-up follows, as when a finger lifts off
                    // the control.
                    PointerUp(target, data);
                    break;
                case "drag":
                    // drag x y sends a single OnDrag with that delta; no down or up surrounds it.
                    data.delta = new Vector2(F(w[2]), F(w[3]));
                    EventSystem.Execute<IDragHandler>(target, data, (h, d) => h.OnDrag(d));
                    break;
                case "mouse":
                    // mouse x y moves the pointer; an optional fourth word sets the button, down
                    // for "down" and up for any other word.
                    Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0);
                    if (w.Length > 3) Input.SetMouseButton(w[3] == "down");
                    break;
                case "touch":
                    // touch end clears every touch; otherwise four numbers give the positions of
                    // two touches.
                    if (w[1] == "end") Input.SetTouches();
                    else Input.SetTouches(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4])));
                    break;
                case "scroll": Input.SetScroll(F(w[1])); break;
                case "track":
                    // The status name is parsed with Enum.Parse, so it must match a member name
                    // exactly.
                    target.GetComponent<TrackableBehaviour>().ReportStatus(Enum.Parse<TrackableBehaviour.Status>(w[2]));
                    break;
                case "wait":
                    // The seconds are turned into a frame count by rounding seconds divided by
                    // frameTime.
                    for (int i = 1; i < Mathf.RoundToInt(F(w[1]) / Engine.frameTime); i++) Engine.Step();
                    break;
                case "show":
                    // show on its own lists every object's name; show with a path prints the full
                    // dump of that object and its children.
                    Console.Write(target == null ? Names() : Show(target, ""));
                    break;
                default:
                    Console.WriteLine("Unknown command: " + w[0]);
                    break;
            }
        }

        static void PointerDown(GameObject target, PointerEventData data) {
            // The pressed object is set before the down handlers run, so they can read it;
            // PointerUp clears it after the up handlers.
            if (EventSystem.current != null) EventSystem.current.pressed = target;
            EventSystem.Execute<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown(d));
        }

        static void PointerUp(GameObject target, PointerEventData data) {
            EventSystem.Execute<IPointerUpHandler>(target, data, (h, d) => h.OnPointerUp(d));
            if (EventSystem.current != null) EventSystem.current.pressed = null;
        }

        /// <summary>
        /// Every root object is listed, with two more spaces of indent for each level of depth.
        /// </summary>
        static string Names() {
            var sb = new StringBuilder();
            void Walk(GameObject g, string indent) {
                // activeSelf marks only objects switched off themselves; a child of an inactive
                // parent is not marked.
                sb.Append(indent).Append(g.name).AppendLine(g.activeSelf ? "" : " (inactive)");
                for (int i = 0; i < g.transform.childCount; i++) Walk(g.transform.GetChild(i).gameObject, indent + "  ");
            }
            foreach (GameObject root in Engine.SceneRoots) Walk(root, "");
            return sb.ToString();
        }

        /// <summary>The object and its children with their pose and the state that the jobs change.</summary>
        public static string Show(GameObject g, string indent) {
            var sb = new StringBuilder();
            Transform t = g.transform;
            // The position, rotation and scale are local values, relative to the parent.
            sb.Append(indent).Append(g.name).Append(g.activeSelf ? "" : " (inactive)")
              .Append("  pos ").Append(t.localPosition).Append(" rot ").Append(t.localEulerAngles).Append(" scale ").Append(t.localScale).AppendLine();
            foreach (string s in State(g)) sb.Append(indent).Append("  - ").AppendLine(s);
            // Children are printed recursively, each level indented two more spaces.
            for (int i = 0; i < t.childCount; i++) sb.Append(Show(t.GetChild(i).gameObject, indent + "  "));
            return sb.ToString();
        }

        /// <summary>
        /// The order of the cases matters: LineRenderer comes before Renderer and Camera before
        /// Behaviour, because the first case that matches wins and the later types would otherwise
        /// catch them. A component that matches no case adds no line.
        /// </summary>
        static IEnumerable<string> State(GameObject g) {
            foreach (Component c in g.GetComponents<Component>()) {
                switch (c) {
                    case Text text: yield return "text \"" + text.text + "\""; break;
                    case Toggle toggle: yield return "toggle " + (toggle.isOn ? "on" : "off"); break;
                    case Slider slider: yield return "slider " + slider.value.ToString(C) + " in " + slider.minValue.ToString(C) + ".." + slider.maxValue.ToString(C); break;
                    case Dropdown dd: yield return "dropdown [" + string.Join(", ", dd.options.Select(o => o.text)) + "] value " + dd.value; break;
                    case CanvasGroup cg: yield return "alpha " + cg.alpha.ToString(C); break;
                    case LineRenderer lr:
                        // Unity objects convert to bool, so a missing material prints "none".
                        yield return "line " + (lr.enabled ? "enabled" : "disabled") + " colour " + (lr.sharedMaterial ? lr.sharedMaterial.color.ToString() : "none")
                            + " points " + string.Join(" ", Enumerable.Range(0, lr.positionCount).Select(i => lr.GetPosition(i).ToString()));
                        break;
                    case Renderer r:
                        yield return "renderer " + (r.enabled ? "enabled" : "disabled") + (r.sharedMaterial
                            ? " material " + r.sharedMaterial.shader.name + " colour " + r.sharedMaterial.color
                              + string.Concat(r.sharedMaterial.Floats.Select(p => " " + p.Key + "=" + p.Value.ToString(C)))
                            : "");
                        break;
                    // A MeshFilter without a mesh adds no line.
                    case MeshFilter mf when mf.sharedMesh:
                        Mesh m = mf.sharedMesh;
                        // Indices are counted for submesh 0 only, and at most the first three
                        // colours and normals are printed.
                        yield return "mesh " + m.vertexCount + " vertices, " + m.GetIndices(0).Length + " indices (" + m.topology + "), bounds " + m.bounds
                            + (m.colors.Length > 0 ? ", colours " + string.Join(" ", m.colors.Take(3)) : "")
                            + (m.normals.Length > 0 ? ", normals " + string.Join(" ", m.normals.Take(3)) : "");
                        break;
                    case ImageTargetBehaviour it: yield return "image target width " + it.Width.ToString(C) + " status " + it.CurrentStatus; break;
                    case Camera cam: yield return "camera " + (cam.enabled ? "enabled" : "disabled") + " world pos " + cam.transform.position; break;
                    // Of the Behaviours, only these three Vuforia types report their enabled
                    // state; other Behaviours add no line.
                    case Behaviour b when b is VuforiaBehaviour || b is VideoBackgroundBehaviour || b is DefaultInitializationErrorHandler:
                        yield return b.GetType().Name + " " + (b.enabled ? "enabled" : "disabled");
                        break;
                    case NetworkIdentity id:
                        yield return "net id " + id.netId + (id.hasAuthority ? ", has authority" : "") + (id.isLocalPlayer ? ", local player" : "");
                        break;
                    case PlayerNetworkController pnc: yield return pnc.isTeacher ? "teacher" : "student"; break;
                    case PlayerManager pm: yield return "players " + pm.players.Count + ", local player " + (pm.localPlayer ? pm.localPlayer.name : "none"); break;
                    case WorlController wc: yield return "worlds [" + string.Join(", ", wc.GetWorldNames()) + "] index " + wc.worldIndex; break;
                }
            }
        }
    }
}
