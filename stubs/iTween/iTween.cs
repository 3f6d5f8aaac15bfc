// Stand-in for the iTween plug-in (tweens for Unity), which no registry serves here: a small working
// replacement written from the game's calls of it. A tween is a component on its target that runs
// in scaled game time and ends with its object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    enum Kind { Value, Move, Shake }

    Kind kind;
    Hashtable args;
    float duration, elapsed;
    bool local;
    Vector3 start, end;
    Vector3[] path;

    /// <summary>Keys and values in turn; keys match with any case.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    /// <summary>Sends "onupdate" the value from "from" to "to", then "oncomplete".</summary>
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, Kind.Value, args);

    /// <summary>To "position", to "x"/"y"/"z" keeping the other axes, or along "path".</summary>
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, Kind.Move, args);

    /// <summary>Shakes by up to "x", "y" and "z", then leaves the object where it was.</summary>
    public static void ShakePosition(GameObject target, Hashtable args) => Launch(target, Kind.Shake, args);

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        var t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        t.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        t.local = args.ContainsKey("islocal") && (bool)args["islocal"];
        t.start = t.end = t.Current;
        if (kind != Kind.Move) return;
        if (args["path"] is Vector3[] p) t.path = p;
        else if (args["position"] is Vector3 v) t.end = v;
        else if (args["position"] is Transform tr) t.end = tr.position;
        else t.end = new Vector3(Axis("x", t.start.x), Axis("y", t.start.y), Axis("z", t.start.z));
        float Axis(string key, float keep) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : keep;
    }

    Vector3 Current
    {
        get => local ? transform.localPosition : transform.position;
        set { if (local) transform.localPosition = value; else transform.position = value; }
    }

    float Ease(float t)
    {
        switch (args["easetype"] as string)
        {
            case "easeInOutCubic": return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
            case "easeInOutQuad": return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
            case "easeOutCubic": return 1 - (float)Math.Pow(1 - t, 3);
            default: return t;
        }
    }

    public void Update()
    {
        elapsed += Time.deltaTime;
        float p = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration), e = Ease(p);
        switch (kind)
        {
            case Kind.Value:
                float from = Convert.ToSingle(args["from"]), to = Convert.ToSingle(args["to"]);
                if (args["onupdate"] is string update) gameObject.SendMessage(update, p >= 1 ? to : from + (to - from) * e);
                break;
            case Kind.Move:
                Current = path != null ? PointOnPath(path, e) : start + (end - start) * e;
                break;
            case Kind.Shake:
                float Shake(string key) => args.ContainsKey(key) ? UnityEngine.Random.Range(-1f, 1f) * Convert.ToSingle(args[key]) * (1 - p) : 0f;
                Current = p >= 1 ? start : start + new Vector3(Shake("x"), Shake("y"), Shake("z"));
                break;
        }
        if (p < 1) return;
        Destroy(this);
        if (args["oncomplete"] is string complete)
            (args["oncompletetarget"] as GameObject ?? gameObject).SendMessage(complete, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The point at that fraction along a smooth curve through the points (Catmull-Rom),
    /// 0 the first and 1 the last.</summary>
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        if (path.Length == 1) return path[0];
        int sections = path.Length - 1;
        percent = Mathf.Clamp01(percent);
        int i = Math.Min((int)Math.Floor(percent * sections), sections - 1);
        float u = percent * sections - i;
        Vector3 b = path[i], c = path[i + 1];
        Vector3 a = i > 0 ? path[i - 1] : b + (b - c), d = i + 2 < path.Length ? path[i + 2] : c + (c - b);
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
    }
}

/// <summary>A named path of nodes placed in a scene.</summary>
public class iTweenPath : MonoBehaviour
{
    public string pathName = string.Empty;
    public List<Vector3> nodes = new List<Vector3>();

    /// <summary>The nodes of the path of that name in the scene.</summary>
    public static Vector3[] GetPath(string requestedName)
        => FindObjectsOfType(typeof(iTweenPath)).Cast<iTweenPath>().FirstOrDefault(p => p.pathName == requestedName)?.nodes.ToArray();
}
