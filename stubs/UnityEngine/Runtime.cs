// Stand-in for Unity's UnityEngine time, input, events, GUI and logging: only the members the scripts
// call. Input, Event and the clicked button are what the host (stubs/Host.cs) has set. Nothing is drawn:
// a label prints its text when it comes on screen, a button when it is clicked. Not the Unity engine.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine {

public static class Time {
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
    public static float fixedDeltaTime = 0.02f;
}

public enum KeyCode {
    UpArrow, DownArrow, RightArrow, LeftArrow, RightShift, LeftShift
}

public static class Input {
    public static bool GetKey(KeyCode key) { return Host.keys.Contains(key); }
    public static bool GetMouseButton(int button) { return Host.mouseButtons.Contains(button); }

    public static float GetAxis(string axisName) {
        float value;
        return Host.axes.TryGetValue(axisName, out value) ? value : 0;
    }
}

public class Event {
    public static Event current;
    public bool shift;
    public bool isMouse;
    public Vector2 mousePosition;
}

public static class Debug {
    public static void Log(object message) { Console.WriteLine(message); }
}

public class GUIStyle {
    public int fontSize;
    public RectOffset padding;
}

public class RectOffset {
    public RectOffset(int left, int right, int top, int bottom) { }
}

public struct Rect {
    public Rect(float x, float y, float width, float height) { }
}

public class GUILayoutOption {
}

public static class GUILayout {
    public static void BeginArea(Rect screenRect, GUIStyle style) { }
    public static void EndArea() { }
    public static void Space(float pixels) { }
    public static void FlexibleSpace() { }
    public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

    public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) {
        if (!Host.lastScreen.Contains(text)) {
            Console.WriteLine(text);
        }
        Host.screen.Add(text);
    }

    /// <summary>True once when the host has clicked the button with this text; then it prints the text.</summary>
    public static bool Button(string text, params GUILayoutOption[] options) {
        if (Host.clicked != text) {
            return false;
        }
        Console.WriteLine("[" + text + "]");
        Host.clicked = null;
        return true;
    }
}

public class Texture2D : Object {
    public Texture2D(int width, int height) { }
    public void SetPixel(int x, int y, Color color) { }
    public void Apply() { }
}

}
