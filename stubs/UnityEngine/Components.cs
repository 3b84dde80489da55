// Stand-in for the Unity engine's built-in components that hold state only (no rendering, no sound
// output): Camera, Canvas, CanvasGroup, Animator, Animation, AudioSource, AudioListener, and
// RectTransformUtility.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        static Camera s_Main;

        /// <summary>The first enabled camera; one is made on first use if the scene has none.</summary>
        public static Camera main
        {
            get
            {
                if (s_Main == null || !s_Main.isActiveAndEnabled)
                {
                    s_Main = FindObjectOfType<Camera>();
                    if (s_Main == null)
                    {
                        GameObject go = new GameObject("Main Camera");
                        go.tag = "MainCamera";
                        DontDestroyOnLoad(go);
                        s_Main = go.AddComponent<Camera>();
                    }
                }
                return s_Main;
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Screen and world coordinates are the same in the stand-in.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ViewportToScreenPoint(p); }
        public Vector3 WorldToViewportPoint(Vector3 p) { return ScreenToViewportPoint(p); }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public bool pixelPerfect { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;

        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    if (t.GetComponent<Canvas>() != null) return false;
                }
                return true;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_Length;
        internal float m_NormalizedTime;

        public bool IsName(string name) { return m_Name == name; }
        public bool IsTag(string tag) { return false; }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public bool loop { get { return false; } }
        public float speed { get { return 1f; } }
        public int shortNameHash { get { return Animator.StringToHash(m_Name ?? ""); } }
        public int fullPathHash { get { return shortNameHash; } }
    }

    /// <summary>Keeps parameters and the last state name asked for (by Play or SetTrigger); states
    /// take no time, so the state is reached at once.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        string m_State = "";

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public bool isInitialized { get { return true; } }

        public static int StringToHash(string name) { return name.GetHashCode(); }

        /// <summary>Stand-in only: the animation events at the end of the clips a trigger plays, as a
        /// view file gives them ("Open=OnOpenDone;Close=OnCloseDone"); each is sent to the animator's
        /// object and its parent on the next frame, as the clip (taking no time) ends.</summary>
        public string endEvents { get; set; }

        public void SetTrigger(string name)
        {
            m_Params[name] = true;
            m_State = name;
            foreach (string pair in (endEvents ?? "").Split(';'))
            {
                string[] kv = pair.Split('=');
                if (kv.Length != 2 || kv[0].Trim() != name) continue;
                string method = kv[1].Trim();
                EngineLoop.NextFrame(() =>
                {
                    if (this == null) return;
                    gameObject.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
                    if (transform.parent != null) transform.parent.gameObject.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
                });
            }
        }

        public void ResetTrigger(string name) { m_Params.Remove(name); }
        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public bool GetBool(string name) { return m_Params.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { m_Params[name] = value; }
        public int GetInteger(string name) { return m_Params.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public float GetFloat(string name) { return m_Params.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void Play(string stateName) { m_State = stateName; }
        public void Play(string stateName, int layer) { m_State = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { m_State = stateName; }
        public void Rebind() { m_Params.Clear(); }
        public void Update(float deltaTime) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = m_State, m_Length = 0f, m_NormalizedTime = 1f };
        }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    /// <summary>Legacy animation: plays for the clip's length (0 for a blank clip).</summary>
    public class Animation : Behaviour
    {
        float m_PlayStart = -1f;
        AnimationClip m_Playing;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public bool isPlaying
        {
            get
            {
                if (m_PlayStart < 0f || m_Playing == null) return false;
                return m_Playing.wrapMode == WrapMode.Loop || Time.time - m_PlayStart < m_Playing.length;
            }
        }

        public bool Play()
        {
            return Play(clip);
        }

        public bool Play(string animation)
        {
            return Play(clip != null && (clip.name == animation || string.IsNullOrEmpty(animation)) ? clip : new AnimationClip { name = animation });
        }

        bool Play(AnimationClip c)
        {
            if (c == null) return false;
            m_Playing = c;
            m_PlayStart = Time.time;
            return true;
        }

        public void Stop() { m_PlayStart = -1f; }
        public void Stop(string name) { Stop(); }
        public bool IsPlaying(string name) { return isPlaying && m_Playing.name == name; }
        public void Rewind() { if (m_PlayStart >= 0f) m_PlayStart = Time.time; }
        public void Sample() { }
    }

    public class AudioSource : Behaviour
    {
        float m_PlayStart = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get { return m_PlayStart < 0f ? 0f : Time.time - m_PlayStart; } set { } }

        public bool isPlaying
        {
            get
            {
                if (m_PlayStart < 0f || clip == null) return false;
                return loop || Time.time - m_PlayStart < clip.length;
            }
        }

        public void Play() { m_PlayStart = Time.time; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { m_PlayStart = Time.time + delay; }
        public void Stop() { m_PlayStart = -1f; }
        public void Pause() { m_PlayStart = -1f; }
        public void UnPause() { }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return rect.rect.Contains(screenPoint - (Vector2)rect.position);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return RectangleContainsScreenPoint(rect, screenPoint);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return worldPoint; }
    }
}
