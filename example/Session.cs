// One player's session: runs the typed commands of shared/JOBS.md against the stand-in engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;

namespace BrateRex.Example
{
    /// <summary>
    /// A session keeps only the hovered object and whether a quit was reported; all engine state is
    /// reached through Host and the engine's static APIs.
    /// </summary>
    public sealed class Session
    {
        public const float FrameSeconds = 1f / 60f;

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly TextWriter _out;
        /// <summary>
        /// This is the last object entered, so the next hover sends PointerExit to it first.
        /// </summary>
        private GameObject _hovered;
        /// <summary>
        /// Keeps the quit line to one print for the whole session.
        /// </summary>
        private bool _quitReported;

        public Session(TextWriter output)
        {
            _out = output;
        }

        /// <summary>Registers both scenes and loads StartMenu, as Unity loads the first scene of the build.</summary>
        public void Start(int randomSeed = 0)
        {
            // Reset comes before seeding, and the fixed seed makes every random pick repeat from
            // run to run; Register must come before the load by name.
            Host.Reset();
            UnityEngine.Random.InitState(randomSeed);
            Scenes.Register();
            SceneManager.LoadScene(Scenes.StartMenu);
            _out.WriteLine($"loaded {SceneManager.GetActiveScene().name}");
        }

        /// <summary>Runs one command line; false once the player quits.</summary>
        public bool Run(string line)
        {
            // A blank or all-space line does nothing and keeps the session running.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;

            // Checking usage first makes it safe for the cases below to index and parse words[1]
            // and words[2].
            string usage = Usage(words);
            if (usage != null)
            {
                _out.WriteLine(usage);
                return true;
            }

            // The rest of the words are joined back together, so names with spaces such as "Main
            // Camera" can be given.
            string arg = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "click":
                    WithVisible(arg, Click);
                    break;
                case "hover":
                    WithVisible(arg, go =>
                    {
                        if (_hovered != null)
                            Host.PointerExit(_hovered);
                        _hovered = go;
                        Host.PointerEnter(go);
                        return "pointer over " + arg;
                    });
                    break;
                case "mouse":
                    Host.MoveMouse(ReadPoint(words));
                    _out.WriteLine($"mouse at {words[1]} {words[2]}");
                    break;
                case "press":
                    Host.MoveMouse(ReadPoint(words));
                    Host.PerformClickAction();
                    Host.Frame(FrameSeconds);
                    _out.WriteLine($"pressed at {words[1]} {words[2]}");
                    break;
                case "wait":
                    Wait(float.Parse(words[1], Inv));
                    _out.WriteLine($"waited {words[1]} s");
                    break;
                case "show":
                    _out.Write(Show());
                    break;
                // Quitting returns before the quit-request check, so nothing more is printed.
                case "quit":
                    return false;
                // Usage returns null for unknown commands, so they land here.
                default:
                    _out.WriteLine("unknown command: " + words[0]);
                    break;
            }

            // This check runs after every handled command, so a quit caused by any click or wait
            // is reported once.
            if (Host.QuitRequested && !_quitReported)
            {
                _quitReported = true;
                _out.WriteLine("the game asked to quit (Application.Quit)");
            }

            return true;
        }

        /// <summary>Runs frames at 60 per second for the given real seconds.</summary>
        public void Wait(float seconds)
        {
            // Seconds are rounded to whole frames: 0.5 s gives 30 frames and 0.005 s gives 0, and
            // a negative time runs none.
            int frames = Mathf.RoundToInt(seconds / FrameSeconds);
            for (int i = 0; i < frames; i++)
                Host.Frame(FrameSeconds);
        }

        /// <summary>The active object with this name, or null.</summary>
        public static GameObject Find(string name) => All(name).FirstOrDefault();

        /// <summary>Every active object with this name, in hierarchy order.</summary>
        public static List<GameObject> All(string name)
        {
            // The search is depth-first from each root in order, so Find returns the first match
            // in hierarchy order.
            var found = new List<GameObject>();
            foreach (GameObject root in Host.Roots)
                Collect(root.transform, name, found);
            return found;
        }

        private static void Collect(Transform t, string name, List<GameObject> found)
        {
            // An inactive object hides its whole subtree, children included.
            if (!t.gameObject.activeInHierarchy)
                return;
            if (t.name == name)
                found.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++)
                Collect(t.GetChild(i), name, found);
        }

        /// <summary>True when no part of the object's hierarchy is scaled to nothing (a shrunk panel is not seen).</summary>
        public static bool IsVisible(GameObject go)
        {
            // Only x and y scale are checked on each ancestor; activity is left to Find.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t.localScale.x == 0f || t.localScale.y == 0f)
                    return false;
            }

            return true;
        }

        // The line naming the command and what it takes when an argument is missing or not a number; null when all are there.
        private static string Usage(string[] words)
        {
            // Invariant culture with NumberStyles.Float rejects "1,5", so "wait 1,5" prints the
            // usage line.
            bool Number(int index) => index < words.Length && float.TryParse(words[index], NumberStyles.Float, Inv, out _);
            switch (words[0])
            {
                case "click":
                case "hover":
                    return words.Length > 1 ? null : words[0] + " takes an object's name: " + words[0] + " NAME";
                case "mouse":
                case "press":
                    return Number(1) && Number(2) ? null : words[0] + " takes two numbers: " + words[0] + " X Y";
                case "wait":
                    return Number(1) ? null : "wait takes a number of seconds: wait S";
                default:
                    return null;
            }
        }

        // As Unity's EventSystem: the click aims at the object's screen rectangle (or its parent's) and reaches it only when
        // the topmost raycast target there is the object or one of its parents. A frame runs after it, as after a player's click.
        private static string Click(GameObject go)
        {
            // With no screen point there is no cover check, and the click goes straight through.
            if (Host.ScreenPoint(go) is Vector2 point)
            {
                var hits = new List<RaycastResult>();
                EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = point }, hits);
                // hits[0] is taken as the topmost hit. IsChildOf is true for the object itself, so
                // hitting the object or any of its parents lets the click through.
                if (hits.Count > 0 && !go.transform.IsChildOf(hits[0].gameObject.transform))
                    return go.name + " is covered by " + hits[0].gameObject.name + "; the click does not reach it";
            }

            Host.PointerClick(go);
            Host.Frame(FrameSeconds);
            return "clicked " + go.name;
        }

        private void WithVisible(string name, Func<GameObject, string> act)
        {
            // A name is checked in this order: it exists and is active, it is not scaled to zero,
            // and then the action runs.
            GameObject go = Find(name);
            if (go == null)
                _out.WriteLine("no active object " + name);
            else if (!IsVisible(go))
                _out.WriteLine(name + " is hidden (scale 0)");
            else
                _out.WriteLine(act(go));
        }

        private static Vector2 ReadPoint(string[] words)
        {
            return new Vector2(float.Parse(words[1], Inv), float.Parse(words[2], Inv));
        }

        /// <summary>The scene, the time scale and every active object that shows something.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(Inv, "scene {0}, timeScale {1}", SceneManager.GetActiveScene().name, Time.timeScale));
            foreach (GameObject root in Host.Roots)
                ShowIn(root.transform, sb);
            return sb.ToString();
        }

        private static void ShowIn(Transform t, StringBuilder sb)
        {
            // Inactive objects and their children are left out.
            if (!t.gameObject.activeInHierarchy)
                return;

            var parts = new StringBuilder();
            var text = t.GetComponent<TextMeshProUGUI>();
            if (text != null)
                parts.Append($" text=\"{text.text}\"");
            var button = t.GetComponent<Button>();
            if (button != null)
                parts.Append(button.interactable ? " interactable" : " not-interactable");
            var image = t.GetComponent<Image>();
            if (image != null)
                parts.Append(string.Format(Inv, " fill={0:0.00} color={1}{2}", image.fillAmount, Colour(image.color),
                    image.sprite != null ? " sprite=" + image.sprite.name : ""));
            var group = t.GetComponent<CanvasGroup>();
            if (group != null)
                parts.Append(string.Format(Inv, " alpha={0:0.00}", group.alpha));
            var sprite = t.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled && sprite.sprite != null)
                parts.Append(string.Format(Inv, " sprite={0} color={1} pos=({2:0.00}, {3:0.00})", sprite.sprite.name,
                    Colour(sprite.color), t.position.x, t.position.y));
            // Scale is printed only beside other details and only when it is neither 1 nor 0,
            // because 0 is reported as hidden.
            if (parts.Length > 0 && t.localScale.x != 1f && t.localScale.x != 0f)
                parts.Append(string.Format(Inv, " scale={0:0.00}", t.localScale.x));
            // Objects that show nothing get no line, but their children are still visited.
            if (parts.Length > 0)
                sb.AppendLine("  " + t.name + parts + (IsVisible(t.gameObject) ? "" : " hidden(scale 0)"));

            for (int i = 0; i < t.childCount; i++)
                ShowIn(t.GetChild(i), sb);
        }

        private static string Colour(Color c)
        {
            // Each channel has at most two decimals, so black prints as (0,0,0,1).
            return string.Format(Inv, "({0:0.##},{1:0.##},{2:0.##},{3:0.##})", c.r, c.g, c.b, c.a);
        }
    }
}
