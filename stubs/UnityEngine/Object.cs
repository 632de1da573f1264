// A plain stand-in for the Unity engine: only what the project's code calls.
using System;
using System.Collections.Generic;

namespace UnityEngine {

/// <summary>
/// Anything in a scene. A destroyed object compares equal to null, as in Unity.
/// </summary>
public class Object {

    public string name;
    internal bool destroyed;

    public static bool operator ==(Object a, Object b) {
        bool aIsNull = ReferenceEquals(a, null) || a.destroyed;
        bool bIsNull = ReferenceEquals(b, null) || b.destroyed;
        if (aIsNull || bIsNull) {
            return aIsNull && bIsNull;
        }
        return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) {
        return !(a == b);
    }

    public override bool Equals(object other) {
        return this == other as Object;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    public static Object FindObjectOfType(Type type) {
        Object[] found = FindObjectsOfType(type);
        return found.Length > 0 ? found[0] : null;
    }

    public static T FindObjectOfType<T>() where T : Object {
        return FindObjectOfType(typeof(T)) as T;
    }

    /// <summary>
    /// The components of that type on active objects, in an array of the asked element type.
    /// </summary>
    public static Object[] FindObjectsOfType(Type type) {
        List<Component> found = new List<Component>();
        foreach (GameObject gameObject in GameObject.all) {
            if (gameObject.activeSelf) {
                foreach (Component component in gameObject.components) {
                    if (type.IsInstanceOfType(component)) {
                        found.Add(component);
                    }
                }
            }
        }
        Array array = Array.CreateInstance(type, found.Count);
        Array.Copy(found.ToArray(), array, found.Count);
        return (Object[]) array;
    }

    public static T[] FindObjectsOfType<T>() where T : Object {
        return (T[]) FindObjectsOfType(typeof(T));
    }

    public static void Destroy(Object obj) {
        GameObject gameObject = obj as GameObject;
        if (gameObject != null) {
            gameObject.destroy();
        } else if (obj is Component component) {
            component.gameObject.components.Remove(component);
            component.destroyed = true;
        }
    }

    public static void DontDestroyOnLoad(Object target) {
        GameObject gameObject = target as GameObject ?? ((Component) target).gameObject;
        gameObject.kept = true;
    }
}

public sealed class GameObject : Object {

    internal static List<GameObject> all = new List<GameObject>();
    internal List<Component> components = new List<Component>();
    internal bool kept;

    public string tag = "Untagged";
    public int layer;

    public Transform transform { get; private set; }
    public bool activeSelf { get; private set; } = true;

    public GameObject() : this("New Game Object") { }

    public GameObject(string name) {
        this.name = name;
        transform = new Transform { gameObject = this };
        components.Add(transform);
        all.Add(this);
    }

    /// <summary>
    /// Components added while the object was inactive wake when it becomes active, as in Unity.
    /// </summary>
    public void SetActive(bool value) {
        activeSelf = value;
        foreach (Component component in components.ToArray()) {
            wake(component);
        }
    }

    public T AddComponent<T>() where T : Component {
        return (T) AddComponent(typeof(T));
    }

    /// <summary>
    /// Public GUIStyle fields left null get a new GUIStyle, as Unity does for serialized fields,
    /// and Awake runs at once on an active object.
    /// </summary>
    public Component AddComponent(Type type) {
        Component component = (Component) Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        foreach (var field in type.GetFields()) {
            if (field.FieldType == typeof(GUIStyle) && field.GetValue(component) == null) {
                field.SetValue(component, new GUIStyle());
            }
        }
        wake(component);
        return component;
    }

    private void wake(Component component) {
        if (activeSelf && !component.awake) {
            component.awake = true;
            Host.send(component, "Awake");
        }
    }

    public T GetComponent<T>() {
        foreach (Component component in components) {
            if (component is T found) {
                return found;
            }
        }
        return default(T);
    }

    internal void destroy() {
        destroyed = true;
        foreach (Component component in components) {
            component.destroyed = true;
        }
        all.Remove(this);
    }
}

public class Component : Object {

    public GameObject gameObject { get; internal set; }
    internal bool awake;

    public Transform transform {
        get { return gameObject.transform; }
    }

    public T GetComponent<T>() {
        return gameObject.GetComponent<T>();
    }

    public bool CompareTag(string tag) {
        return gameObject.tag == tag;
    }
}

public class Behaviour : Component {
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
    internal bool started;
}

public class Transform : Component {

    public Vector3 position;
    private Transform parentTransform;
    private List<Transform> children = new List<Transform>();

    public Transform parent {
        get { return parentTransform; }
        set {
            parentTransform = value;
            value.children.Add(this);
        }
    }

    public Transform GetChild(int index) {
        return children[index];
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute { }
}
