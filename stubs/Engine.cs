// Stand-in for the Unity engine's player loop, with Time, Input, Screen, Application and Debug.
// The host (the example) builds the scene and calls Engine.Frame once a frame; Unity itself
// can't run here.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static List<Object> s_Destroys = new List<Object>();
        private static Dictionary<string, MethodInfo> s_Messages = new Dictionary<string, MethodInfo>();
        private static float s_FixedTime;

        public static bool Running { get; internal set; }
        public static int FrameCount { get; private set; }

        /// <summary>Drops the scene and the engine's state, as a new start of the player does.</summary>
        public static void Reset()
        {
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            Time.time = s_FixedTime = 0;
            FrameCount = 0;
            Input.mouseDown = false;
            Input.keyUp = KeyCode.None;
            PlayerPrefs.Reload();
            Lean.LeanTouch.Reset();
            UnityEngine.Purchasing.UnityPurchasing.PayForTests = false;
            UnityEngine.Advertisements.Advertisement.ResultForTests = UnityEngine.Advertisements.ShowResult.Finished;
            UnityEngine.Advertisements.Advertisement.ReadyForTests = true;
            Running = true;
        }

        public static List<GameObject> Roots()
        {
            return s_Objects.FindAll(o => o.transform.parent == null);
        }

        /// <summary>One frame: Awake, Start, FixedUpdate, Update, coroutines, end of frame, destroys.</summary>
        public static void Frame(float deltaTime)
        {
            FrameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<Behaviour> pending;
            // Awake waits for the next Frame here. Unity calls Awake as soon as a component is
            // added to an active object.
            while ((pending = Live(b => !b.m_Awoken)).Count > 0)
            {
                foreach (Behaviour b in pending)
                {
                    b.m_Awoken = true;
                    Send(b, "Awake");
                }
            }
            foreach (Behaviour b in Live(b => b.enabled && !b.m_Started))
            {
                b.m_Started = true;
                Send(b, "Start");
            }
            while (s_FixedTime + Time.fixedDeltaTime <= Time.time)
            {
                s_FixedTime += Time.fixedDeltaTime;
                SendAll("FixedUpdate");
            }
            SendAll("Update");
            Resume(false);
            Resume(true);
            foreach (Object o in s_Destroys.ToArray())
            {
                Object.DestroyImmediate(o);
            }
            s_Destroys.Clear();
            Input.keyUp = KeyCode.None;
        }

        internal static void SendAll(string message)
        {
            foreach (Behaviour b in Live(b => b.enabled && b.m_Started))
            {
                Send(b, message);
            }
        }

        private static List<Behaviour> Live(Predicate<Behaviour> which)
        {
            List<Behaviour> result = new List<Behaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Behaviour b in go.GetComponents<Behaviour>())
                    {
                        if (which(b))
                        {
                            result.Add(b);
                        }
                    }
                }
            }
            return result;
        }

        private static void Send(Behaviour b, string message)
        {
            if (b.m_Destroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            string key = b.GetType().FullName + "." + message;
            MethodInfo m;
            if (!s_Messages.TryGetValue(key, out m))
            {
                m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                s_Messages[key] = m;
            }
            if (m != null)
            {
                m.Invoke(b, null);
            }
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                }
                else if (endOfFrame ? co.m_Wait is WaitForEndOfFrame
                    : co.m_Wait is WaitForSeconds ? Time.time >= co.m_ResumeTime : co.m_Wait == null && FrameCount > co.m_Frame)
                {
                    co.Step();
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal string m_Name;
        internal bool m_Done;
        internal object m_Wait;
        internal int m_Frame;
        internal float m_ResumeTime;
        private System.Collections.IEnumerator m_Routine;

        internal Coroutine(MonoBehaviour owner, string name, System.Collections.IEnumerator routine)
        {
            m_Owner = owner;
            m_Name = name;
            m_Routine = routine;
        }

        internal void Step()
        {
            if (m_Done || !m_Routine.MoveNext())
            {
                m_Done = true;
                return;
            }
            m_Wait = m_Routine.Current;
            m_Frame = Engine.FrameCount;
            WaitForSeconds seconds = m_Wait as WaitForSeconds;
            if (seconds != null)
            {
                m_ResumeTime = Time.time + seconds.m_Seconds;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode { None, Escape }

    /// <summary>The host sets the mouse and the released key for each frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseDown;
        public static KeyCode keyUp;

        public static bool GetKeyUp(KeyCode key) { return key == keyUp; }
        /// <summary>
        /// Only button 0 can ever read pressed here, unlike Unity, which also reports buttons 1 and
        /// 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 768×1024 here. In Unity these values report the actual
        /// display.
        /// </summary>
        public static int width = 768;
        public static int height = 1024;
    }

    public enum RuntimePlatform { Android, IPhonePlayer, OSXPlayer, WSAPlayerX86, WSAPlayerARM, WSAPlayerX64 }

    public static class Application
    {
        public static string persistentDataPath = Environment.CurrentDirectory;
        /// <summary>
        /// These give fixed answers here. Unity reports whether the code runs in the editor and
        /// which platform it runs on.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>No browser here: the address is printed.</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.SendAll("OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.Running = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }
}
