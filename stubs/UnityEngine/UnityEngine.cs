// Stand-in for the parts of Unity the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;

    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => -up;
    public float magnitude => ((N.Vector3)this).Length();
    /// <summary>
    /// A zero vector normalizes to NaN here, whereas Unity returns a zero vector.
    /// </summary>
    public Vector3 normalized => N.Vector3.Normalize(this);

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a, b);
    public static Vector3 Cross(Vector3 a, Vector3 b) => N.Vector3.Cross(a, b);
    public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
    public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
    public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
    public static Vector3 operator -(Vector3 a) => -(N.Vector3)a;
    public static Vector3 operator *(Vector3 a, float f) => (N.Vector3)a * f;
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

public struct Quaternion(N.Quaternion q)
{
    private N.Quaternion q = q;

    public static Quaternion Euler(float x, float y, float z) => new(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
    public static Quaternion LookRotation(Vector3 forward, Vector3 up) => new(N.Quaternion.CreateFromRotationMatrix(N.Matrix4x4.CreateWorld(N.Vector3.Zero, -forward, up)));
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new(N.Quaternion.Slerp(a.q, b.q, Mathf.Clamp(t, 0, 1)));
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
    public static Vector3 operator *(Quaternion a, Vector3 v) => N.Vector3.Transform(v, a.q);
}

public static class Mathf
{
    public const float Deg2Rad = MathF.PI / 180;

    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
}

public record struct Ray(Vector3 origin, Vector3 direction);

public struct RaycastHit
{
    public Collider collider;
}

public class GameObject
{
    public static List<GameObject> all = new();

    public string tag;
    public List<Component> components = new();

    public GameObject(Transform parent = null)
    {
        all.Add(this);
        AddComponent<Transform>().parent = parent;
        parent?.children.Add(transform);
    }

    public Transform transform => (Transform)components[0];

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// A message that no component handles is ignored here, whereas Unity's default SendMessage
    /// logs an error when there is no receiver.
    /// </summary>
    public void SendMessage(string methodName, params object[] args)
    {
        foreach (var c in components)
            c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);
    }

    public static List<T> FindObjectsOfType<T>() => all.SelectMany(g => g.components).OfType<T>().ToList();
}

public class Component
{
    public GameObject gameObject;

    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    public bool CompareTag(string tag) => gameObject.tag == tag;
    /// <summary>
    /// Empty here, whereas Unity's Destroy removes the object.
    /// </summary>
    public static void Destroy(Mesh mesh)
    {
    }
}

public class Transform : Component
{
    public Transform parent;
    public List<Transform> children = new();
    /// <summary>
    /// A plain field: moving a parent leaves its children in place, unlike Unity, where children
    /// move with their parent.
    /// </summary>
    public Vector3 position;
    public Quaternion rotation = Quaternion.Euler(0, 0, 0);
    public Vector3 localScale = new(1, 1, 1);
    public Vector3 up => rotation * Vector3.up;
    public Vector3 forward => rotation * new Vector3(0, 0, 1);
}

public class MonoBehaviour : Component
{
    private List<IEnumerator> coroutines = new();

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
            coroutines.Add(routine);
    }

    public void ResumeCoroutines(float deltaTime)
    {
        foreach (var routine in coroutines.ToList())
        {
            if (!(routine.Current is WaitForSeconds wait && (wait.seconds -= deltaTime) > 0) && !routine.MoveNext())
                coroutines.Remove(routine);
        }
    }
}

public class WaitForSeconds(float seconds)
{
    public float seconds = seconds;
}

public class RequireComponent(Type type) : Attribute
{
    public Type type = type;
}

public class Rigidbody : Component
{
    public bool isKinematic;
    public Vector3 velocity, angularVelocity, torque;

    public Vector3 position { get => transform.position; set => transform.position = value; }
    public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    public void MoveRotation(Quaternion rot) => rotation = rot;
    public void AddTorque(float x, float y, float z) => torque += new Vector3(x, y, z);
    public void AddRelativeTorque(float x, float y, float z) => torque += rotation * new Vector3(x, y, z);
}

public class Collider : Component
{
    public bool isTrigger;
}

public static class Physics
{
    /// <summary>
    /// Gives the last collider in list order that the ray meets, not the nearest one as Unity does,
    /// and sets only the collider.
    /// </summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = default;

        foreach (var c in GameObject.FindObjectsOfType<Collider>())
        {
            N.Vector3 half = c.transform.localScale * 0.5f, from = ray.origin - c.transform.position;
            var a = (-half - from) / ray.direction;
            var b = (half - from) / ray.direction;
            var enter = Largest(N.Vector3.Min(a, b));

            if (enter >= 0 && enter <= -Largest(-N.Vector3.Max(a, b)) && enter <= maxDistance)
                hitInfo.collider = c;
        }

        return hitInfo.collider != null;
    }

    private static float Largest(N.Vector3 v) => MathF.Max(v.X, MathF.Max(v.Y, v.Z));

    public static void Simulate(float step)
    {
        foreach (var body in GameObject.FindObjectsOfType<Rigidbody>())
        {
            var t = body.transform;
            var before = t.position;
            var w = (body.angularVelocity + body.torque * step) * (body.isKinematic ? 0 : 0.95f);
            var spin = Vector3.Dot(w, t.up);

            body.torque = default;
            body.angularVelocity = t.up * spin + Vector3.up * w.y;
            body.velocity = Vector3.Cross(body.angularVelocity, Vector3.up) * (t.localScale.x / 2);

            if (!body.isKinematic)
            {
                t.position += body.velocity * step;
                t.position.y = t.localScale.x / 2;
                t.rotation = Quaternion.Euler(0, w.y * step / Mathf.Deg2Rad, 0) * Quaternion.LookRotation(new Vector3(t.up.x, 0, t.up.z), t.forward) * Quaternion.Euler(-90, 180, 0) * Quaternion.Euler(0, spin * step / Mathf.Deg2Rad, 0);
            }

            foreach (var c in GameObject.FindObjectsOfType<Collider>().Where(c => c.isTrigger && Inside(c, t.position) && !Inside(c, before)))
                body.gameObject.SendMessage("OnTriggerEnter", c);
        }
    }

    private static bool Inside(Collider c, Vector3 point) => N.Vector3.LessThanOrEqualAll(N.Vector3.Abs(point - c.transform.position), c.transform.localScale * 0.5f);
}

public static class Input
{
    public static Dictionary<string, float> axes = new();

    /// <summary>
    /// An unknown axis gives 0 here, whereas Unity throws for an axis that is not set up.
    /// </summary>
    public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);
}

public class Camera : Component
{
    public static Camera main => GameObject.FindObjectsOfType<Camera>().Find(c => c.CompareTag("MainCamera"));
}

public class AudioSource : Component
{
    public float volume = 1;
    public bool isPlaying;

    /// <summary>
    /// Only sets a flag that stays true until Stop, whereas Unity clears isPlaying when a
    /// non-looping clip ends.
    /// </summary>
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

public class Mesh
{
    public string name;
    public Vector3[] vertices;
    public int[] triangles;

    /// <summary>
    /// Empty here, whereas Unity recomputes the normals.
    /// </summary>
    public void RecalculateNormals()
    {
    }
}

public class MeshFilter : Component
{
    public Mesh mesh;
}

public class MeshRenderer : Component
{
    public bool enabled = true;
}

public struct Color
{
    public static Color black;
}

public static class Gizmos
{
    public static Color color;

    /// <summary>
    /// Empty here, whereas Unity draws the line in the Scene view.
    /// </summary>
    public static void DrawLine(Vector3 from, Vector3 to)
    {
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}
