// Stand-in for the native engine's core: its own thread, the managed APIs it keeps by service name, and the log of what the app tells it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace s3e_native
{
    public static class Engine
    {
        private static readonly ConcurrentDictionary<string, (object Api, Type Interface)> s_Services = new ConcurrentDictionary<string, (object, Type)>();
        private static readonly BlockingCollection<Action> s_Queue = new BlockingCollection<Action>();
        private static Thread s_Thread;

        /// <summary>Every call the app made into the engine, as printed.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>A shim hands the engine a managed API, kept under the service's name.</summary>
        internal static void Keep(string service, object api, Type apiInterface)
        {
            s_Services[service] = (api, apiInterface);
        }

        public static bool TryGetService(string service, out object api, out Type apiInterface)
        {
            bool found = s_Services.TryGetValue(service, out var kept);
            (api, apiInterface) = kept;
            return found;
        }

        internal static void Start()
        {
            if (s_Thread != null)
                return;
            s_Thread = new Thread(() =>
            {
                foreach (Action a in s_Queue.GetConsumingEnumerable())
                    a();
            }) { Name = "engine", IsBackground = true };
            s_Thread.Start();
        }

        /// <summary>Runs the call on the engine's thread; the task ends when it has returned or thrown.</summary>
        public static Task Run(Action call)
        {
            if (s_Thread == null)
                throw new InvalidOperationException("the engine has not been started");
            var done = new TaskCompletionSource();
            s_Queue.Add(() =>
            {
                try { call(); done.SetResult(); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        /// <summary>The app tells the engine something: printed and logged.</summary>
        internal static void Tell(string service, string method, params object[] args)
        {
            string line = "native " + service + "." + method + string.Concat(args.Select(a => " " + Format(a)));
            lock (Log)
                Log.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>A value as printed: an array as its length, a bool in lower case, a control character escaped.</summary>
        public static string Format(object value)
        {
            switch (value)
            {
                case null: return "null";
                case bool b: return b ? "true" : "false";
                case char c when c < ' ': return c == '\n' ? "\\n" : c == '\b' ? "\\b" : c == '\r' ? "\\r" : "\\x" + ((int)c).ToString("x2");
                case string s: return s;
                case ICollection a: return a.Count.ToString();
                default: return value.ToString();
            }
        }
    }
}
