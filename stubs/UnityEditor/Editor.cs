// Stand-in for Unity's UnityEditor members that the editor script calls. The host (stubs/Host.cs) plays
// the editor: it sets target, Camera.current, Event.current and the clicked button, then calls the
// editor's GUI methods. Nothing is drawn; a polyline prints its colour and point count. Not the editor.
using System;
using UnityEngine;

namespace UnityEditor {

public class Editor : UnityEngine.Object {
    public UnityEngine.Object target;
    public UnityEngine.Object[] targets;

    public virtual void OnInspectorGUI() { }

    public bool DrawDefaultInspector() { return false; }
}

[AttributeUsage(AttributeTargets.Class)]
public class CustomEditor : Attribute {
    public CustomEditor(Type inspectedType) { }
}

[AttributeUsage(AttributeTargets.Class)]
public class CanEditMultipleObjects : Attribute {
}

public static class Handles {
    public static Color color;

    public static void BeginGUI() { }
    public static void EndGUI() { }

    public static void DrawAAPolyLine(Texture2D texture, float width, params Vector3[] points) {
        Console.WriteLine("Handles: polyline " + color + ", " + points.Length + " points");
    }
}

public static class EditorGUILayout {
    public static void BeginHorizontal(params GUILayoutOption[] options) { }
    public static void EndHorizontal() { }
}

public static class HandleUtility {
    /// <summary>
    /// The ray from Camera.current's position through a GUI point (pixels, y down), by the camera's
    /// vertical field of view and pixel size.
    /// </summary>
    public static Ray GUIPointToWorldRay(Vector2 position) {
        Camera cam = Camera.current;
        float tanHalf = Mathf.Tan(cam.fov * Mathf.Deg2Rad / 2);
        float h = cam.pixelHeight / 2f;
        var local = new Vector3((position.x - cam.pixelWidth / 2f) / h * tanHalf, (h - position.y) / h * tanHalf, 1);
        return new Ray(cam.transform.position, cam.transform.rotation * local);
    }

    public static void Repaint() { }
}

}
