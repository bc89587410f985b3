// Stand-in for the maker's own VXNFramework library (never fetched): logging, threading, settings
// files, file names, paths and image helpers, with only the members that BPGconv calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VXNFramework.Logging;
using VXNFramework.Utilities;

namespace VXNFramework.Logging
{
    public static class VXNLog
    {
        private static readonly object Sync = new object();

        /// <summary>
        /// Appends the exception to error.log in the program's application-data folder.
        /// </summary>
        public static void Fatal(Exception ex, string message)
        {
            lock (Sync)
            {
                File.AppendAllText(Path.Combine(VXNPath.ApplicationDataPath(), "error.log"),
                                   DateTime.Now.ToString("s") + " FATAL " + message + ": " + ex + Environment.NewLine);
            }
        }
    }
}

namespace VXNFramework.Async
{
    public static class VXNAsync
    {
        /// <summary>
        /// Runs the action on the control's thread and waits for it.
        /// </summary>
        public static void Invoker(Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
                return;
            }
            action();
        }

        /// <summary>
        /// Runs the action in the background; an exception it throws is logged.
        /// </summary>
        public static void AsyncExecuter(Action action)
        {
            Task.Run(action).ContinueWith(task => VXNLog.Fatal(task.Exception, "AsyncExecuter"),
                                          TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

namespace VXNFramework.Threads
{
    /// <summary>
    /// Runs the queued items on one worker thread per processor. BeforeProcess and AfterProcess are
    /// raised for each item, one handler call at a time; ThreadCompleted once all items are done.
    /// </summary>
    public class VXNParallelProcessor<T>
    {
        public class ProcessEventArg : EventArgs
        {
            public T item;
        }

        public event EventHandler<ProcessEventArg> BeforeProcess;
        public event EventHandler<ProcessEventArg> AfterProcess;
        public event EventHandler ThreadCompleted;

        private readonly ConcurrentQueue<T> queue = new ConcurrentQueue<T>();
        private readonly object sync = new object();

        public void Add(T item)
        {
            queue.Enqueue(item);
        }

        /// <summary>
        /// Blocks until every queued item has been processed.
        /// </summary>
        public void Run(Action<T> work)
        {
            var workers = new List<Thread>();
            for (int i = 0; i < Environment.ProcessorCount; i++)
            {
                var worker = new Thread(() => Work(work)) { IsBackground = true };
                worker.Start();
                workers.Add(worker);
            }
            foreach (var worker in workers)
            {
                worker.Join();
            }
            ThreadCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void Work(Action<T> work)
        {
            T item;
            while (queue.TryDequeue(out item))
            {
                var arg = new ProcessEventArg { item = item };
                Raise(BeforeProcess, arg);
                try
                {
                    work(item);
                }
                catch (Exception ex)
                {
                    // A failed item is logged and still counts as processed.
                    VXNLog.Fatal(ex, "VXNParallelProcessor");
                }
                Raise(AfterProcess, arg);
            }
        }

        private void Raise(EventHandler<ProcessEventArg> handler, ProcessEventArg arg)
        {
            lock (sync)
            {
                handler?.Invoke(this, arg);
            }
        }
    }
}

namespace VXNFramework.Apps
{
    /// <summary>
    /// Keeps an object as a binary-serialized file named after its type in the program's
    /// application-data folder.
    /// </summary>
    public static class VXNConfigManagerLegacy
    {
        public static object LoadBIN(Type type)
        {
            return LoadBIN(PathOf(type), type);
        }

        /// <summary>
        /// An empty path gives a new instance of the type.
        /// </summary>
        public static object LoadBIN(string path, Type type)
        {
            if (string.IsNullOrEmpty(path))
            {
                return Activator.CreateInstance(type);
            }
            using (var stream = File.OpenRead(path))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }

        public static void SaveBIN(object value)
        {
            using (var stream = File.Create(PathOf(value.GetType())))
            {
                new BinaryFormatter().Serialize(stream, value);
            }
        }

        private static string PathOf(Type type)
        {
            return Path.Combine(VXNPath.ApplicationDataPath(), type.Name + ".bin");
        }
    }
}

namespace VXNFramework.Utilities
{
    public static class VXNPath
    {
        public static string getApplicationTempPathWithCreateDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), ApplicationName())).FullName;
        }

        internal static string ApplicationDataPath()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Directory.CreateDirectory(Path.Combine(folder, ApplicationName())).FullName;
        }

        private static string ApplicationName()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name;
        }
    }

    public static class VXNFileUtil
    {
        /// <summary>
        /// The same path when nothing stands there, else "name (n).ext" with the first free n.
        /// </summary>
        public static string FileDupReName(string path)
        {
            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            for (int i = 1; File.Exists(path) || Directory.Exists(path); i++)
            {
                path = Path.Combine(folder, name + " (" + i + ")" + extension);
            }
            return path;
        }

        /// <summary>
        /// The same path when nothing stands there, else "path (n)" with the first free n.
        /// </summary>
        public static string DirectoryDupReName(string path)
        {
            string free = path;
            for (int i = 1; File.Exists(free) || Directory.Exists(free); i++)
            {
                free = path + " (" + i + ")";
            }
            return free;
        }
    }
}

namespace VXNFramework.Graphic
{
    public static class VXNImageUtil
    {
        /// <summary>
        /// The GDI+ encoder for the MIME type, or null when there is none.
        /// </summary>
        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            foreach (var codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.MimeType == mimeType)
                {
                    return codec;
                }
            }
            return null;
        }
    }

    public static class VXNColorUtil
    {
        /// <summary>
        /// Adds the amount to each colour channel, up to 255.
        /// </summary>
        public static Color Lighten(Color color, int amount)
        {
            return Color.FromArgb(color.A, Math.Min(255, color.R + amount), Math.Min(255, color.G + amount),
                                  Math.Min(255, color.B + amount));
        }
    }
}
