// Stand-in for the Unity engine's player loop: one single-threaded frame loop (EngineLoop, a
// stand-in-only API) driving Start, Update, coroutines, Invoke, LateUpdate, end of frame and the
// deferred Destroy; Time; the coroutine yield instructions.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Stand-in-only: the frame loop that the Player (or a test) drives.</summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Runs one frame per Step in a fixed order. First Time advances, then posted actions and
        /// next-frame actions run. Start is sent to newly active behaviours, then Update, then
        /// coroutines, then due Invokes, then LateUpdate and the canvas update. An end-of-frame
        /// coroutine pass follows, and finally timed and queued destroys. Finished coroutines and
        /// destroyed behaviours are pruned at the end of each Step, and Step cannot be re-entered
        /// from inside a frame. Each Coroutine keeps a stack of nested enumerators and records what
        /// it last yielded, which Ready checks on every pass.
        /// </summary>
        internal class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
        }

        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        static readonly List<Action> s_NextFrame = new List<Action>();
        static readonly List<Object> s_Destroys = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_TimedDestroys = new List<KeyValuePair<Object, float>>();
        static bool s_InStep;
        static bool s_EndOfFramePhase;

        /// <summary>True once Application.Quit (or Quit here) ran.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>The last URL given to Application.OpenURL.</summary>
        public static string LastOpenedUrl { get; internal set; }

        /// <summary>Thread-safe: runs the action on the main loop in the next Step.</summary>
        public static void Post(Action action)
        {
            if (action != null) s_Posted.Enqueue(action);
        }

        internal static void NextFrame(Action action)
        {
            s_NextFrame.Add(action);
        }

        /// <summary>Runs one frame; game time advances by deltaTime * Time.timeScale.</summary>
        public static void Step(float deltaTime)
        {
            if (s_InStep) throw new InvalidOperationException("EngineLoop.Step called from inside a frame");
            s_InStep = true;
            try
            {
                Time.Advance(deltaTime);

                int n = s_Posted.Count;
                for (int i = 0; i < n && s_Posted.TryDequeue(out Action a); i++) Run(a);
                Action[] next = s_NextFrame.ToArray();
                s_NextFrame.Clear();
                foreach (Action a in next) Run(a);

                // No FixedUpdate is sent anywhere in this loop, unlike Unity, which runs
                // FixedUpdate at fixedDeltaTime intervals before Update.
                MonoBehaviour[] all = s_Behaviours.ToArray();
                foreach (MonoBehaviour mb in all)
                {
                    if (!mb.m_Started && mb.isActiveAndEnabled)
                    {
                        mb.m_Started = true;
                        Lifecycle.Send(mb, "Start");
                    }
                }
                foreach (MonoBehaviour mb in all)
                {
                    if (mb.m_Started && mb.isActiveAndEnabled) Lifecycle.Send(mb, "Update");
                }

                RunCoroutines();
                RunInvokes();

                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started && mb.isActiveAndEnabled) Lifecycle.Send(mb, "LateUpdate");
                }
                UI.CanvasUpdateRegistry.PerformUpdate();

                s_EndOfFramePhase = true;
                RunCoroutines();
                s_EndOfFramePhase = false;

                for (int i = s_TimedDestroys.Count - 1; i >= 0; i--)
                {
                    if (s_TimedDestroys[i].Value <= Time.time)
                    {
                        s_Destroys.Add(s_TimedDestroys[i].Key);
                        s_TimedDestroys.RemoveAt(i);
                    }
                }
                while (s_Destroys.Count > 0)
                {
                    Object[] list = s_Destroys.ToArray();
                    s_Destroys.Clear();
                    foreach (Object o in list) Lifecycle.DestroyNow(o);
                }
                s_Coroutines.RemoveAll(c => c.m_Done);
                s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            }
            finally
            {
                s_EndOfFramePhase = false;
                s_InStep = false;
            }
        }

        /// <summary>Steps frames of `frame` seconds until `seconds` of (unscaled) time passed.</summary>
        public static void Run(float seconds, float frame = 0.05f)
        {
            if (frame <= 0f) frame = 0.05f;
            float left = seconds;
            while (left > 1e-6f)
            {
                float dt = Math.Min(frame, left);
                Step(dt);
                left -= dt;
            }
        }

        /// <summary>Destroys every object and clears the engine state (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_Live.ToArray())
            {
                if (!go.m_Destroyed && go.transform.parent == null) Lifecycle.DestroyNow(go);
            }
            foreach (GameObject go in GameObject.s_Live.ToArray()) Lifecycle.DestroyNow(go);
            GameObject.s_Live.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            while (s_Posted.TryDequeue(out _)) { }
            s_NextFrame.Clear();
            s_Destroys.Clear();
            s_TimedDestroys.Clear();
            UI.CanvasUpdateRegistry.Clear();
            Time.ResetClock();
            Resources.ClearCache();
            RemoteSettings.ResetState();
            SceneManagement.SceneManager.ResetState();
            PlayerPrefs.ResetState();
            Application.ResetState();
            GUIUtility.systemCopyBuffer = "";
            QuitRequested = false;
            LastOpenedUrl = null;
        }

        /// <summary>Raises OnApplicationPause(paused) on every live behaviour.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed) Lifecycle.Send(mb, "OnApplicationPause", new object[] { paused });
            }
        }

        /// <summary>Raises OnApplicationQuit on every live behaviour and marks QuitRequested.</summary>
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed) Lifecycle.Send(mb, "OnApplicationQuit");
            }
            Application.RaiseQuitting();
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) s_TimedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else s_Destroys.Add(obj);
        }

        static void Run(Action a)
        {
            try
            {
                a();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (!c.m_Done && c.Ready(s_EndOfFramePhase)) c.Advance();
            }
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke inv in s_Invokes.ToArray())
            {
                if (inv.due > Time.time || !s_Invokes.Contains(inv)) continue;
                if (inv.owner.m_Destroyed)
                {
                    s_Invokes.Remove(inv);
                    continue;
                }
                if (inv.repeat > 0f) inv.due += inv.repeat;
                else s_Invokes.Remove(inv);
                Lifecycle.Send(inv.owner, inv.method);
            }
        }

        internal static bool EndOfFramePhase { get { return s_EndOfFramePhase; } }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Unity gives the time of the latest fixed step here, but this stub returns the same value
        /// as time.
        /// </summary>
        public static float fixedTime { get { return time; } }
        /// <summary>
        /// Unity smooths this value over recent frames, but this stub returns the raw deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        /// <summary>In the stand-in, the unscaled time that the loop's steps added up to.</summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }

        static float s_LevelLoadTime;

        internal static void Advance(float dt)
        {
            if (dt < 0f) dt = 0f;
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // Unity caps deltaTime at maximumDeltaTime, but no cap is applied here, so a 1 s step
            // gives deltaTime 1 even though maximumDeltaTime stays at 0.3333333.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void MarkLevelLoad() { s_LevelLoadTime = time; }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = s_LevelLoadTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Unity resumes a coroutine that yields this after the next physics step. Here Ready treats it
    /// like a plain yield, so the coroutine resumes on the next frame.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_Until) return true;
                m_Until = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        Action<AsyncOperation> m_Completed;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone) value(this);
                else m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            progress = 1f;
            m_Completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal string m_MethodName;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        int m_YieldFrame;
        float m_Until;
        bool m_EndOfFrame;
        object m_WaitOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal bool Ready(bool endOfFramePhase)
        {
            if (m_EndOfFrame) return endOfFramePhase;
            if (endOfFramePhase) return false;
            if (m_WaitOn is WaitForSeconds) return Time.time >= m_Until;
            if (m_WaitOn is AsyncOperation op) return op.isDone;
            if (m_WaitOn is Coroutine co) return co.m_Done;
            return Time.frameCount > m_YieldFrame;
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        /// <summary>Runs the routine up to its next yield and records what it waits for.</summary>
        internal void Advance()
        {
            m_EndOfFrame = false;
            m_WaitOn = null;
            while (!m_Done)
            {
                if (m_Owner.m_Destroyed)
                {
                    Stop();
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Stop();
                    return;
                }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                m_YieldFrame = Time.frameCount;
                if (current is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds w)
                {
                    m_Until = Time.time + w.m_Seconds;
                }
                else if (current is WaitForEndOfFrame)
                {
                    m_EndOfFrame = true;
                }
                m_WaitOn = current;
                return;
            }
        }
    }
}
