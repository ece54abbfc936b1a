// Stand-in for the Unity engine, a host program that is not rebuilt here: only the members that the mod calls, so that its code
// runs outside the game. The scene is a list of the live components; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Mathf
{
    public static float Round(float f) => (float)Math.Round(f);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
    public static float Ceil(float f) => (float)Math.Ceiling(f);
}

// The host advances frameCount once a frame.
public static class Time { public static int frameCount { get; set; } }

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new(1, 1, 1, 1);
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new(0, 0);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 one => new(1, 1, 1);
}

public enum HideFlags { HideAndDontSave }

public class Object
{
    internal static readonly List<Component> live = new();
    public string name { get; set; }
    public HideFlags hideFlags { get; set; }

    public static void DontDestroyOnLoad(Object target) { }
    /// <summary>
    /// Unity destroys at the end of the frame and also removes a GameObject's components; this stub
    /// removes a component from the scene at once and ignores any other object.
    /// </summary>
    public static void Destroy(Object obj) { if (obj is Component c) live.Remove(c); }
    public static T[] FindObjectsOfType<T>() where T : Object => live.OfType<T>().ToArray();
}

public sealed class GameObject : Object
{
    public int layer { get; set; }
    public Transform transform { get; }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        // Unity adds every listed component type; this stub only picks a RectTransform or a plain
        // Transform and ignores the other types.
        transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        live.Add(c);
        return c;
    }

    // As the engine does: calls the named method, public or not, on each component of this object that has one.
    public void SendMessage(string methodName)
    {
        foreach (var c in live.Where(c => c.gameObject == this).ToList())
            c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
}

public class MonoBehaviour : Component { }

public class Transform
{
    public Vector3 position, localPosition, localScale;
    public Transform parent { get; private set; }
    public void SetParent(Transform parent, bool worldPositionStays) => this.parent = parent;
}

public sealed class RectTransform : Transform { public Vector2 sizeDelta, pivot, anchorMin, anchorMax, anchoredPosition; }

public enum CameraClearFlags { SolidColor }

public sealed class Camera : Component
{
    public bool enabled, orthographic;
    public CameraClearFlags clearFlags;
    public Color backgroundColor;
    public int cullingMask;
    public float nearClipPlane, farClipPlane, orthographicSize;
    public RenderTexture targetTexture;
    /// <summary>
    /// Unity draws the camera's view into targetTexture; here Render, like Release and
    /// ForceUpdateCanvases, does nothing, so no pixels are ever produced.
    /// </summary>
    public void Render() { }
}

public enum RenderMode { WorldSpace }

public sealed class Canvas : Component
{
    public RenderMode renderMode;
    public Camera worldCamera;
    public static void ForceUpdateCanvases() { }
}

public enum RenderTextureFormat { ARGB32 }

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
}

public sealed class RenderTexture : Texture
{
    public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
    public void Release() { }
}

public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public override string ToString() => $"({x}, {y}, {width}x{height})";
}

// IMGUI, as the renderer's plain stand-in: writes what it would draw, and where, to the console.
public static class GUI
{
    public static void DrawTexture(Rect position, Texture image) => Console.WriteLine($"GUI.DrawTexture at {position}: {image.width}x{image.height} texture");
    public static void Label(Rect position, string text) => Console.WriteLine($"GUI.Label at {position}: {text}");
}
