// Stand-in for the Unity engine: objects, components and their lifecycle
// (Awake, Start, OnDestroy), with no frame loop and no renderer. The host
// drives it: it builds the scene and sets the clock.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
  public string name;
  internal bool m_destroyed;

  /// <summary>
  /// In this stub only this conversion treats a destroyed object as missing; Unity also overloads
  /// == and !=, so a destroyed object compares equal to null.
  /// </summary>
  public static implicit operator bool(Object obj) => obj != null && !obj.m_destroyed;

  // An active copy, with copies of the components; Awake runs on them.
  public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
  {
    GameObject copy = new GameObject(original.name);
    copy.transform.position = position;
    copy.transform.rotation = rotation;
    foreach (Component component in original.m_components) copy.Add(component.Copy());
    return copy;
  }

  public static T[] FindObjectsByType<T>(FindObjectsSortMode mode)
  {
    return GameObject.s_live.Where(go => go.m_active)
      .SelectMany(go => go.m_components.OfType<T>()).ToArray();
  }

  /// <summary>
  /// Takes effect at once in this stub; Unity's Destroy waits until the end of the current frame.
  /// </summary>
  public static void Destroy(Object obj)
  {
    if (obj is GameObject go)
    {
      foreach (Component component in go.m_components) Destroy(component);
      GameObject.s_live.Remove(go);
    }
    else if (obj is Component component && component.m_awake && !obj.m_destroyed)
    {
      component.Run("OnDestroy");
    }

    obj.m_destroyed = true;
  }
}

public class GameObject : Object
{
  internal static readonly List<GameObject> s_live = new();
  internal readonly List<Component> m_components = new();
  internal bool m_active = true;

  public Transform transform { get; }

  public GameObject(string name)
  {
    this.name = name;
    // The transform is not in m_components in this stub, so GetComponent<Transform>() gives null,
    // unlike Unity, where every GameObject carries its Transform as a component.
    transform = new Transform { gameObject = this };
    s_live.Add(this);
  }

  public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

  public Component AddComponent(Type type) => Add((Component)Activator.CreateInstance(type));

  internal Component Add(Component component)
  {
    component.gameObject = this;
    m_components.Add(component);
    // Runs Awake only; in this stub Start runs only from SetActive(true), whereas Unity calls it
    // before the component's first frame update.
    if (m_active) component.Wake();
    return component;
  }

  // The first activation runs Awake, then Start.
  public void SetActive(bool active)
  {
    m_active = active;
    if (!active) return;

    foreach (Component component in m_components.ToArray()) component.Wake();
    foreach (Component component in m_components.ToArray())
    {
      if (component.m_started) continue;
      component.m_started = true;
      component.Run("Start");
    }
  }

  public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
}

public class Component : Object
{
  internal bool m_awake;
  internal bool m_started;

  public GameObject gameObject { get; internal set; }
  public Transform transform => gameObject.transform;

  public T GetComponent<T>() => gameObject.GetComponent<T>();

  // Itself, then up the parents.
  public T GetComponentInParent<T>()
  {
    for (Transform t = transform; t != null; t = t.parent)
    {
      T found = t.gameObject.GetComponent<T>();
      if (found != null) return found;
    }

    return default;
  }

  internal virtual Component Copy()
  {
    Component copy = (Component)MemberwiseClone();
    copy.m_awake = copy.m_started = false;
    return copy;
  }

  internal void Wake()
  {
    if (m_awake) return;
    m_awake = true;
    Run("Awake");
  }

  internal void Run(string method)
  {
    GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
      null, Type.EmptyTypes, null)?.Invoke(this, null);
  }
}

public class MonoBehaviour : Component
{
}

public class Transform : Component
{
  public Vector3 position;
  public Quaternion rotation;
  public Transform parent;
}

public struct Vector3
{
  public float x, y, z;

  public Vector3(float x, float y, float z)
  {
    this.x = x;
    this.y = y;
    this.z = z;
  }

  public static Vector3 up => new(0f, 1f, 0f);

  public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
  public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

  public static float Distance(Vector3 a, Vector3 b) =>
    (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
}

public struct Quaternion
{
  public static Quaternion identity => default;
}

public static class Mathf
{
  public static int FloorToInt(float f) => (int)Math.Floor(f);
  public static int CeilToInt(float f) => (int)Math.Ceiling(f);
  public static int RoundToInt(float f) => (int)Math.Round(f);
  public static int Min(int a, int b) => Math.Min(a, b);
  public static int Max(int a, int b) => Math.Max(a, b);
  public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
}

public static class Random
{
  private static readonly System.Random s_random = new();

  public static Vector3 insideUnitSphere
  {
    get
    {
      while (true)
      {
        Vector3 v = new((float)s_random.NextDouble() * 2f - 1f,
          (float)s_random.NextDouble() * 2f - 1f, (float)s_random.NextDouble() * 2f - 1f);
        if (Vector3.Distance(v, default) <= 1f) return v;
      }
    }
  }
}

// No frame loop: the host sets and advances the clock.
public static class Time
{
  public static float time;
  public static float realtimeSinceStartup;
}

public enum KeyCode
{
  LeftControl,
  RightControl,
  LeftAlt,
  RightAlt
}

public enum FindObjectsSortMode
{
  None
}
