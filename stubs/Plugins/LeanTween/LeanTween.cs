// Stand-in for the LeanTween tweening plug-in (global namespace): LeanTween, LTDescr and LeanTweenType,
// with only the calls the game's code makes. Each tween runs on the engine's frame loop: a hidden
// runner (a MonoBehaviour on a DontDestroyOnLoad GameObject made on first use) advances every tween by
// Time.deltaTime in its Update. A tween never runs inside the call that made it, nor inside the runner
// update whose callbacks made it: the runner's next Update starts it (takes its start values and
// counts that frame's time), so a zero-time tween completes on that update. It interpolates with its
// ease and at the end sets its end values, calls its update callback and then its complete callback.
// A tween whose GameObject was destroyed is dropped silently; cancel drops tweens without callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    notUsed,
    linear,
    easeOutQuad,
    easeInQuad,
    easeInSine,
    easeOutSine,
    easeOutBack
}

public class LTDescr
{
    static int lastId;

    internal GameObject target;
    internal float time;
    internal float passed;
    internal bool started;
    internal bool done;
    internal bool orientToPath;
    internal LeanTweenType tweenType = LeanTweenType.linear;

    // Takes the start values when the tween starts and returns what applies an eased ratio.
    internal Func<Action<float>> begin;
    // For value tweens: the value at an eased ratio, handed to the update callback.
    internal Func<float, float> valueAt;

    Action<float> apply;
    Action onComplete;
    Action<float> onUpdate;

    public int id { get; private set; }

    internal LTDescr(GameObject target, float time)
    {
        this.target = target;
        this.time = time;
        id = ++lastId;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        tweenType = easeType;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    // Kept only: turning the object along the path is not stood in for (the code passes false).
    public LTDescr setOrientToPath(bool doesOrient)
    {
        orientToPath = doesOrient;
        return this;
    }

    // One frame of this tween; true when it has finished.
    internal bool Advance(float deltaTime)
    {
        if (!started)
        {
            started = true;
            apply = begin();
        }
        passed += deltaTime;
        bool finished = passed >= time;
        float ratio = finished ? 1f : Ease(tweenType, passed / time);
        if (finished)
        {
            done = true;
        }
        apply(ratio);
        if (onUpdate != null)
        {
            onUpdate(valueAt != null ? valueAt(ratio) : ratio);
        }
        if (finished && onComplete != null)
        {
            onComplete();
        }
        return finished;
    }

    static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeOutQuad:
                return t * (2f - t);
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeInSine:
                return 1f - (float)Math.Cos(t * Math.PI / 2);
            case LeanTweenType.easeOutSine:
                return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeOutBack:
                const float s = 1.70158f;
                float u = t - 1f;
                return u * u * ((s + 1f) * u + s) + 1f;
            default:
                return t;
        }
    }
}

public class LeanTween
{
    // The hidden component that drives the tweens from the frame loop.
    class Runner : MonoBehaviour
    {
        void Update()
        {
            Step(Time.deltaTime);
        }
    }

    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static Runner runner;

    static LTDescr Add(GameObject target, float time, Func<Action<float>> begin)
    {
        if (runner == null)
        {
            // First use, or the engine was reset: tweens of the old world go with it.
            tweens.Clear();
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        LTDescr d = new LTDescr(target, time);
        d.begin = begin;
        tweens.Add(d);
        return d;
    }

    static void Step(float deltaTime)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.done)
            {
                continue;
            }
            if (d.target == null)
            {
                d.done = true;
                tweens.Remove(d);
                continue;
            }
            try
            {
                if (d.Advance(deltaTime))
                {
                    tweens.Remove(d);
                }
            }
            catch (Exception e)
            {
                d.done = true;
                tweens.Remove(d);
                Debug.LogError(e.ToString());
            }
        }
    }

    // Tweens a Vector3 from the value get gives when the tween starts to `to`.
    static LTDescr AddVector3(GameObject target, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        return Add(target, time, () =>
        {
            Vector3 from = get();
            return r => set(from + (to - from) * r);
        });
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.target == gameObject)
            {
                d.done = true;
                tweens.Remove(d);
            }
        }
    }

    public static void cancel(int uniqueId)
    {
        LTDescr d = tweens.Find(t => t.id == uniqueId);
        if (d != null)
        {
            d.done = true;
            tweens.Remove(d);
        }
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform trans = gameObject.transform;
        return AddVector3(gameObject, time, () => trans.position, v => trans.position = v, to);
    }

    // A RectTransform moves by its anchored position, as in the plug-in.
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return AddVector3(rectTrans.gameObject, time, () => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v, to);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform trans = gameObject.transform;
        return AddVector3(gameObject, time, () => trans.localPosition, v => trans.localPosition = v, to);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform trans = gameObject.transform;
        return Add(gameObject, time, () =>
        {
            float from = trans.localPosition.x;
            return r =>
            {
                Vector3 p = trans.localPosition;
                trans.localPosition = new Vector3(from + (to - from) * r, p.y, p.z);
            };
        });
    }

    // The path passes through every point but the first and the last, which only shape the curve
    // (Catmull-Rom), as in the plug-in; each stretch between two points takes an equal share of time.
    public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] to, float time)
    {
        if (to.Length < 4)
        {
            throw new ArgumentException("LeanTween - a spline path needs four or more points");
        }
        Transform trans = gameObject.transform;
        Vector3[] pts = (Vector3[])to.Clone();
        return Add(gameObject, time, () => r =>
        {
            int segments = pts.Length - 3;
            float u = Math.Max(0f, Math.Min(1f, r)) * segments;
            int i = Math.Min((int)u, segments - 1);
            float t = u - i;
            Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
            trans.localPosition = (b * 2f + (c - a) * t + (a * 2f - b * 5f + c * 4f - d) * (t * t)
                + (b * 3f - a - c * 3f + d) * (t * t * t)) * 0.5f;
        });
    }

    // Turns the y angle the short way round to the target angle.
    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        Transform trans = gameObject.transform;
        return Add(gameObject, time, () =>
        {
            float from = trans.eulerAngles.y;
            float end = to;
            while (end - from > 180f)
            {
                end -= 360f;
            }
            while (from - end > 180f)
            {
                end += 360f;
            }
            return r =>
            {
                Vector3 e = trans.eulerAngles;
                trans.eulerAngles = new Vector3(e.x, from + (end - from) * r, e.z);
            };
        });
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return AddVector3(rectTrans.gameObject, time, () => rectTrans.localScale, v => rectTrans.localScale = v, to);
    }

    // Fades the UI graphic (Image, Text ...) on the RectTransform.
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return Add(rectTrans.gameObject, time, () =>
        {
            Graphic graphic = rectTrans.GetComponent<Graphic>();
            if (graphic == null)
            {
                return r => { };
            }
            float from = graphic.color.a;
            return r =>
            {
                Color c = graphic.color;
                graphic.color = new Color(c.r, c.g, c.b, from + (to - from) * r);
            };
        });
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        LTDescr d = Add(gameObject, time, () => r => callOnUpdate(from + (to - from) * r));
        d.valueAt = r => from + (to - from) * r;
        return d;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = Add(gameObject, time, () => r => { });
        d.valueAt = r => from + (to - from) * r;
        return d;
    }
}
