// Stand-in for the Unity engine: the frame loop the host drives, and the messages it sends to behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public double due; public float rate; public int frame; }
        internal enum Phase { None, Fixed, Update, EndOfFrame }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, double time)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<Action> pendingLoads = new List<Action>();
        internal static Phase phase;
        internal static int stamp;
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

        // Exceptions thrown by behaviours' messages and coroutines: logged, as Unity does, and kept here for the host.
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool InFrame { get; private set; }

        // Makes Application.isPlaying true before the first frame; names the first scene.
        public static void Begin(string sceneName = null)
        {
            Application.isPlaying = true;
            if (sceneName != null) SceneManager.activeScene.name = sceneName;
        }

        public static void RunFrames(int count, float deltaTime = 1f / 60f) { for (int i = 0; i < count; i++) RunFrame(deltaTime); }

        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            Application.isPlaying = true;
            InFrame = true;
            try
            {
                Time.Advance(deltaTime);
                SceneManager.ProcessAsync();
                RunStarts();
                for (; Time.FixedStepDue(); Time.FixedStepDone()) // as many fixed steps as the frame's time holds
                {
                    phase = Phase.Fixed; stamp++;
                    Time.inFixedStep = true;
                    Broadcast("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                    Time.inFixedStep = false;
                    ResumeCoroutines();
                }
                phase = Phase.Update; stamp++;
                Broadcast("Update");
                Animator.Step(Time.deltaTime);
                ResumeCoroutines();
                RunInvokes();
                Broadcast("LateUpdate");
                phase = Phase.EndOfFrame; stamp++;
                ResumeCoroutines();
                phase = Phase.None;
                ProcessDestroys();
                var loads = pendingLoads.ToArray();
                pendingLoads.Clear();
                foreach (var load in loads) load();
            }
            finally { InFrame = false; phase = Phase.None; Time.inFixedStep = false; }
        }

        // Destroys every object and clears time, scenes, coroutines and loaded assets (between tests); the app quits, its folder stays.
        public static void Reset()
        {
            foreach (var g in objects.Where(g => g.transform.parentT == null).ToArray()) DestroyNow(g);
            Resources.Clear();
            Physics.all.Clear();
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroys.Clear(); pendingLoads.Clear();
            Exceptions.Clear();
            Time.Reset();
            SceneManager.Reset();
            Application.Reset();
            phase = Phase.None;
        }

        internal static void Register(GameObject g)
        {
            objects.Add(g);
            g.sceneData = SceneManager.activeScene;
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var mb in behaviours.ToArray())
                {
                    if (mb.started || mb.destroyed || !mb.awoken || !mb.isActiveAndEnabled) continue;
                    mb.started = any = true;
                    if (Send(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, message);
        }

        static MethodInfo[] Methods(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Any(b => b.GetBaseDefinition() == m.GetBaseDefinition())));
                methods[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        internal static object Send(Object target, string message)
        {
            var m = Methods(target.GetType(), message).FirstOrDefault(x => x.GetParameters().Length == 0);
            return m == null ? null : Call(target, m, null);
        }

        internal static bool SendWithValue(Object target, string message, object value)
        {
            var all = Methods(target.GetType(), message);
            var m = all.FirstOrDefault(x => x.GetParameters().Length == 1 && (value == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                ?? all.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null) return false;
            Call(target, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            return true;
        }

        static object Call(Object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return null;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && !mb.enabledCalled && mb.go.activeInHierarchy)
            {
                mb.enabledCalled = true;
                Send(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enabledCalled) return;
            mb.enabledCalled = false;
            Send(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.go == null || !mb.go.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else Disable(mb);
        }

        internal static void ActiveChanged(GameObject g, bool wasActive)
        {
            if (g.activeInHierarchy == wasActive) return;
            foreach (var node in g.Walk(true).ToArray())
            {
                if (node.destroyed) continue;
                foreach (var mb in node.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    if (!wasActive && node.activeInHierarchy) Wake(mb);
                    else if (wasActive && !node.activeInHierarchy)
                    {
                        Disable(mb);
                        mb.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj) || obj is Transform) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) { g.activeSelfField = false; ActiveChanged(g, true); }
                DestroyTree(g);
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
                if (obj is ScriptableObject) { Send(obj, "OnDisable"); Send(obj, "OnDestroy"); }
            }
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.components.ToArray()) DestroyComponent(c);
            foreach (var child in g.transform.children.ToArray()) DestroyTree(child.go);
            g.destroyed = true;
            objects.Remove(g);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.awoken) Send(mb, "OnDestroy");
                mb.StopAllCoroutines();
                mb.CancelInvoke();
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = pendingDestroys.Where(p => p.time <= Time.timeAsDouble + 1e-6).ToArray();
                if (due.Length == 0) return;
                pendingDestroys.RemoveAll(p => p.time <= Time.timeAsDouble + 1e-6);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        static void ResumeCoroutines()
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.CanResume()) co.Step();
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.frame >= Time.frameCount || i.due > Time.timeAsDouble + 1e-6) continue;
                if (i.rate > 0f) i.due += i.rate;
                else invokes.Remove(i);
                if (!i.owner.destroyed) Send(i.owner, i.method);
            }
        }
    }
}
