// Stand-in for Unity's player loop (driver class Engine) and UnityEngine's Time, Application, LogType and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<Component> scene = new List<Component>();
        internal static volatile bool quit;
        internal static bool dump;
        internal static CancellationTokenSource cts = new CancellationTokenSource();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void start(string[] args)
        {
            int end = Array.IndexOf(args, "--"), i = Array.IndexOf(args, "-input", 0, end < 0 ? args.Length : end);
            if (i >= 0 && i + 1 < args.Length)
            {
                Input.read(File.OpenText(args[i + 1]));
            }
            else
            {
                new Thread(() => Input.read(Console.In)) { IsBackground = true }.Start();
                Input.ready.Wait(1000);
            }
        }

        public static void tick()
        {
            Input.step();
            scene.RemoveAll(c => c.destroyed);
            int n = scene.Count;
            phase(n, "Start");
            // Each tick sends FixedUpdate exactly once before Update, whereas Unity runs
            // FixedUpdate zero or more times per frame depending on elapsed time.
            phase(n, "FixedUpdate");
            phase(n, "Update");
            try
            {
                DG.Tweening.DOTween.step(Time.fixedDeltaTime);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Time.frameCount++;
            if (dump)
            {
                dump = false;
                var sb = new StringBuilder();
                Object.FindObjectOfType<UIElements.UIDocument>()?.rootVisualElement.dump(sb, 0);
                Console.Write(sb);
            }
        }

        static void phase(int n, string m)
        {
            bool start = m == "Start";
            for (int i = 0; i < n; i++)
            {
                if (scene[i] is MonoBehaviour b && !b.destroyed && b.enabled && b.started != start && b.go.activeInHierarchy)
                {
                    b.started = true;
                    send(b, m);
                }
            }
        }

        public static void run()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            for (long n = 1; !quit; n++)
            {
                tick();
                long wait = n * 1000 / 60 - sw.ElapsedMilliseconds;
                if (wait > 0)
                {
                    Thread.Sleep((int)wait);
                }
            }
            cts.Cancel();
        }

        public static void reset()
        {
            foreach (var c in scene)
            {
                c.destroyed = c.go.destroyed = true;
                c.go.inScene = false;
            }
            scene.Clear();
            quit = dump = false;
            cts = new CancellationTokenSource();
            Time.frameCount = 0;
            Application.reset();
            Input.reset();
            Resources.cache.Clear();
            DG.Tweening.DOTween.reset();
            Random.InitState(0);
            Object.lastId = 0;
        }

        internal static void join(GameObject g)
        {
            g.inScene = true;
            scene.AddRange(g.components);
            g.transform.children.ForEach(t => join(t.go));
        }

        // Awake on every not yet awoken behaviour of g and its children that is active in the scene, parents first.
        internal static void awake(GameObject g)
        {
            if (g.inScene && g.activeInHierarchy)
            {
                Array.ForEach(g.components.ToArray(), wake);
                Array.ForEach(g.transform.children.ToArray(), t => awake(t.go));
            }
        }

        internal static void wake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken && !b.destroyed && b.go.activeInHierarchy)
            {
                b.awoken = true;
                send(b, "Awake");
            }
        }

        static void send(MonoBehaviour b, string name)
        {
            var k = (b.GetType(), name);
            if (!methods.TryGetValue(k, out var m))
            {
                for (var t = k.Item1; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[k] = m;
            }
            try
            {
                m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is always 1/60 s here, and time counts frames at 60 per second, whereas Unity
        /// reports measured frame times.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float fixedDeltaTime => 1f / 60;
        public static float time => frameCount / 60f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Warning is missing, so Log and Exception are 2 and 3 here rather than Unity's 3 and 4.
    /// </summary>
    public enum LogType
    {
        Error,
        Assert,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceivedThreaded;
        /// <summary>
        /// Setting targetFrameRate has no effect in this stub, because run always paces ticks at 60
        /// per second.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static bool isEditor => false;
        public static CancellationToken exitCancellationToken => Engine.cts.Token;
        public static void Quit() => Engine.quit = true;
        internal static void log(string m, string s, LogType t) => logMessageReceivedThreaded?.Invoke(m, s, t);

        internal static void reset()
        {
            logMessageReceivedThreaded = null;
            targetFrameRate = -1;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => log(message, LogType.Log);

        public static void LogException(Exception exception)
        {
            string m = exception.GetType().Name + ": " + exception.Message;
            Console.WriteLine(m + "\n" + exception.StackTrace);
            Application.log(m, exception.StackTrace ?? "", LogType.Exception);
        }

        static void log(object o, LogType t)
        {
            string m = o?.ToString() ?? "Null";
            Console.WriteLine(m);
            Application.log(m, t == LogType.Error ? Environment.StackTrace : "", t);
        }
    }
}
