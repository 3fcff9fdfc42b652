// Stand-ins for the LeanTween and iTween tweening libraries: each tween moves a value to its
// target over the given time, driven by the engine's frame loop; a zero time sets it at once.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    internal readonly UnityEngine.Object target;
    internal readonly Action<float> apply;
    internal readonly float duration;
    internal float elapsed;
    internal Func<float, float> ease = t => t;

    internal LTDescr(UnityEngine.Object target, float duration, Action<float> apply)
    {
        this.target = target;
        this.duration = duration;
        this.apply = apply;
    }

    public LTDescr setEaseInBack() { ease = t => t * t * (2.70158f * t - 1.70158f); return this; }
    public LTDescr setEaseOutBack() { ease = t => 1f + 2.70158f * (float)Math.Pow(t - 1f, 3) + 1.70158f * (float)Math.Pow(t - 1f, 2); return this; }
    public LTDescr setEaseOutQuart() { ease = t => 1f - (float)Math.Pow(1f - t, 4); return this; }

    static readonly List<LTDescr> running = new List<LTDescr>();
    static bool hooked;

    internal static LTDescr Start(UnityEngine.Object target, float duration, Action<float> apply)
    {
        LTDescr d = new LTDescr(target, duration, apply);
        if (duration <= 0f)
        {
            apply(1f);
            return d;
        }
        if (!hooked)
        {
            hooked = true;
            Engine.Tick += Advance;
        }
        running.Add(d);
        return d;
    }

    static void Advance(float dt)
    {
        foreach (LTDescr d in running.ToArray())
        {
            if (!d.target)
            {
                running.Remove(d);
                continue;
            }
            d.elapsed = Math.Min(d.duration, d.elapsed + dt);
            d.apply(d.ease(d.elapsed / d.duration));
            if (d.elapsed >= d.duration) running.Remove(d);
        }
    }

    internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
}

public static class LeanTween
{
    static void SetAlpha(GameObject g, float a)
    {
        foreach (SpriteRenderer r in g.GetComponentsInChildren<SpriteRenderer>(true))
            r.color = new Color(r.color.r, r.color.g, r.color.b, a);
    }

    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        SpriteRenderer r = gameObject.GetComponentInChildren<SpriteRenderer>(true);
        float from = r != null ? r.color.a : 1f;
        return LTDescr.Start(gameObject, time, t => SetAlpha(gameObject, from + (to - from) * t));
    }

    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        Graphic g = rectTransform.GetComponent<Graphic>();
        float from = g != null ? g.color.a : 1f;
        return LTDescr.Start(rectTransform, time, t =>
        {
            if (g != null) g.color = new Color(g.color.r, g.color.g, g.color.b, from + (to - from) * t);
        });
    }

    public static LTDescr alphaText(RectTransform rectTransform, float to, float time) => alpha(rectTransform, to, time);

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = gameObject.transform.localScale;
        return LTDescr.Start(gameObject, time, t => gameObject.transform.localScale = LTDescr.Lerp(from, to, t));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = gameObject.transform.position;
        return LTDescr.Start(gameObject, time, t => gameObject.transform.position = LTDescr.Lerp(from, to, t));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Vector3 from = gameObject.transform.localPosition;
        return LTDescr.Start(gameObject, time, t =>
            gameObject.transform.localPosition = new Vector3(from.x, from.y + (to - from.y) * t, from.z));
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        float from = gameObject.transform.localRotation.eulerAngles.z;
        if (from > 180f) from -= 360f;
        return LTDescr.Start(gameObject, time, t =>
            gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, from + (to - from) * t));
    }
}

public static class iTween
{
    public enum EaseType { linear, easeOutCubic, easeOutBack }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        // An odd last argument is dropped here, while iTween logs an error and returns null when
        // the count of arguments is odd.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    static float Time(Hashtable h) => h.ContainsKey("time") ? Convert.ToSingle(h["time"]) : 1f;

    static LTDescr Eased(LTDescr d, Hashtable h)
    {
        // With no easetype the tween runs linear here, while iTween's default is easeOutExpo. The
        // value must be an EaseType, so a string name, which iTween also accepts, fails the cast
        // here. Only easeOutBack and easeOutCubic change the curve.
        EaseType e = h.ContainsKey("easetype") ? (EaseType)h["easetype"] : EaseType.linear;
        if (e == EaseType.easeOutBack) d.setEaseOutBack();
        else if (e == EaseType.easeOutCubic) d.ease = t => 1f - (float)Math.Pow(1f - t, 3);
        return d;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Vector3 from = target.transform.position;
        Vector3 to = args.ContainsKey("position") ? (Vector3)args["position"] : from;
        if (args.ContainsKey("x")) to.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) to.y = Convert.ToSingle(args["y"]);
        // Keys other than position, x, y, time and easetype, such as delay, oncomplete or islocal,
        // are ignored here, while iTween honours them.
        Eased(LTDescr.Start(target, Time(args), t => target.transform.position = LTDescr.Lerp(from, to, t)), args);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 from = target.transform.localScale;
        Vector3 to = (Vector3)args["scale"];
        Eased(LTDescr.Start(target, Time(args), t => target.transform.localScale = LTDescr.Lerp(from, to, t)), args);
    }

    /// <summary>Shakes the scale by up to the amount, fading out, and ends at the start scale.</summary>
    public static void ShakeScale(GameObject target, Vector3 amount, float time)
    {
        Vector3 from = target.transform.localScale;
        LTDescr.Start(target, time, t =>
        {
            float k = (1f - t) * (UnityEngine.Random.value * 2f - 1f);
            target.transform.localScale = t >= 1f ? from : from + amount * k;
        });
    }
}
