// Stand-in for the iTween animation library: each tween is a component on its target, run by the player loop, that eases a value or the transform and calls the onupdate/oncomplete callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutQuad,
        easeOutCubic,
        easeInOutExpo,
        easeInOutBack
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    enum Kind
    {
        Value,
        Move,
        MoveBy,
        Scale,
        Rotate,
        RotateBy,
        ShakeRotation
    }

    static readonly List<iTween> running = new List<iTween>();
    static readonly System.Random shakeRandom = new System.Random();

    Kind kind;
    Hashtable args;
    string tweenName;
    float duration = 1f;
    float delay;
    EaseType ease = EaseType.linear;
    LoopType loop = LoopType.none;
    bool isLocal;
    bool begun;
    bool stopped;
    float elapsed;
    object from;
    object to;

    /// <summary>
    /// iTween's own Hash returns null for an odd count and throws on a repeated key. This one
    /// returns an empty table instead, and a later pair overwrites an earlier one.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween.Hash needs key-value pairs.");
            return table;
        }
        for (int i = 0; i < args.Length; i += 2)
        {
            table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        }
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Value);
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Launch(target, Hash("position", position, "time", time), Kind.Move);
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.MoveBy);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Hash("scale", scale, "time", time), Kind.Scale);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Rotate);
    }

    /// <summary>
    /// Amounts are in whole turns: each is multiplied by 360 degrees.
    /// </summary>
    public static void RotateBy(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.RotateBy);
    }

    public static void RotateBy(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Hash("amount", amount, "time", time), Kind.RotateBy);
    }

    public static void ShakeRotation(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.ShakeRotation);
    }

    /// <summary>
    /// iTween also has Stop, Stop(GameObject), Pause and Resume, so there stopping by name is not
    /// the only way to end a running tween from outside.
    /// </summary>
    public static void StopByName(string name)
    {
        foreach (var tween in running.ToArray())
        {
            if (tween.tweenName == name)
            {
                tween.Stop();
            }
        }
    }

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (target == null)
        {
            return;
        }
        var table = new Hashtable(args.Count);
        foreach (DictionaryEntry entry in args)
        {
            table[((string)entry.Key).ToLowerInvariant()] = entry.Value;
        }
        if (kind != Kind.Value)
        {
            // A new transform tween of one kind replaces the one already moving the same object.
            foreach (var other in running.ToArray())
            {
                if (other.kind == kind && other.gameObject == target)
                {
                    other.Stop();
                }
            }
        }
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = table;
        tween.tweenName = table["name"] as string;
        if (table.Contains("time"))
        {
            tween.duration = Convert.ToSingle(table["time"]);
        }
        if (table.Contains("delay"))
        {
            tween.delay = Convert.ToSingle(table["delay"]);
        }
        // Without an easetype, iTween defaults to easeOutExpo. This stub falls back to linear and
        // knows only the five types above, so any other name also ends up linear.
        tween.ease = ReadEnum(table["easetype"], EaseType.linear);
        tween.loop = ReadEnum(table["looptype"], LoopType.none);
        tween.isLocal = table.Contains("islocal") && (bool)table["islocal"];
        running.Add(tween);
    }

    static T ReadEnum<T>(object value, T fallback) where T : struct
    {
        if (value is T typed)
        {
            return typed;
        }
        if (value is string text && Enum.TryParse(text, true, out T parsed))
        {
            return parsed;
        }
        return fallback;
    }

    void Stop()
    {
        stopped = true;
        running.Remove(this);
        Destroy(this);
    }

    void OnDestroy()
    {
        running.Remove(this);
    }

    void Update()
    {
        if (stopped)
        {
            return;
        }
        // The "ignoretimescale" key is not read, so a tween always advances by the scaled
        // Time.deltaTime.
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!begun)
        {
            begun = true;
            // iTween fires an "onstart" callback when a tween begins, but this stub reads no
            // onstart key.
            Begin();
        }
        float t = duration > 0f ? (elapsed - delay) / duration : 1f;
        bool done = false;
        if (t >= 1f)
        {
            if (loop == LoopType.none)
            {
                t = 1f;
                done = true;
            }
            else
            {
                // iTween waits out the delay again before each loop cycle. Here the delay only
                // holds back the first cycle, and later cycles follow straight on.
                int cycle = (int)t;
                t -= cycle;
                if (loop == LoopType.pingPong && cycle % 2 == 1)
                {
                    t = 1f - t;
                }
            }
        }
        object value = Apply(Ease(ease, t), done);
        Call("onupdate", "onupdatetarget", value);
        if (done && !stopped)
        {
            Call("oncomplete", "oncompletetarget", null);
            Stop();
        }
    }

    /// <summary>
    /// Takes the start and end values once the delay has passed, as the object stands then.
    /// </summary>
    void Begin()
    {
        var t = transform;
        switch (kind)
        {
            case Kind.Value:
                from = args["from"];
                to = args["to"];
                // iTween's ValueTo also eases Vector2 and Rect values. Here anything but a Vector3
                // or a Color goes through Convert.ToSingle, which throws for those.
                if (!(from is Vector3) && !(from is Color))
                {
                    from = Convert.ToSingle(from);
                    to = Convert.ToSingle(to);
                }
                break;
            case Kind.Move:
                from = isLocal ? t.localPosition : t.position;
                to = Target((Vector3)from, "position");
                break;
            case Kind.MoveBy:
                from = t.localPosition;
                // The "space" key is not read, so the amount always goes along the object's own
                // axes, as with iTween's default Space.Self, even when Space.World is asked for.
                to = (Vector3)from + t.localRotation * Target(Vector3.zero, "amount");
                break;
            case Kind.Scale:
                from = t.localScale;
                to = Target((Vector3)from, "scale");
                break;
            case Kind.Rotate:
            {
                Vector3 start = isLocal ? t.localEulerAngles : t.eulerAngles;
                Vector3 end = Target(start, "rotation");
                from = start;
                to = start + new Vector3(DeltaAngle(start.x, end.x), DeltaAngle(start.y, end.y), DeltaAngle(start.z, end.z));
                break;
            }
            case Kind.RotateBy:
                from = t.localEulerAngles;
                to = (Vector3)from + Target(Vector3.zero, "amount") * 360f;
                break;
            case Kind.ShakeRotation:
                from = t.localEulerAngles;
                to = Target(Vector3.zero, "amount");
                break;
        }
    }

    /// <summary>
    /// A whole vector under `vectorKey`, else the x, y and z keys over `current`.
    /// </summary>
    Vector3 Target(Vector3 current, string vectorKey)
    {
        if (args[vectorKey] is Vector3 whole)
        {
            return whole;
        }
        if (args.Contains("x"))
        {
            current.x = Convert.ToSingle(args["x"]);
        }
        if (args.Contains("y"))
        {
            current.y = Convert.ToSingle(args["y"]);
        }
        if (args.Contains("z"))
        {
            current.z = Convert.ToSingle(args["z"]);
        }
        return current;
    }

    object Apply(float e, bool done)
    {
        var t = transform;
        switch (kind)
        {
            case Kind.Value:
                if (from is Vector3 v0)
                {
                    return v0 + ((Vector3)to - v0) * e;
                }
                if (from is Color c0)
                {
                    var c1 = (Color)to;
                    return new Color(c0.r + (c1.r - c0.r) * e, c0.g + (c1.g - c0.g) * e, c0.b + (c1.b - c0.b) * e, c0.a + (c1.a - c0.a) * e);
                }
                return (float)from + ((float)to - (float)from) * e;
            case Kind.Move:
            {
                var p = Lerp(e);
                if (isLocal)
                {
                    t.localPosition = p;
                }
                else
                {
                    t.position = p;
                }
                return p;
            }
            case Kind.MoveBy:
                t.localPosition = Lerp(e);
                return t.localPosition;
            case Kind.Scale:
                t.localScale = Lerp(e);
                return t.localScale;
            case Kind.Rotate:
            {
                var q = Quaternion.Euler(Lerp(e));
                if (isLocal)
                {
                    t.localRotation = q;
                }
                else
                {
                    t.rotation = q;
                }
                return q;
            }
            case Kind.RotateBy:
                t.localRotation = Quaternion.Euler(Lerp(e));
                return t.localRotation;
            case Kind.ShakeRotation:
            {
                // The shake fades out over the tween and leaves the rotation where it started.
                var amount = (Vector3)to * (done ? 0f : 1f - e);
                var shake = new Vector3(Shake(amount.x), Shake(amount.y), Shake(amount.z));
                t.localRotation = Quaternion.Euler((Vector3)from + shake);
                return t.localRotation;
            }
        }
        return null;
    }

    Vector3 Lerp(float e)
    {
        var a = (Vector3)from;
        return a + ((Vector3)to - a) * e;
    }

    static float Shake(float amount)
    {
        return amount * (float)(shakeRandom.NextDouble() * 2.0 - 1.0);
    }

    static float DeltaAngle(float current, float target)
    {
        float d = (target - current) % 360f;
        if (d > 180f)
        {
            d -= 360f;
        }
        else if (d < -180f)
        {
            d += 360f;
        }
        return d;
    }

    void Call(string callbackKey, string targetKey, object value)
    {
        object callback = args[callbackKey];
        if (callback == null)
        {
            return;
        }
        if (callback is Delegate action)
        {
            action.DynamicInvoke(action.Method.GetParameters().Length == 0 ? new object[0] : new[] { value });
            return;
        }
        var receiver = args[targetKey] as GameObject;
        if (receiver == null)
        {
            receiver = gameObject;
        }
        if (receiver == null)
        {
            return;
        }
        receiver.SendMessage((string)callback, value, SendMessageOptions.DontRequireReceiver);
    }

    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case EaseType.easeOutCubic:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f)
                {
                    return t <= 0f ? 0f : 1f;
                }
                return t < 0.5f
                    ? (float)Math.Pow(2, 20 * t - 10) / 2f
                    : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
            case EaseType.easeInOutBack:
            {
                const float s = 1.70158f * 1.525f;
                float u = t * 2f;
                if (u < 1f)
                {
                    return u * u * ((s + 1f) * u - s) / 2f;
                }
                u -= 2f;
                return (u * u * ((s + 1f) * u + s) + 2f) / 2f;
            }
            default:
                return t;
        }
    }
}
