// Stand-in for the Unity engine: built-in components and assets (rendering, 2D physics, animation, audio) and the Android platform bridge.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine;
public class Material : Object
{
    public Color color = Color.white;
    public Material() { }
    public Material(Material m) { color = m.color; m_name = m.m_name; }
}
public class Texture2D : Object
{
    public int width, height;
    public Texture2D(int w, int h) { width = w; height = h; }
    public byte[] EncodeToJPG(int quality = 75) => new byte[] { 0xFF, 0xD8, (byte)width, (byte)height, 0xFF, 0xD9 };
}
public class Sprite : Object { }
public class AudioClip : Object { }
public class Renderer : Behaviour
{
    public Material sharedMaterial;
    public int sortingOrder;
    bool m_own;
    public Material material
    {
        get { if (!m_own) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) { m_name = sharedMaterial.name + " (Instance)" } : new Material(); m_own = true; } return sharedMaterial; }
        set { sharedMaterial = value; m_own = true; }
    }
}
public class MeshRenderer : Renderer { }
public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
public class LineRenderer : Renderer { }
public class Camera : Behaviour
{
    public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);
}
public class Canvas : Behaviour { public int sortingOrder; }
public class CanvasGroup : Component { public float alpha = 1; public bool interactable = true; }

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float angularVelocity;
    public bool isKinematic, simulated = true;
    void FixedUpdate()
    {
        if (!simulated) return;
        transform.position += (Vector3)(velocity * Time.deltaTime);
        transform.rotation = Quaternion.Euler(0, 0, angularVelocity * Time.deltaTime) * transform.rotation;
    }
}
public class Collider2D : Behaviour
{
    public bool isTrigger;
    public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
}
public class BoxCollider2D : Collider2D { public Vector2 size = new(1, 1); }
public class CircleCollider2D : Collider2D { public float radius = 0.5f; }
public class Collision2D
{
    public GameObject gameObject;
    public Collider2D collider, otherCollider;
    public Rigidbody2D rigidbody;
    public Transform transform => gameObject.transform;
}

[Serializable] public class AnimationEvent { public float time; public string method; public string arg; }
[Serializable] public class AnimationClip { public string name; public float length = 1; public bool loop; public List<AnimationEvent> events = new(); }
public struct AnimatorStateInfo
{
    internal string m_name;
    public float normalizedTime, length;
    public bool IsName(string n) => m_name == n;
}
// Clips come from the prefab; Play(name) starts one; events call methods by name on the object; a non-loop clip stays at its end.
public class Animator : Behaviour
{
    public List<AnimationClip> clips = new();
    AnimationClip m_cur;
    float m_t, m_prev;
    public void Play(string state, int layer = -1, float normalizedTime = 0)
    {
        var c = clips.FirstOrDefault(x => x.name == state);
        if (c == null) { Debug.LogWarning($"Animator on {name}: no state {state}"); return; }
        m_cur = c; m_t = normalizedTime * c.length; m_prev = m_t - 1e-6f;
    }
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => m_cur == null ? default :
        new AnimatorStateInfo { m_name = m_cur.name, length = m_cur.length, normalizedTime = m_cur.length > 0 ? m_t / m_cur.length : 1 };
    void Update()
    {
        var c = m_cur; if (c == null) return;
        m_t += Time.deltaTime;
        float end = c.loop ? m_t : Mathf.Min(m_t, c.length);
        for (int lap = c.loop && c.length > 0 ? (int)(Math.Max(m_prev, 0) / c.length) : 0; c == m_cur; lap++)
        {
            float off = lap * c.length;
            foreach (var e in c.events.ToList())
                if (e.time + off > m_prev && e.time + off <= end && c == m_cur && isActiveAndEnabled)
                    gameObject.SendMessage(e.method, e.arg ?? "", SendMessageOptions.DontRequireReceiver);
            if (!c.loop || c.length <= 0 || off + c.length > end) break;
        }
        if (c != m_cur) return;
        if (!c.loop) m_t = Mathf.Min(m_t, c.length);
        m_prev = end;
    }
    internal override string Describe() => m_cur == null || !isActiveAndEnabled ? null : $"<{m_cur.name}{(m_cur.loop || m_t < m_cur.length ? "" : " done")}>";
}

// The Android platform: logs each call; a last argument naming a live GameObject gets the platform's answer next frame.
public class AndroidJavaClass : IDisposable
{
    string m_class;
    public AndroidJavaClass(string className) { m_class = className; }
    public void CallStatic(string method, params object[] args)
    {
        Debug.Log($"[Platform] {m_class}.{method}({string.Join(", ", args.Select(a => a is byte[] b ? $"byte[{b.Length}]" : a))})");
        if (args.Length > 0 && args[^1] is string n)
            Engine.s_next.Add(() => GameObject.Find(n)?.SendMessage("OnNativeMessage", "{\"method\":\"" + method + "\",\"result\":\"done\"}", SendMessageOptions.DontRequireReceiver));
    }
    public T CallStatic<T>(string method, params object[] args) { CallStatic(method, args); return default; }
    public void Dispose() { }
}
