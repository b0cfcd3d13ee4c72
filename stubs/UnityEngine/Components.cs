// Stand-in for the Unity engine: built-in components and assets (rendering, 2D physics, animation) and the Android platform bridge.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine;
public class Material : Object
{
    public Color color = Color.white;
}
public class Texture2D : Object
{
    /// <summary>
    /// Gives the same four bytes for any texture; Unity encodes the pixels as JPEG.
    /// </summary>
    public byte[] EncodeToJPG() => new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 };
}
public class Renderer : Behaviour
{
    public Material sharedMaterial;
    public int sortingOrder;
    bool m_own;
    public Material material
    {
        // Copies only color and name into the instance; Unity copies all the shared material's
        // properties.
        get { if (!m_own) { sharedMaterial = sharedMaterial == null ? new Material() : new Material { color = sharedMaterial.color, m_name = sharedMaterial.name + " (Instance)" }; m_own = true; } return sharedMaterial; }
        set { sharedMaterial = value; m_own = true; }
    }
}
public class MeshRenderer : Renderer { }
public class SpriteRenderer : Renderer { public Color color = Color.white; }
public class LineRenderer : Renderer { }
public class Camera : Behaviour { }
public class Canvas : Behaviour { }

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    /// <summary>
    /// No gravity or collisions here, unlike Unity, where gravity applies by default.
    /// </summary>
    void FixedUpdate() => transform.position += (Vector3)(velocity * Time.deltaTime);
}
public class Collider2D : Behaviour
{
    public bool isTrigger;
}
public class BoxCollider2D : Collider2D { }
public class CircleCollider2D : Collider2D { }
public class Collision2D
{
    public GameObject gameObject;
    public Collider2D collider;
}

[Serializable] public class AnimationEvent { public float time; public string method; }
[Serializable] public class AnimationClip { public string name; public float length = 1; public bool loop; public List<AnimationEvent> events = new(); }
public struct AnimatorStateInfo
{
    internal string m_name;
    public float normalizedTime, length;
    public bool IsName(string n) => m_name == n;
}
// Clips come from the prefab; Play(name) starts one; events call methods by name on the object (on a clip's first pass); a non-loop clip stays at its end.
public class Animator : Behaviour
{
    public List<AnimationClip> clips = new();
    AnimationClip m_cur;
    float m_t, m_prev;
    public void Play(string state)
    {
        var c = clips.FirstOrDefault(x => x.name == state);
        if (c == null) { Debug.LogWarning($"Animator on {name}: no state {state}"); return; }
        m_cur = c; m_t = 0; m_prev = -1e-6f;
    }
    /// <summary>
    /// Ignores layer; Unity reads the given layer's state.
    /// </summary>
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => m_cur == null ? default :
        new AnimatorStateInfo { m_name = m_cur.name, length = m_cur.length, normalizedTime = m_cur.length > 0 ? m_t / m_cur.length : 1 };
    void Update()
    {
        var c = m_cur; if (c == null) return;
        m_t = c.loop ? m_t + Time.deltaTime : Mathf.Min(m_t + Time.deltaTime, c.length);
        foreach (var e in c.events.ToList())
            if (e.time > m_prev && e.time <= m_t && c == m_cur && isActiveAndEnabled) gameObject.SendMessage(e.method, null, false);
        if (c == m_cur) m_prev = m_t;
    }
    internal override string Describe() => m_cur == null || !isActiveAndEnabled ? null : $"<{m_cur.name}{(m_cur.loop || m_t < m_cur.length ? "" : " done")}>";
}

// The Android platform: logs each call; a last argument naming a live GameObject gets the platform's answer next frame.
public class AndroidJavaClass
{
    readonly string m_class;
    public AndroidJavaClass(string className) { m_class = className; }
    public void CallStatic(string method, params object[] args)
    {
        Debug.Log($"[Platform] {m_class}.{method}({string.Join(", ", args.Select(a => a is byte[] b ? $"byte[{b.Length}]" : a))})");
        if (args.Length > 0 && args[^1] is string n)
            Engine.s_next.Add(() => Engine.Find(n, false)?.SendMessage("OnNativeMessage", "{\"method\":\"" + method + "\",\"result\":\"done\"}", false));
    }
}
