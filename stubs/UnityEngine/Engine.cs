// Stand-in for the Unity engine: the host's part, not Unity API. It steps frames (fixed steps, Start, Update,
// coroutines, LateUpdate, OnGUI, end-of-frame destroys and scene loads), builds the scenes that the host
// registered, takes the host's input and clears everything between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<string> sceneNames = new List<string>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Invocation> invocations = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static readonly List<Event> guiEvents = new List<Event>();
        private static string pendingScene;
        private static int deferDepth;
        private static float fixedTime;

        /// <summary>Length of one frame in seconds (1/60 unless the host sets another).</summary>
        public static float frameTime = 1f / 60f;

        /// <summary>True once the game has called Application.Quit.</summary>
        public static bool quitRequested { get; internal set; }

        #region Host

        /// <summary>Registers the builder that creates the objects of a scene when it loads.</summary>
        public static void RegisterScene(string name, Action builder)
        {
            if (!scenes.ContainsKey(name))
                sceneNames.Add(name);
            scenes[name] = builder;
        }

        /// <summary>Creates objects as a scene holds them: Awake and OnEnable come after the builder has set them up.</summary>
        public static void Build(Action builder)
        {
            using (Defer())
                builder();
        }

        /// <summary>Marks an object as a prefab: kept out of the scene, it only serves Instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.asset = true;
            return go;
        }

        public static void Press(KeyCode key)
        {
            Input.keys.Add(key);
            Input.keysDown.Add(key);
            guiEvents.Add(new Event { type = EventType.KeyDown, keyCode = key });
        }

        public static void Release(KeyCode key)
        {
            Input.keys.Remove(key);
            Input.keysUp.Add(key);
            guiEvents.Add(new Event { type = EventType.KeyUp, keyCode = key });
        }

        public static void PressButton(string name)
        {
            Input.buttons.Add(name);
            Input.buttonsDown.Add(name);
        }

        public static void ReleaseButton(string name)
        {
            Input.buttons.Remove(name);
            Input.buttonsUp.Add(name);
        }

        public static void SetAxis(string name, float value)
        {
            Input.axes[name] = value;
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.touchList = touches;
        }

        /// <summary>Clicks the IMGUI button with this label in the next OnGUI pass.</summary>
        public static void ClickGUI(string label)
        {
            guiEvents.Add(new Event { type = EventType.MouseUp, buttonText = label });
        }

        /// <summary>Steps the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                StepFrame();
        }

        /// <summary>Steps frames until the given game time in seconds has passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - 1e-5f)
                StepFrame();
        }

        /// <summary>Clears every object, scene, save, input and the time.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            routines.Clear();
            invocations.Clear();
            destroys.Clear();
            scenes.Clear();
            sceneNames.Clear();
            guiEvents.Clear();
            pendingScene = null;
            deferDepth = 0;
            fixedTime = 0f;
            frameTime = 1f / 60f;
            quitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Application.loadedLevelName = "";
            Application.loadedLevel = 0;
            Screen.Reset();
            Cursor.visible = true;
            Physics2D.Clear();
            EventSystems.EventSystem.current = null;
        }

        #endregion

        #region Frame

        private static void StepFrame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = frameTime;
            Time.unscaledTime += frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            StartPending();
            float frameDelta = Time.deltaTime;
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f && Time.timeScale > 0f)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Resume(Wait.FixedUpdate);
            }
            Time.deltaTime = frameDelta;

            StartPending();
            Broadcast("Update");
            Resume(Wait.Frame);
            RunInvocations();
            Broadcast("LateUpdate");
            RunGUI();
            Resume(Wait.EndOfFrame);

            foreach (var d in destroys.Where(d => d.Value <= Time.time + 1e-5f).ToList())
            {
                destroys.Remove(d);
                if (Object.IsAlive(d.Key))
                    DestroyNow(d.Key);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
            Input.EndFrame();
        }

        private static IEnumerable<MonoBehaviour> Running()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).isActiveAndEnabled && c.awoken)
                            yield return (MonoBehaviour)c;
        }

        private static void StartPending()
        {
            foreach (MonoBehaviour m in Running())
                if (!m.started && m.isActiveAndEnabled)
                {
                    m.started = true;
                    Message(m, "Start", null);
                }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour m in Running())
                if (m.started && m.isActiveAndEnabled)
                    Message(m, message, null);
        }

        private static void RunGUI()
        {
            var events = guiEvents.ToList();
            guiEvents.Clear();
            // OnGUI runs once for each queued key or click event and then once for Repaint; unlike
            // Unity, no Layout event is sent before them.
            events.Add(new Event { type = EventType.Repaint });
            foreach (Event e in events)
            {
                Event.current = e;
                foreach (MonoBehaviour m in Running())
                    if (m.started && m.isActiveAndEnabled)
                        Message(m, "OnGUI", null);
            }
            Event.current = null;
        }

        #endregion

        #region Scenes

        internal static void LoadLevel(string name)
        {
            pendingScene = name;
        }

        private static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.persistent && !go.asset && Object.IsAlive(go))
                    DestroyNow(go);
            Application.loadedLevelName = name;
            // The index is the scene's place in registration order, where Unity gives its index in
            // the build settings.
            Application.loadedLevel = sceneNames.IndexOf(name);
            Build(scenes[name]);
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour && Object.IsAlive(c))
                            Message(c, "OnLevelWasLoaded", Application.loadedLevel);
        }

        #endregion

        #region Life cycle

        private sealed class DeferScope : IDisposable
        {
            public void Dispose()
            {
                if (--deferDepth > 0)
                    return;
                foreach (GameObject go in objects.ToArray())
                    if (go.activeInHierarchy)
                        foreach (Component c in go.components.ToArray())
                            Wake(c);
            }
        }

        internal static IDisposable Defer()
        {
            deferDepth++;
            return new DeferScope();
        }

        internal static void Awaken(Component c)
        {
            if (deferDepth == 0 && c.owner.activeInHierarchy)
                Wake(c);
        }

        private static void Wake(Component c)
        {
            if (!Object.IsAlive(c) || !c.owner.activeInHierarchy)
                return;
            if (!c.awoken)
            {
                c.awoken = true;
                Message(c, "Awake", null);
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !c.enabledCalled && Object.IsAlive(c) && c.owner.activeInHierarchy)
            {
                c.enabledCalled = true;
                Message(c, "OnEnable", null);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (deferDepth > 0)
                return;
            foreach (Transform t in go.transform.Walk().ToList())
                if (t.gameObject.activeInHierarchy)
                    foreach (Component c in t.gameObject.components.ToArray())
                        Wake(c);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c.enabledCalled)
                {
                    c.enabledCalled = false;
                    Message(c, "OnDisable", null);
                }
            routines.RemoveAll(r => r.owner.gameObject == go);
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            destroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go == null)
            {
                var c = (Component)obj;
                DestroyComponent(c);
                c.owner.components.Remove(c);
                return;
            }
            foreach (Transform t in go.transform.Walk().ToList())
            {
                foreach (Component c in t.gameObject.components.ToArray())
                    DestroyComponent(c);
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
            }
            if (go.transform.parent != null)
                go.transform.parent.children.Remove(go.transform);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.enabledCalled)
            {
                c.enabledCalled = false;
                Message(c, "OnDisable", null);
            }
            if (c.awoken)
                Message(c, "OnDestroy", null);
            c.destroyed = true;
            routines.RemoveAll(r => r.owner == c);
            invocations.RemoveAll(i => i.owner == c);
        }

        #endregion

        #region Messages

        private static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a message by name as Unity does; an exception is logged and the frame goes on.</summary>
        internal static bool Message(Component c, string name, object arg)
        {
            if (!(c is MonoBehaviour))
                return false;
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null)
                return false;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                IEnumerator routine = result as IEnumerator;
                if (routine != null)
                    StartCoroutine((MonoBehaviour)c, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return true;
        }

        #endregion

        #region Coroutines and Invoke

        private enum Wait
        {
            Frame,
            FixedUpdate,
            EndOfFrame,
            Seconds,
            Coroutine
        }

        private sealed class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Coroutine handle = new Coroutine();
            public Wait wait;
            public float until;
            public Coroutine waitFor;
            public int frame;
        }

        private sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time, repeat;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                r.handle.done = true;
                return r.handle;
            }
            r.stack.Push(body);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine handle)
        {
            foreach (Routine r in routines.Where(r => r.owner == owner && (handle == null || r.handle == handle)).ToList())
            {
                r.handle.done = true;
                routines.Remove(r);
            }
        }

        private static void Advance(Routine r)
        {
            r.frame = Time.frameCount;
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    more = false;
                    r.stack.Clear();
                    break;
                }
                if (!more)
                {
                    r.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    r.stack.Push((IEnumerator)y);
                    continue;
                }
                r.wait = y is WaitForSeconds ? Wait.Seconds : y is WaitForFixedUpdate ? Wait.FixedUpdate
                    : y is WaitForEndOfFrame ? Wait.EndOfFrame : y is Coroutine ? Wait.Coroutine : Wait.Frame;
                if (y is WaitForSeconds)
                    r.until = Time.time + ((WaitForSeconds)y).seconds;
                r.waitFor = y as Coroutine;
                return;
            }
            r.handle.done = true;
            routines.Remove(r);
        }

        private static void Resume(Wait phase)
        {
            foreach (Routine r in routines.ToList())
            {
                // A routine that last advanced in this frame waits for a later frame in every
                // phase but the fixed one, so unlike Unity a coroutine yielding WaitForEndOfFrame
                // in the frame it ran resumes at the end of the next frame, not this one.
                if (!routines.Contains(r) || r.frame == Time.frameCount && phase != Wait.FixedUpdate)
                    continue;
                if (!Object.IsAlive(r.owner) || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                    continue;
                }
                bool ready = phase == Wait.FixedUpdate ? r.wait == Wait.FixedUpdate
                    : phase == Wait.EndOfFrame ? r.wait == Wait.EndOfFrame
                    : r.wait == Wait.Frame || (r.wait == Wait.Seconds && Time.time >= r.until - 1e-5f)
                      || (r.wait == Wait.Coroutine && r.waitFor.done);
                if (ready)
                    Advance(r);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invocations.Any(i => i.owner == owner && i.method == method);
        }

        private static void RunInvocations()
        {
            foreach (Invocation i in invocations.ToList())
            {
                if (!invocations.Contains(i) || Time.time < i.time - 1e-5f)
                    continue;
                if (i.repeat >= 0f)
                    i.time += i.repeat;
                else
                    invocations.Remove(i);
                if (Object.IsAlive(i.owner) && i.owner.gameObject.activeInHierarchy)
                    Message(i.owner, i.method, null);
            }
        }

        #endregion
    }
}
