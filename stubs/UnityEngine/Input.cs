// Stand-in for UnityEngine.Input and KeyCode, driven by the stand-in's input script (see Engine.start, Input.run).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Input
    {
        class Cmd
        {
            public int tick;
            public string c;
            public KeyCode k;
            public float x, y;
        }

        static readonly List<Cmd> queue = new List<Cmd>();
        static readonly Dictionary<KeyCode, int> until = new Dictionary<KeyCode, int>();
        static HashSet<KeyCode> now = new HashSet<KeyCode>();
        static float mx, my;
        static int last;
        internal static readonly System.Threading.ManualResetEventSlim ready = new System.Threading.ManualResetEventSlim();

        public static Vector2 mouseScrollDelta { get; private set; }
        public static bool GetKey(KeyCode key) => now.Contains(key);
        /// <summary>
        /// Mouse X and Mouse Y give only the script's mouse movement summed for the current tick,
        /// reset to zero each step. Unity reads these from the device.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? mx : axisName == "Mouse Y" ? my : throw new ArgumentException("Input Axis " + axisName + " is not setup.");

        // Queues one script command (optionally with a leading tick) for the next tick.
        public static void run(string command) => add(command, Time.frameCount);

        static void add(string line, int tick)
        {
            var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0][0] == '#')
            {
                return;
            }
            if (int.TryParse(a[0], out var t))
            {
                tick = t;
                a = a[1..];
            }
            var c = new Cmd { tick = tick, c = a.Length > 0 ? a[0] : "", x = 1 };
            int n = c.c switch { "key" or "scroll" => 2, "hold" or "mouse" => 3, "dump" or "quit" => 1, _ => -1 };
            if (n != a.Length)
            {
                throw new FormatException("bad input command: " + line);
            }
            if (c.c == "key" || c.c == "hold")
            {
                c.k = Enum.Parse<KeyCode>(a[1], true);
            }
            if (c.c != "key" && n > 1)
            {
                c.x = float.Parse(a[n - 1], CultureInfo.InvariantCulture);
            }
            if (c.c == "mouse")
            {
                c.x = float.Parse(a[1], CultureInfo.InvariantCulture);
                c.y = float.Parse(a[2], CultureInfo.InvariantCulture);
            }
            lock (queue)
            {
                queue.Add(c);
                last = Math.Max(last, c.c == "hold" ? tick + (int)c.x - 1 : tick);
            }
        }

        // Reads script lines until end of input, which quits once the last command read has had its tick.
        // ready is set at the first line or end of input: start() waits for it (at most 1 s) so that piped scripts are deterministic.
        internal static void read(TextReader r)
        {
            string l;
            for (int n = 1; (l = r.ReadLine()) != null; n++)
            {
                try
                {
                    add(l, Time.frameCount);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("input line " + n + ": " + e.Message);
                }
                ready.Set();
            }
            lock (queue)
            {
                queue.Add(new Cmd { tick = Math.Max(last, Time.frameCount), c = "quit" });
            }
            ready.Set();
        }

        internal static void step()
        {
            int f = Time.frameCount;
            float scroll = 0;
            mx = my = 0;
            lock (queue)
            {
                foreach (var c in queue.FindAll(c => c.tick <= f))
                {
                    switch (c.c)
                    {
                        case "key":
                        case "hold":
                            until[c.k] = Math.Max(until.GetValueOrDefault(c.k), f + (int)c.x);
                            break;
                        case "mouse":
                            mx += c.x;
                            my += c.y;
                            break;
                        case "scroll":
                            scroll += c.x;
                            break;
                        case "dump":
                            Engine.dump = true;
                            break;
                        default:
                            Application.Quit();
                            break;
                    }
                }
                queue.RemoveAll(c => c.tick <= f);
            }
            mouseScrollDelta = new Vector2(0, scroll);
            now.Clear();
            foreach (var kv in until)
            {
                if (kv.Value > f)
                {
                    now.Add(kv.Key);
                }
            }
        }

        internal static void reset()
        {
            lock (queue)
            {
                queue.Clear();
            }
            until.Clear();
            now.Clear();
            mx = my = last = 0;
            mouseScrollDelta = default;
        }
    }

    /// <summary>
    /// Only the keys the game reads are defined here, where Unity's KeyCode has many more. The
    /// values shown are the same as Unity's.
    /// </summary>
    public enum KeyCode
    {
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, D = 100, E, H = 104, J = 106, K, L, Q = 113, S = 115, U = 117, W = 119, Y = 121,
        Mouse0 = 323, Mouse1,
        // The highest value, above every key read: InputFixed sizes its arrays by it.
        JoystickButton0 = 330
    }
}
