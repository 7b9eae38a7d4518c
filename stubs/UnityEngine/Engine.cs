// Stand-in for the Unity engine: the frame loop (host part, for example/ and tests/ only), Time,
// Input, KeyCode and Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();

        // One frame: Start for the behaviours that have not started, then FixedUpdate, Update and
        // the coroutines begun before this frame, then the destroys of the frame.
        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Graphics.calls.Clear();
            var live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            var running = coroutines.ToArray();
            foreach (var b in live)
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    b.Send("Start");
                }
            // Only FixedUpdate and Update are sent, each once per frame. Unity also sends
            // LateUpdate after Update and runs FixedUpdate once for every fixed step that fits in
            // the frame.
            foreach (var message in new[] { "FixedUpdate", "Update" })
                foreach (var b in live)
                    if (b.started && b.isActiveAndEnabled) b.Send(message);
            foreach (var c in running)
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            EndOfFrame();
        }

        public static void Frames(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f; t += Time.deltaTime) Frame();
        }

        static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (o is GameObject go) DestroyGameObject(go);
                else if (o is Component c && !c.destroyed) DestroyComponent(c);
                else o.destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var b in go.Behaviours().Where(b => b.isActiveAndEnabled).ToList()) b.Send("OnDisable");
            Erase(go);
            go.transform.SetParent(null, false);
        }

        static void Erase(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) Erase(child.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b && b.awoken) b.Send("OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.isActiveAndEnabled) b.Send("OnDisable");
                if (b.awoken) b.Send("OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        // Sends OnApplicationQuit to every live behaviour, as Unity does when the player quits.
        public static void Quit()
        {
            foreach (var b in objects.ToArray().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                b.Send("OnApplicationQuit");
        }

        // Drops every object, coroutine, held key and recorded draw; time starts again at 0.
        public static void Clear()
        {
            foreach (var go in objects.ToArray())
            {
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            Input.held.Clear();
            Input.downAt.Clear();
            Graphics.calls.Clear();
            Physics.ignored.Clear();
            Time.time = 0;
            Time.frameCount = 0;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// In this stub every frame lasts exactly 0.02 s; Unity's deltaTime is the measured length
        /// of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static Dictionary<KeyCode, int> downAt = new Dictionary<KeyCode, int>();

        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => downAt.TryGetValue(k, out int f) && f == Time.frameCount;

        // Host part: holds or releases a key; a key taken down counts as pressed in the next frame.
        public static void SetKey(KeyCode k, bool down)
        {
            if (down && held.Add(k)) downAt[k] = Time.frameCount + 1;
            if (!down) held.Remove(k);
        }
    }

    public static class Application
    {
        // The player's own folder: persistent/ beside the program, made when first asked for.
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "persistent")).FullName;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub; Unity reports the actual screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>
    /// Only these key codes exist in this stub; Unity's KeyCode has many more, and parsing any
    /// other key name fails here.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
