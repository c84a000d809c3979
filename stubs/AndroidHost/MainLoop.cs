// Part of the stand-in Android host (see Program.cs): the app's main thread. A SynchronizationContext over a
// queue, run on one thread of its own, that takes BeginInvokeOnMainThread work, await continuations and timer ticks.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace AndroidHost
{
    public sealed class MainLoop : SynchronizationContext
    {
        readonly object _lock = new object();
        readonly Queue<Action> _queue = new Queue<Action>();
        readonly List<(DateTime due, TimeSpan interval, Func<bool> tick)> _timers = new List<(DateTime, TimeSpan, Func<bool>)>();
        readonly Thread _thread;
        bool _quit;

        // runs on the loop each time its queue has emptied after some work
        public event Action Idle;
        // an exception that a piece of work let through (on a device the app would stop)
        public Action<Exception> Error = e => Console.WriteLine("error: " + e);

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsOnLoop => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public void Enqueue(Action action)
        {
            lock (_lock)
            {
                _queue.Enqueue(action);
                Monitor.Pulse(_lock);
            }
        }

        // runs f on the loop and waits for its result
        public T Invoke<T>(Func<T> f)
        {
            if (IsOnLoop) return f();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Enqueue(() =>
            {
                try { done.SetResult(f()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action a) => Invoke(() => { a(); return 0; });

        // calls tick after each interval until it returns false
        public void StartTimer(TimeSpan interval, Func<bool> tick)
        {
            lock (_lock)
            {
                _timers.Add((DateTime.UtcNow + interval, interval, tick));
                Monitor.Pulse(_lock);
            }
        }

        public void Quit()
        {
            lock (_lock)
            {
                _quit = true;
                Monitor.Pulse(_lock);
            }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            bool worked = false;
            while (true)
            {
                Action next = null;
                bool idle = false;
                lock (_lock)
                {
                    while (next == null)
                    {
                        if (_quit) return;
                        if (_queue.Count > 0)
                        {
                            next = _queue.Dequeue();
                            break;
                        }
                        var now = DateTime.UtcNow;
                        int first = -1;
                        for (int i = 0; i < _timers.Count; i++)
                            if (first < 0 || _timers[i].due < _timers[first].due) first = i;
                        if (first >= 0 && _timers[first].due <= now)
                        {
                            var t = _timers[first];
                            _timers.RemoveAt(first);
                            next = () => { if (t.tick()) StartTimer(t.interval, t.tick); };
                            break;
                        }
                        if (worked)
                        {
                            idle = true;
                            next = () => Idle?.Invoke();
                            break;
                        }
                        if (first >= 0) Monitor.Wait(_lock, _timers[first].due - now);
                        else Monitor.Wait(_lock);
                    }
                }
                try { next(); }
                catch (Exception e) { Error(e); }
                worked = !idle;
            }
        }
    }
}
