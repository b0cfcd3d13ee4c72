// Stand-in for the Unity engine: value types, time, input, screen, application, player prefs, attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using static System.MathF;
namespace UnityEngine;
public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => default;
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    /// <summary>
    /// Equals here uses the approximate ==, unlike Unity, whose Vector2 and Vector3 Equals compare
    /// components exactly.
    /// </summary>
    public override bool Equals(object o) => o is Vector2 v && (Vector3)v == this;
    public override int GetHashCode() => ((Vector3)this).GetHashCode();
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}
public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => default;
    public float sqrMagnitude => x * x + y * y + z * z;
    public void Normalize() { float m = Sqrt(sqrMagnitude); this = m > 1e-5f ? this * (1 / m) : zero; }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && v == this;
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}
public struct Quaternion // rotation about z only: the game is 2D
{
    float m_z;
    /// <summary>
    /// x and y are ignored, unlike Unity, which builds a full 3D rotation.
    /// </summary>
    public static Quaternion Euler(float x, float y, float z) => new() { m_z = z };
    public static Quaternion Inverse(Quaternion q) => Euler(0, 0, -q.m_z);
    public static Quaternion operator *(Quaternion a, Quaternion b) => Euler(0, 0, a.m_z + b.m_z);
    public static Vector3 operator *(Quaternion q, Vector3 v) { float r = q.m_z * PI / 180; return new(v.x * Cos(r) - v.y * Sin(r), v.x * Sin(r) + v.y * Cos(r), v.z); }
    public Vector3 eulerAngles => new(0, 0, (m_z % 360 + 360) % 360);
}
public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new(1, 1, 1);
}
public struct Rect { public float width, height; }
public static class Mathf
{
    public static float Min(float a, float b) => MathF.Min(a, b);
    public static float Max(float a, float b) => MathF.Max(a, b);
    public static int Min(int a, int b) => Math.Min(a, b);
    public static int Max(int a, int b) => Math.Max(a, b);
    public static int CeilToInt(float f) => (int)Ceiling(f);
    public static float Clamp(float v, float a, float b) => v < a ? a : v > b ? b : v;
    public static int Clamp(int v, int a, int b) => v < a ? a : v > b ? b : v;
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
    public static float InverseLerp(float a, float b, float v) => a != b ? Clamp((v - a) / (b - a), 0, 1) : 0;
}
public static class Random
{
    static readonly System.Random s_r = new();
    public static float value => (float)s_r.NextDouble();
    public static int Range(int a, int b) => b <= a ? a : s_r.Next(a, b);
}
public static class Time
{
    public static float time, deltaTime, timeScale = 1;
    public static int frameCount;
    static readonly System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();
    public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;
}
public static class Debug
{
    public static void Log(object m) => Console.WriteLine(m);
    public static void LogWarning(object m) => Log("Warning: " + m);
    public static void LogError(object m) => Log("Error: " + m);
    public static void LogException(Exception e) => Log("Exception: " + e);
}
public enum RuntimePlatform { IPhonePlayer, Android }
public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
public static class Application
{
    /// <summary>
    /// Always Android, unlike Unity, which reports the platform it runs on.
    /// </summary>
    public static RuntimePlatform platform => RuntimePlatform.Android;
    /// <summary>
    /// Fixed, unlike Unity, which returns the version set in the build.
    /// </summary>
    public static string version => "1.0";
    public static int targetFrameRate = 60;
    static string Env(string k) => Environment.GetEnvironmentVariable(k);
    public static NetworkReachability internetReachability => Env("SKIDZ_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
    public static string persistentDataPath => Directory.CreateDirectory(Path.GetFullPath(Env("SKIDZ_DATA_DIR") ?? "data")).FullName;
}
public static class Screen
{
    /// <summary>
    /// Falls back to 326 when the variable is unset or unparsable; Unity reports the device's dpi.
    /// </summary>
    public static float dpi => float.TryParse(Environment.GetEnvironmentVariable("SKIDZ_DPI"), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 326;
}
public enum KeyCode { Escape = 27 }
public static class Input
{
    internal static HashSet<KeyCode> s_down = new();
    public static bool GetKeyDown(KeyCode k) => s_down.Contains(k);
}
public static class PlayerPrefs
{
    static Dictionary<string, JsonElement> s_d;
    static string F => Path.Combine(Application.persistentDataPath, "playerprefs.json");
    static Dictionary<string, JsonElement> D => s_d ??= File.Exists(F) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(F)) : new();
    internal static void Reload() => s_d = null;
    /// <summary>
    /// Writes the file on every set, unlike Unity, which writes to disk on Save or on quit.
    /// </summary>
    static void Set(string k, object v) { D[k] = JsonSerializer.SerializeToElement(v); Save(); }
    static bool Get(string k, JsonValueKind t, out JsonElement e) => D.TryGetValue(k, out e) && e.ValueKind == t;
    public static void Save() => File.WriteAllText(F, JsonSerializer.Serialize(D));
    public static bool HasKey(string k) => D.ContainsKey(k);
    public static void SetInt(string k, int v) => Set(k, v);
    public static void SetString(string k, string v) => Set(k, v);
    public static int GetInt(string k, int d = 0) => Get(k, JsonValueKind.Number, out var e) ? (int)e.GetDouble() : d;
    public static string GetString(string k, string d = "") => Get(k, JsonValueKind.String, out var e) ? e.GetString() : d;
}
public class SerializeField : Attribute { }
public class CreateAssetMenuAttribute : Attribute { public string menuName; }
public class ExecuteInEditMode : Attribute { }
public class SelectionBaseAttribute : Attribute { }
