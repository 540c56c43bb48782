// Stand-in for the Unity engine, which does not run here: a plain replacement with only the members
// that the game's scripts and the example call. Behaviours, coroutines and the host's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set { _enabled = value; (this as MonoBehaviour)?.Refresh(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
        }

        public void StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Engine.Methods).Invoke(this, null));

        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(c => c.routine == routine);

        // Awake once the object is active; OnEnable and OnDisable as it goes on and off. Coroutines end
        // when the object is deactivated.
        internal void Refresh()
        {
            if (!Engine.playing || destroyed || !gameObject.InScene) return;
            bool active = gameObject.activeInHierarchy;
            if (active && !awoken)
            {
                awoken = true;
                Engine.Call(this, "Awake");
            }
            if (!active) Engine.coroutines.RemoveAll(c => c.owner == this);
            if (live == (active && enabled)) return;
            live = !live;
            Engine.Call(this, live ? "OnEnable" : "OnDisable");
        }

        internal override void Destroyed()
        {
            base.Destroyed();
            live = false;
            Engine.coroutines.RemoveAll(c => c.owner == this);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resume;

        internal void Step()
        {
            bool more = false;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Console.WriteLine(e); }
            if (more) resume = Engine.clock + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
            else Engine.coroutines.Remove(this);
        }
    }

    /// <summary>
    /// The host's part, not Unity's API: the player loop that the example and the tests call a frame at a time.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        internal const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool playing;
        internal static double clock;

        // An object that stands for a prefab: it runs nothing until it is instantiated.
        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        // Empties the scene before another is built.
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            Object.pending.Clear();
            playing = false;
            clock = Time.time = 0;
            SceneManagement.SceneManager.requested = -1;
            Input.Hold();
        }

        // Sets the scene going: every Awake and OnEnable runs before any Start.
        public static void Play()
        {
            playing = true;
            foreach (GameObject obj in objects.ToArray()) obj.Refresh();
        }

        public static void Step(params string[] keys)
        {
            Input.Hold(keys);
            Time.deltaTime = FrameTime;
            Time.time = (float)(clock += FrameTime);
            MonoBehaviour[] behaviours = objects.Where(obj => obj.InScene).SelectMany(obj => obj.components.OfType<MonoBehaviour>()).ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour.live && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour.live) Call(behaviour, "Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (coroutines.Contains(coroutine) && clock >= coroutine.resume) coroutine.Step();
            Object.DestroyPending();
        }

        public static void Run(float seconds)
        {
            for (int frames = (int)Math.Round(seconds / FrameTime); frames > 0; frames--) Step();
        }

        // An exception is written out and the frame goes on, as in Unity.
        internal static void Call(MonoBehaviour behaviour, string method)
        {
            try { behaviour.GetType().GetMethod(method, Methods, Type.EmptyTypes)?.Invoke(behaviour, null); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        }
    }
}
