// Stand-in for the Unity engine's player loop and scene loading: the part of the engine that the host
// (stubs/Player) drives. One Frame() is one frame of a fixed game-time step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Game time of one frame.</summary>
        public const double step = 1.0 / 30;
        /// <summary>Game time that LoadSceneAsync takes before its scene is loaded.</summary>
        public const float asyncLoadTime = 0.5f;
        /// <summary>Builds the objects of the named scene; set by the host.</summary>
        public static Action<string> sceneBuilder;
        public static string sceneName;
        internal static long frame;
        // Each wait remembers when it began: two ticks a frame, the second one at the end of the frame.
        static long tick;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static string pendingScene;
        internal static AsyncOperation pendingAsync;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public long since;
        }

        /// <summary>The root objects of the active scene, in order.</summary>
        public static IReadOnlyList<GameObject> Roots { get { return roots; } }

        /// <summary>Takes a host-made object out of the scene, as a prefab (an item template) is.</summary>
        public static void Prefab(GameObject go)
        {
            roots.Remove(go);
            go.inScene = false;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--)
            {
                stack.Push(roots[i].transform);
            }
            while (stack.Count > 0)
            {
                Transform current = stack.Pop();
                yield return current.gameObject;
                for (int i = current.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(current.children[i]);
                }
            }
        }

        internal static string PathOf(GameObject go)
        {
            Transform parent = go.transform.parent;
            return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
        }

        /// <summary>
        /// Unloads the active scene (its objects, coroutines, invokes and tweens; started scripts get
        /// OnDestroy) and builds the named one.
        /// </summary>
        public static void Load(string name)
        {
            foreach (GameObject go in new List<GameObject>(SceneObjects()))
            {
                // Only scripts that have had Start get OnDestroy here, and no OnDisable is sent;
                // Unity sends OnDisable to enabled scripts on active objects, and OnDestroy to
                // every script whose object has been active, started or not.
                go.components.ForEach(component => { if (component is Behaviour behaviour && behaviour.started) Send(behaviour, "OnDestroy"); });
                go.destroyed = true;
                go.components.ForEach(component => component.destroyed = true);
            }
            roots.Clear();
            routines.Clear();
            invokes.Clear();
            // Every tween is killed on a scene change here, including DOTween.To tweens that have
            // no target; real DOTween keeps a tween running until it ends or is killed if its
            // target is not destroyed or it has no target.
            DG.Tweening.DOTween.Clear();
            pendingScene = null;
            pendingAsync = null;
            sceneName = name;
            sceneBuilder(name);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Advance(routine);
            return new Coroutine();
        }

        static void Advance(Routine routine)
        {
            try
            {
                if (routine.body.MoveNext())
                {
                    routine.wait = routine.body.Current;
                    routine.since = tick;
                    return;
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            routines.Remove(routine);
        }

        static bool Ready(Routine routine, bool endOfFrame)
        {
            if (routine.wait is WaitForEndOfFrame)
            {
                return endOfFrame && routine.since < tick;
            }
            if (endOfFrame || routine.since >= tick)
            {
                return false;
            }
            switch (routine.wait)
            {
                case WWW www: return www.isDone;
                case AsyncOperation operation: return operation.isDone;
                default: return true;
            }
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Routine routine in routines.ToArray())
            {
                // Only a destroyed owner ends a coroutine here; Unity also ends the coroutines of
                // a script whose object is deactivated, though disabling the script alone does
                // not.
                if (!routine.owner)
                {
                    routines.Remove(routine);
                }
                else if (routines.Contains(routine) && Ready(routine, endOfFrame))
                {
                    Advance(routine);
                }
            }
        }

        /// <summary>
        /// One frame: Start (once, before the first Update), Update, due invokes, coroutines whose wait
        /// is over, tweens, OnGUI, WaitForEndOfFrame, then a pending scene load.
        /// </summary>
        public static void Frame()
        {
            frame++;
            tick = frame * 2;
            var behaviours = new List<Behaviour>();
            foreach (GameObject go in SceneObjects())
            {
                foreach (Component component in go.components)
                {
                    if (component is Behaviour behaviour)
                    {
                        behaviours.Add(behaviour);
                    }
                }
            }
            foreach (Behaviour behaviour in behaviours)
            {
                if (!behaviour.started && Live(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.started && Live(behaviour))
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (Invocation invocation in invokes.ToArray())
            {
                if (invocation.due <= Time.time + 1e-4f)
                {
                    invokes.Remove(invocation);
                    if (invocation.owner)
                    {
                        Send(invocation.owner, invocation.method);
                    }
                }
            }
            ResumeRoutines(false);
            DG.Tweening.DOTween.Update((float)step);
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.started && Live(behaviour))
                {
                    Send(behaviour, "OnGUI");
                }
            }
            GUI.EndFrame();
            tick = frame * 2 + 1;
            ResumeRoutines(true);
            if (pendingScene != null)
            {
                Load(pendingScene);
            }
            else if (pendingAsync != null && pendingAsync.readyAt <= Time.time + 1e-4f)
            {
                AsyncOperation operation = pendingAsync;
                Load(operation.sceneName);
                operation.isDone = true;
            }
        }

        static bool Live(Behaviour behaviour)
        {
            return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        static void Send(Component target, string message)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                // The return value is dropped, so a Start written as an IEnumerator never runs its
                // body here, since an iterator does nothing until MoveNext is called; Unity runs
                // such a Start as a coroutine.
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        /// <summary>An exception from a script is logged and the loop goes on, as in Unity.</summary>
        internal static void LogException(Exception e)
        {
            Debug.Log(e.GetType().Name + ": " + e.Message);
        }
    }
}
