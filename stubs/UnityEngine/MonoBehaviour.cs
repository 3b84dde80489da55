// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke) and the lifecycle messages
// (Awake, OnEnable, Start, OnDisable, OnDestroy ...) found by reflection like the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableSent;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            m_Coroutines.Add(c);
            EngineLoop.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Lifecycle.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) throw new MissingMethodException(GetType().Name, methodName);
            IEnumerator e = m.Invoke(this, value == null ? null : new[] { value }) as IEnumerator;
            if (e == null) return null;
            Coroutine c = StartCoroutine(e);
            if (c != null) c.m_MethodName = methodName;
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.m_Root == routine) c.Stop();
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this) routine.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.m_MethodName == methodName) c.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.s_Invokes.Add(new EngineLoop.PendingInvoke { owner = this, method = methodName, due = Time.time + time, repeat = -1f });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // Unity throws when repeatRate is zero or below a tiny positive minimum; this stub
            // queues any rate, zero or negative included, without a check.
            EngineLoop.s_Invokes.Add(new EngineLoop.PendingInvoke { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke()
        {
            EngineLoop.s_Invokes.RemoveAll(i => i.owner == (object)this);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.s_Invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
        }

        public bool IsInvoking()
        {
            return EngineLoop.s_Invokes.Exists(i => i.owner == (object)this);
        }

        public bool IsInvoking(string methodName)
        {
            return EngineLoop.s_Invokes.Exists(i => i.owner == (object)this && i.method == methodName);
        }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>Sends the engine's messages and runs activation, deactivation and destruction.</summary>
    internal static class Lifecycle
    {
        internal static int s_Suspend;
        internal static int s_AssetBuild;
        static readonly Dictionary<(Type, string, int, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, int, Type), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            return FindMethod(type, name, argCount, null);
        }

        /// <summary>The most derived method of that name taking argCount parameters; with one
        /// argument, the overload whose parameter accepts argType (null: any reference type).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount, Type argType)
        {
            var key = (type, name, argCount, argType);
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != argCount) continue;
                    if (argCount == 1 && argType != null && !ps[0].ParameterType.IsAssignableFrom(argType)) continue;
                    if (argCount == 1 && argType == null && ps[0].ParameterType.IsValueType) continue;
                    found = m;
                    break;
                }
                if (found != null) break;
            }
            s_Methods[key] = found;
            return found;
        }

        internal static bool HasMessage(MonoBehaviour mb, string name)
        {
            return FindMethod(mb.GetType(), name, 0) != null;
        }

        /// <summary>Calls a message if the behaviour has it; an IEnumerator result is started as a
        /// coroutine; an exception is logged like the engine does.</summary>
        internal static bool Send(MonoBehaviour mb, string name, object[] args = null)
        {
            MethodInfo m = args == null || args.Length != 1 ? FindMethod(mb.GetType(), name, args == null ? 0 : args.Length)
                : FindMethod(mb.GetType(), name, 1, args[0]?.GetType());
            if (m == null && args != null && args.Length == 1)
            {
                m = FindMethod(mb.GetType(), name, 0);
                args = null;
            }
            if (m == null) return false;
            try
            {
                object r = m.Invoke(mb, args);
                if (r is IEnumerator e && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
            return true;
        }

        /// <summary>A component on an active object: Awake, then OnEnable if enabled.</summary>
        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                EngineLoop.s_Behaviours.Add(mb);
                Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableSent && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnableSent = true;
                Send(mb, "OnEnable");
            }
        }

        /// <summary>The object became active in the hierarchy: Awake/OnEnable down the tree.</summary>
        internal static void Activate(GameObject go)
        {
            if (s_Suspend > 0 || go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Awaken(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
            }
        }

        /// <summary>The object stopped being active in the hierarchy: OnDisable down the tree and its
        /// coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.m_OnEnableSent)
                    {
                        mb.m_OnEnableSent = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.gameObject == null || !mb.gameObject.activeInHierarchy || s_Suspend > 0) return;
            if (mb.m_Enabled)
            {
                Awaken(mb);
            }
            else if (mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.SetParentRaw(null);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                if (c.gameObject != null) c.gameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
            go.m_Destroyed = true;
            GameObject.s_Live.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                mb.CancelInvoke();
                if (mb.m_OnEnableSent)
                {
                    mb.m_OnEnableSent = false;
                    Send(mb, "OnDisable");
                }
                if (mb.m_Awoken) Send(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
        }
    }
}
