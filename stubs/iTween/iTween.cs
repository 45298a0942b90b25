// Stand-in for the iTween tweening plug-in: each tween is an iTween component added to the tweened
// GameObject (so it ends with that object) that moves, rotates, scales, punches or interpolates a
// value in Update over the engine's simulated time, with eases, delays, loops and callbacks sent by
// name through SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only five of iTween's many eases exist here.
    /// </summary>
    public enum EaseType { linear, easeOutBack, easeInOutQuad, easeOutQuad, easeInSine }

    public enum LoopType { none, loop, pingPong }

    enum Method { MoveTo, MoveBy, RotateTo, RotateBy, ScaleTo, PunchScale, ValueTo }

    Method method;
    Hashtable args;             // lower-case keys, int and double values turned to float
    float time, delay, waited, elapsed;
    EaseType? ease;             // none given: the plug-in's default, an exponential ease-out
    LoopType loopType;
    bool isLocal, running, stopped, reversed;
    Vector3 from, to;           // PunchScale: start scale and amount; ValueTo: the values in x
    Quaternion startRotation;   // RotateBy turns relative to this

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        // An odd last argument is dropped here; iTween's Hash logs an error and returns null for
        // an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    // Readies the object for tweening the way the plug-in does: a first, zero-length tween is
    // added and ends on the next frame.
    public static void Init(GameObject target) => MoveBy(target, Hash("amount", Vector3.zero, "time", 0f));

    public static void MoveTo(GameObject target, Vector3 position, float time) =>
        MoveTo(target, Hash("position", position, "time", time));

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, Method.MoveTo, args);

    public static void MoveBy(GameObject target, Hashtable args) => Launch(target, Method.MoveBy, args);

    public static void RotateTo(GameObject target, Vector3 rotation, float time) =>
        RotateTo(target, Hash("rotation", rotation, "time", time));

    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, Method.RotateTo, args);

    public static void RotateBy(GameObject target, Hashtable args) => Launch(target, Method.RotateBy, args);

    public static void ScaleTo(GameObject target, Vector3 scale, float time) =>
        ScaleTo(target, Hash("scale", scale, "time", time));

    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, Method.ScaleTo, args);

    public static void PunchScale(GameObject target, Hashtable args) => Launch(target, Method.PunchScale, args);

    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, Method.ValueTo, args);

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
            tween.Kill();
    }

    static void Launch(GameObject target, Method method, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.method = method;
        tween.args = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            object value = entry.Value is int || entry.Value is double ? Convert.ToSingle(entry.Value) : entry.Value;
            tween.args[entry.Key.ToString().ToLowerInvariant()] = value;
        }
        tween.time = tween.Float("time", 1f);
        tween.delay = tween.Float("delay", 0f);
        // An easetype given as a string is ignored here, and the default ease is used; iTween also
        // accepts the ease's name as a string.
        tween.ease = tween.args["easetype"] as EaseType?;
        tween.isLocal = tween.args["islocal"] is bool local && local;
        object loop = tween.args["looptype"];
        tween.loopType = loop is LoopType type ? type
            : loop is string name && Enum.TryParse(name, true, out LoopType parsed) ? parsed
            : LoopType.none;
    }

    void Update()
    {
        if (stopped)
            return;
        float step = Time.deltaTime;
        if (!running)
        {
            waited += step;
            if (waited < delay)
                return;
            step = waited - delay;
            Begin();
            if (stopped)
                return;
        }
        elapsed += step;
        if (elapsed >= time && loopType == LoopType.none)
        {
            Apply(1f);
            Kill();
            Send("oncomplete", args["oncompleteparams"]);
            return;
        }
        if (elapsed >= time)
        {
            elapsed = time > 0f ? elapsed % time : 0f;
            if (loopType == LoopType.pingPong)
                reversed = !reversed;
        }
        float progress = time > 0f ? elapsed / time : 1f;
        Apply(reversed ? 1f - progress : progress);
    }

    // Runs once the delay is over: settles conflicts, then takes the start values.
    void Begin()
    {
        running = true;
        if (method != Method.ValueTo)
        {
            foreach (iTween other in GetComponents<iTween>())
            {
                if (other == this || other.stopped || !other.running || other.method != method)
                    continue;
                if (SameArgs(other.args))
                {
                    Kill();   // the same tween again (e.g. started every frame): the first one goes on
                    return;
                }
                other.Kill();
            }
        }
        switch (method)
        {
            case Method.MoveTo:
                from = isLocal ? transform.localPosition : transform.position;
                to = Target("position", from);
                break;
            case Method.MoveBy:
                from = isLocal ? transform.localPosition : transform.position;
                to = from + Target("amount", Vector3.zero);
                break;
            case Method.RotateTo:
                from = transform.eulerAngles;
                to = Target("rotation", from);
                break;
            case Method.RotateBy:
                startRotation = transform.localRotation;
                from = Vector3.zero;
                to = Target("amount", Vector3.zero) * 360f;
                break;
            case Method.ScaleTo:
                from = transform.localScale;
                to = Target("scale", from);
                break;
            case Method.PunchScale:
                from = transform.localScale;
                to = Target("amount", Vector3.zero);
                break;
            case Method.ValueTo:
                from = new Vector3(Float("from", 0f), 0f, 0f);
                to = new Vector3(Float("to", 0f), 0f, 0f);
                break;
        }
        if (args["speed"] is float speed && speed > 0f)
            time = Vector3.Distance(from, to) / speed;
    }

    void Apply(float progress)
    {
        Vector3 value = method == Method.PunchScale
            ? from + to * (MathF.Sin(progress * MathF.PI * 6f) * (1f - progress))
            : from + (to - from) * Ease(ease, progress);
        switch (method)
        {
            case Method.MoveTo:
            case Method.MoveBy:
                if (isLocal)
                    transform.localPosition = value;
                else
                    transform.position = value;
                break;
            case Method.RotateTo:
                transform.eulerAngles = value;
                break;
            case Method.RotateBy:
                transform.localRotation = startRotation * Quaternion.Euler(value);
                break;
            case Method.ScaleTo:
            case Method.PunchScale:
                transform.localScale = value;
                break;
            case Method.ValueTo:
                // Only ValueTo sends onupdate, and onstart is never sent; iTween sends onstart,
                // onupdate and oncomplete, with their target and params keys, for every kind of
                // tween.
                Send("onupdate", value.x);
                break;
        }
    }

    // Sends the callback named under key to its "...target" object, else to this object.
    void Send(string key, object value)
    {
        if (!(args[key] is string message))
            return;
        GameObject receiver = args[key + "target"] as GameObject ?? gameObject;
        if (receiver != null)
            receiver.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
    }

    void Kill()
    {
        stopped = true;
        Destroy(this);
    }

    float Float(string key, float fallback) => args[key] is float value ? value : fallback;

    Vector3 Target(string key, Vector3 fallback)
    {
        Vector3 value = args[key] is Vector3 given ? given : fallback;
        if (args["x"] is float x)
            value.x = x;
        if (args["y"] is float y)
            value.y = y;
        if (args["z"] is float z)
            value.z = z;
        return value;
    }

    bool SameArgs(Hashtable other)
    {
        if (other.Count != args.Count)
            return false;
        foreach (DictionaryEntry entry in args)
        {
            if (!other.ContainsKey(entry.Key) || !Equals(other[entry.Key], entry.Value))
                return false;
        }
        return true;
    }

    static float Ease(EaseType? ease, float p)
    {
        switch (ease)
        {
            case EaseType.linear:
                return p;
            case EaseType.easeOutBack:
                float q = p - 1f;
                return q * q * (2.70158f * q + 1.70158f) + 1f;
            case EaseType.easeInOutQuad:
                return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
            case EaseType.easeOutQuad:
                return 1f - (1f - p) * (1f - p);
            case EaseType.easeInSine:
                return 1f - MathF.Cos(p * MathF.PI / 2f);
            default:
                return p >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * p);
        }
    }
}
