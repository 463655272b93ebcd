// Stand-in for Unity's UnityEngine objects, components and transform hierarchy: only the members the
// scripts call, plus the setters the host (stubs/Host.cs) needs. Not the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public class Object {
    public virtual string name { get; set; }
    public HideFlags hideFlags;

    public static implicit operator bool(Object o) {
        return !ReferenceEquals(o, null);
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public Camera camera { get { return GetComponent<Camera>(); } }

    public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

    public T GetComponent<T>() where T : class {
        return GetComponent(typeof(T)) as T;
    }

    public Component GetComponent(Type type) {
        return gameObject.GetComponent(type);
    }
}

public class MonoBehaviour : Component {
}

public class GameObject : Object {
    internal static readonly List<GameObject> all = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();
    public string tag = "Untagged";

    public GameObject(string name) {
        this.name = name;
        AddComponent<Transform>();
        all.Add(this);
    }

    public Transform transform { get { return (Transform)components[0]; } }
    public Camera camera { get { return GetComponent<Camera>(); } }

    public T AddComponent<T>() where T : Component, new() {
        var c = new T();
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() where T : class {
        return GetComponent(typeof(T)) as T;
    }

    public Component GetComponent(Type type) {
        return components.Find(type.IsInstanceOfType);
    }

    public static GameObject FindWithTag(string tag) {
        return all.Find(g => g.tag == tag);
    }
}

/// <summary>
/// Position and rotation relative to the parent; world values are composed up the hierarchy. No scale.
/// </summary>
public class Transform : Component, IEnumerable {
    private Transform parentTransform;
    private readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    /// <summary>Reparenting keeps the local position and rotation.</summary>
    public Transform parent {
        get { return parentTransform; }
        set {
            if (parentTransform != null) {
                parentTransform.children.Remove(this);
            }
            parentTransform = value;
            if (value != null) {
                value.children.Add(this);
            }
        }
    }

    public Vector3 position {
        get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
        set {
            localPosition = parentTransform == null ? value
                : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }
    }

    public Quaternion rotation {
        get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
        set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
    }

    public Vector3 TransformPoint(Vector3 point) {
        return position + rotation * point;
    }

    public int GetChildCount() {
        return children.Count;
    }

    public Transform GetChild(int index) {
        return children[index];
    }

    public IEnumerator GetEnumerator() {
        return children.GetEnumerator();
    }
}

/// <summary>
/// A camera's view parameters; it looks along its transform's +z. Nothing is rendered.
/// </summary>
public class Camera : Component {
    /// <summary>The scene view's camera while the editor draws; set by the host.</summary>
    public static Camera current;
    public float fov = 60;
    public int pixelWidth = 800;
    public int pixelHeight = 600;
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute {
}

[Flags]
public enum HideFlags {
    None = 0,
    HideInHierarchy = 1,
    NotEditable = 8,
    DontSaveInEditor = 4
}

}
