// Stand-in for the Unity engine's frame loop and scene loading (UnityEngine), with the few calls
// its host makes: register a scene builder, load a scene, press a key, run frames at a fixed step.
// Every line a player would see or hear is printed and kept in Engine.log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        /// <summary>The fixed step of one frame: 30 frames a second.</summary>
        public const float step = 1f / 30f;
        public static readonly List<string> log = new List<string>();
        public static string activeScene { get; private set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static string pendingScene;
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static int frame;
        private static double time;

        private class Routine {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int since;
            public double until;
            public bool endOfFrame;
        }

        /// <summary>The host's builder that makes the objects of the named scene.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Queues a key press; it is down during the next frame.</summary>
        public static void Press(KeyCode key) => Input.queued.Add(key);

        /// <summary>Destroys every object and makes the named scene's objects.</summary>
        public static void Load(string name) {
            pendingScene = null;
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) {
                Remove(go);
            }
            doomed.Clear();
            routines.Clear();
            activeScene = name;
            Say("Loaded scene " + name);
            scenes[name]();
        }

        public static void Run(float seconds) {
            for (var i = Math.Round(seconds / step); i > 0; i--) {
                Frame();
            }
        }

        public static void Frame() {
            frame++;
            (Input.pressed, Input.queued) = (Input.queued, Input.pressed);
            Input.queued.Clear();
            Time.deltaTime = step * Time.timeScale;
            time += Time.deltaTime;

            var behaviours = Live();
            foreach (var b in behaviours.Where(b => b.live && !b.started)) {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.live)) {
                Send(b, "Update");
            }
            Resume(false);
            behaviours = Live();
            foreach (var b in behaviours.Where(b => b.live)) {
                Send(b, "LateUpdate");
            }
            foreach (var b in behaviours.Where(b => b.live)) {
                Send(b, "OnRenderImage", new RenderTexture(), new RenderTexture());
            }
            Resume(true);
            foreach (var o in doomed.ToList()) {
                if (o is GameObject go && !go.destroyed) {
                    Say(go.name + ": gone");
                    Remove(go);
                }
            }
            doomed.Clear();
            if (pendingScene != null) {
                Load(pendingScene);
            }
        }

        private static List<MonoBehaviour> Live() => objects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.live).ToList();

        private static void Remove(GameObject go) {
            go.transform.parent?.children.Remove(go.transform);
            foreach (var g in go.Tree()) {
                g.destroyed = true;
                foreach (var c in g.components) {
                    c.destroyed = true;
                }
            }
            Refresh(go);
            objects.RemoveAll(o => o.destroyed);
        }

        /// <summary>Sends OnEnable or OnDisable to each behaviour whose activity in the hierarchy changed.</summary>
        internal static void Refresh(GameObject root) {
            foreach (var b in root.Tree().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()) {
                var now = !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
                if (now != b.live) {
                    b.live = now;
                    if (!now) {
                        routines.RemoveAll(r => ReferenceEquals(r.owner, b));
                    }
                    Send(b, now ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) => Advance(new Routine { owner = owner, body = body });

        private static void Advance(Routine r) {
            bool more;
            try {
                more = r.body.MoveNext();
            } catch (Exception e) {
                Say(e.ToString());
                more = false;
            }
            routines.Remove(r);
            if (more) {
                r.since = frame;
                r.endOfFrame = r.body.Current is WaitForEndOfFrame;
                r.until = time + ((r.body.Current as WaitForSeconds)?.seconds ?? 0f);
                routines.Add(r);
            }
        }

        /// <summary>Resumes the coroutines waiting on the end of the frame, or else on null or a time that has run out.</summary>
        private static void Resume(bool endOfFrame) {
            foreach (var r in routines.ToList()) {
                if (routines.Contains(r) && r.endOfFrame == endOfFrame && (endOfFrame || r.since < frame && time >= r.until - 1e-6)) {
                    Advance(r);
                }
            }
        }

        /// <summary>Finds the message by name, the most derived declaration first, private ones included.</summary>
        private static void Send(MonoBehaviour b, string message, params object[] args) {
            if (!messages.TryGetValue((b.GetType(), message), out var method)) {
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                messages[(b.GetType(), message)] = method;
            }
            try {
                method?.Invoke(b, args);
            } catch (TargetInvocationException e) {
                Say(e.InnerException.ToString());
            }
        }

        internal static void Say(string line) {
            log.Add(line);
            Console.WriteLine(line);
        }
    }
}
