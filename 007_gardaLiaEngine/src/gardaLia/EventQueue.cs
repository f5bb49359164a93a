using System;
using System.Collections.Generic;
using System.Threading;

namespace gardaLia
{
    /// <summary>
    /// One worker thread that runs posted engine notifications in the order they were posted, so
    /// native callbacks return at once and the managed handlers never run on the engine's thread.
    /// </summary>
    public class EventQueue
    {
        public static readonly EventQueue Instance = new EventQueue();

        private readonly Queue<KeyValuePair<Delegate, object[]>> _queue = new Queue<KeyValuePair<Delegate, object[]>>();
        private Thread _worker;
        private bool _running;

        private EventQueue()
        {
        }

        public void PostEvent(Delegate method, object[] args)
        {
            lock (_queue)
            {
                _queue.Enqueue(new KeyValuePair<Delegate, object[]>(method, args));
                _running = true;
                if (_worker == null)
                {
                    _worker = new Thread(Run) { IsBackground = true, Name = "EventQueue" };
                    _worker.Start();
                }
                Monitor.Pulse(_queue);
            }
        }

        /// <summary>Runs what is already queued, then stops the worker; a later post starts it again.</summary>
        public void Shutdown()
        {
            Thread worker;
            lock (_queue)
            {
                worker = _worker;
                _running = false;
                Monitor.Pulse(_queue);
            }
            if (worker != null && worker != Thread.CurrentThread)
                worker.Join();
        }

        private void Run()
        {
            while (true)
            {
                KeyValuePair<Delegate, object[]> item;
                lock (_queue)
                {
                    while (_queue.Count == 0 && _running)
                        Monitor.Wait(_queue);
                    if (_queue.Count == 0)
                    {
                        _worker = null;
                        return;
                    }
                    item = _queue.Dequeue();
                }
                try
                {
                    item.Key.DynamicInvoke(item.Value);
                }
                catch (Exception ex)
                {
                    Engine.Logger.TraceError("EventQueue: " + (ex.InnerException ?? ex).Message);
                }
            }
        }
    }
}
