// Stand-in for the Unity player loop and for the user's input. It plays the engine's part: Start once on
// every MonoBehaviour, then each frame FixedUpdate, Update, LateUpdate and OnGUI, called by name as the
// engine does, with time advancing by Time.fixedDeltaTime. Not the Unity engine.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn {

public static class Host {
    public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    public static readonly HashSet<int> mouseButtons = new HashSet<int>();
    public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    /// <summary>The text of the button the user clicks; the button takes the click.</summary>
    public static string clicked;
    /// <summary>The labels drawn in the last OnGUI pass, and in the one being drawn.</summary>
    public static List<string> lastScreen = new List<string>(), screen = new List<string>();
    private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

    /// <summary>Empties the scene, the input and the clock.</summary>
    public static void Reset() {
        GameObject.all.Clear();
        started.Clear();
        keys.Clear();
        mouseButtons.Clear();
        axes.Clear();
        clicked = null;
        lastScreen = new List<string>();
        screen = new List<string>();
        Event.current = null;
        Camera.current = null;
        Time.time = 0;
        Time.deltaTime = 0;
    }

    /// <summary>Plays the given number of frames.</summary>
    public static void Play(int frames) {
        for (int i = 0; i < frames; ++i) {
            foreach (var b in Behaviours()) {
                if (started.Add(b)) {
                    Send(b, "Start");
                }
            }
            Time.deltaTime = Time.fixedDeltaTime;
            Time.time += Time.fixedDeltaTime;
            foreach (var message in new[] { "FixedUpdate", "Update", "LateUpdate", "OnGUI" }) {
                foreach (var b in Behaviours()) {
                    Send(b, message);
                }
            }
            lastScreen = screen;
            screen = new List<string>();
        }
    }

    private static List<MonoBehaviour> Behaviours() {
        var list = new List<MonoBehaviour>();
        foreach (var g in GameObject.all) {
            foreach (var c in g.components) {
                if (c is MonoBehaviour b) {
                    list.Add(b);
                }
            }
        }
        return list;
    }

    private static void Send(MonoBehaviour b, string message) {
        var method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[0], null);
        if (method != null) {
            method.Invoke(b, null);
        }
    }
}

}
