using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

namespace Norvelia.Core.Client.Utilities
{
    /// <summary>
    /// Runs work on the frame loop (the main thread): callbacks handed over from other threads
    /// (web op answers), per-frame loops and delayed calls. Once Norvelia.Manager.Init has made the
    /// SDK's manager object, its Update pumps the queue; before that (IPv6Detection runs at load,
    /// the game uses ExecuteDelayed without the SDK) a hidden runner object does, created on first
    /// use from the main thread.
    /// </summary>
    public static class ThreadedDelegate
    {
        static readonly ConcurrentQueue<Action> queued = new ConcurrentQueue<Action>();
        static readonly List<Func<bool>> loops = new List<Func<bool>>();
        static readonly List<KeyValuePair<float, Action>> delayed = new List<KeyValuePair<float, Action>>();
        static Runner runner;

        /// <summary>
        /// Calls f once per frame, starting next frame, for as long as it returns true.
        /// </summary>
        public static void ExecuteUpdateLoop(Func<bool> f)
        {
            if (f == null) return;
            EnsureRunner();
            loops.Add(f);
        }

        /// <summary>
        /// Calls a once, on the first frame at least seconds (scaled game time) from now.
        /// </summary>
        public static void ExecuteDelayed(float seconds, Action a)
        {
            if (a == null) return;
            EnsureRunner();
            delayed.Add(new KeyValuePair<float, Action>(Time.time + seconds, a));
        }

        /// <summary>
        /// Queues a to run on the next frame. Safe to call from any thread.
        /// </summary>
        public static void ExecuteOnMainThread(Action a)
        {
            if (a == null) return;
            queued.Enqueue(a);
        }

        /// <summary>
        /// Makes sure something pumps the queue. Call from the main thread before handing work to
        /// another thread that will come back through ExecuteOnMainThread.
        /// </summary>
        public static void EnsureRunner()
        {
            if (runner != null) return;
            GameObject go = new GameObject("Norvelia.ThreadedDelegate");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }

        /// <summary>
        /// Runs this frame's work: queued callbacks, then loops, then delayed calls that are due.
        /// Work added while pumping runs next frame. A throwing callback is logged and skipped.
        /// </summary>
        public static void Pump()
        {
            int count = queued.Count;
            Action action;
            while (count-- > 0 && queued.TryDequeue(out action))
                Run(action);

            if (loops.Count > 0)
            {
                Func<bool>[] current = loops.ToArray();
                foreach (Func<bool> loop in current)
                {
                    bool again = false;
                    try { again = loop(); }
                    catch (Exception e) { Debug.LogException(e); }
                    if (!again) loops.Remove(loop);
                }
            }

            if (delayed.Count > 0)
            {
                float now = Time.time;
                List<KeyValuePair<float, Action>> due = delayed.FindAll(d => d.Key <= now);
                foreach (KeyValuePair<float, Action> d in due)
                {
                    delayed.Remove(d);
                    Run(d.Value);
                }
            }
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>
        /// The hidden pump used while the SDK's manager object does not exist.
        /// </summary>
        internal sealed class Runner : MonoBehaviour
        {
            void Update()
            {
                if (Norvelia.Core.Client.Modules.Manager.instance != null) return;
                Pump();
            }
        }
    }
}
