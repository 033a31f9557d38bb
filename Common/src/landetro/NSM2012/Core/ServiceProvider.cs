namespace landetro.NSM2012.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using Logger;

    /// <summary>
    /// The service's message bus. Initialize reads the dependency file, whose lines are
    /// "message name = assembly file, handler type" ('#' starts a comment), and loads each handler from the
    /// home folder. ProcessData hands a message to the handler of its name: at once when synchronous,
    /// otherwise on the worker thread of the named task, in order, urgent messages first.
    /// </summary>
    public class ServiceProvider
    {
        private readonly ConfigurationObject configurationObject = new ConfigurationObject();
        private readonly Dictionary<string, IMessageHandler> handlers = new Dictionary<string, IMessageHandler>();
        private readonly Dictionary<string, Task> tasks = new Dictionary<string, Task>();

        /// <summary>
        /// The queue and worker thread of one task
        /// </summary>
        private class Task
        {
            public readonly LinkedList<Action> Queue = new LinkedList<Action>();
            public Thread Worker;
            public bool Closing;
        }

        public ConfigurationObject ConfigurationObject
        {
            get { return configurationObject; }
        }

        /// <summary>
        /// Loads the handlers that the dependency file names
        /// </summary>
        public void Initialize(string dependencyFile)
        {
            Dictionary<string, IMessageHandler> loaded = new Dictionary<string, IMessageHandler>();
            foreach (string line in File.ReadAllLines(dependencyFile))
            {
                string entry = line.Split('#')[0].Trim();
                if (entry.Length == 0)
                    continue;
                string[] nameAndHandler = entry.Split('=');
                string[] assemblyAndType = nameAndHandler[1].Split(',');
                string handlerKey = nameAndHandler[1].Trim();
                IMessageHandler handler;
                if (!loaded.TryGetValue(handlerKey, out handler))
                {
                    Assembly assembly = Assembly.LoadFrom(Path.Combine(UpdaterLib.Configuration.HomeFolder, assemblyAndType[0].Trim()));
                    handler = (IMessageHandler)Activator.CreateInstance(assembly.GetType(assemblyAndType[1].Trim(), true));
                    loaded[handlerKey] = handler;
                }
                lock (handlers)
                    handlers[nameAndHandler[0].Trim()] = handler;
            }
            LANDETROLog.LogInfo("Service provider: {0} messages handled", handlers.Count);
        }

        /// <summary>
        /// Ends the task threads once their queued messages are handled, and drops the handlers
        /// </summary>
        public void UnInitialize(object reserved)
        {
            List<Task> running;
            lock (tasks)
            {
                running = new List<Task>(tasks.Values);
                tasks.Clear();
            }
            foreach (Task task in running)
            {
                lock (task)
                {
                    task.Closing = true;
                    Monitor.Pulse(task);
                }
                task.Worker.Join();
            }
            lock (handlers)
            {
                foreach (IMessageHandler handler in handlers.Values)
                    if (handler is IDisposable)
                        ((IDisposable)handler).Dispose();
                handlers.Clear();
            }
        }

        /// <summary>
        /// Hands a message to its handler; a synchronous call returns the handler's answer, an asynchronous one null
        /// </summary>
        public object ProcessData(string name, object data, bool synchronous, string taskName, bool urgent)
        {
            IMessageHandler handler;
            lock (handlers)
                handlers.TryGetValue(name, out handler);
            if (handler == null)
            {
                LANDETROLog.LogWarning("No handler for message {0}", name);
                return null;
            }
            if (synchronous)
                return handler.ProcessData(name, data);

            Task task = GetTask(taskName);
            Action work = () => handler.ProcessData(name, data);
            lock (task)
            {
                if (urgent)
                    task.Queue.AddFirst(work);
                else
                    task.Queue.AddLast(work);
                Monitor.Pulse(task);
            }
            return null;
        }

        private Task GetTask(string taskName)
        {
            lock (tasks)
            {
                Task task;
                if (!tasks.TryGetValue(taskName, out task))
                {
                    task = new Task();
                    task.Worker = new Thread(() => Run(task));
                    task.Worker.Name = taskName;
                    task.Worker.IsBackground = true;
                    task.Worker.Start();
                    tasks[taskName] = task;
                }
                return task;
            }
        }

        private static void Run(Task task)
        {
            while (true)
            {
                Action work;
                lock (task)
                {
                    while (task.Queue.Count == 0 && !task.Closing)
                        Monitor.Wait(task);
                    if (task.Queue.Count == 0)
                        return;
                    work = task.Queue.First.Value;
                    task.Queue.RemoveFirst();
                }
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogException(ex);
                }
            }
        }
    }
}
