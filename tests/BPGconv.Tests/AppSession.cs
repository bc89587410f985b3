using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BPGPconv;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BPGconv.Tests
{
    /// <summary>
    /// Points the program's folders at a scratch folder and its version check at a local server.
    /// </summary>
    internal static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "bpgconv-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Desktop = Path.Combine(Root, "Desktop");
        public static readonly string Data = Path.Combine(Root, "data");
        // "0.0" is older than any program version.
        public static volatile string ServedVersion = "0.0";

        static TestEnvironment()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Desktop);
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable("VXN_VERSION_SERVER", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Starts each test with no saved settings, an empty desktop and an empty data folder.
        /// </summary>
        public static void Reset()
        {
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            Directory.CreateDirectory(Data);
            ServedVersion = "0.0";
        }

        public static string Image(string name, bool alpha = false)
        {
            string path = Path.Combine(Data, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var image = new Bitmap(16, 12, alpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb))
            {
                image.SetPixel(3, 4, Color.FromArgb(alpha ? 40 : 255, 200, 10, 90));
                image.Save(path, name.EndsWith(".png") ? ImageFormat.Png : ImageFormat.Jpeg);
            }
            return path;
        }

        public static string File(string name)
        {
            string path = Path.Combine(Data, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllBytes(path, new byte[] { 0x42, 0x50, 0x47, 0xFB, 1, 2, 3 });
            return path;
        }

        private static void Serve(TcpListener listener)
        {
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var request = new StringBuilder();
                    var buffer = new byte[4096];
                    while (!request.ToString().Contains("\r\n\r\n"))
                    {
                        request.Append(Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                    }
                    string body = "public const string Version = \"" + ServedVersion + "\";";
                    byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length +
                                                              "\r\nConnection: close\r\n\r\n" + body);
                    stream.Write(response, 0, response.Length);
                }
            }
        }
    }

    /// <summary>
    /// Runs BPGconvForm on its own UI thread as Program.Main does, and drives it as a user would.
    /// </summary>
    internal sealed class AppSession : IDisposable
    {
        public BPGconvForm Form;
        private readonly Thread thread;

        public AppSession(bool closeStartupMessage = true)
        {
            var shown = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                Form = new BPGconvForm();
                Form.Shown += (sender, e) => shown.Set();
                Application.Run(Form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(shown.Wait(TimeSpan.FromSeconds(30)), "the window did not open");
            Until(() => Get<Control>("messageLabel").Visible);
            if (closeStartupMessage)
            {
                StartupMessage = CloseMessageBox().Text;
            }
        }

        public string StartupMessage { get; private set; }

        public T Invoke<T>(Func<T> function)
        {
            return (T)Form.Invoke(function);
        }

        public void Invoke(Action action)
        {
            Form.Invoke(action);
        }

        public T Get<T>(string field)
        {
            return (T)typeof(BPGconvForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void Until(Func<bool> condition)
        {
            for (var end = DateTime.Now.AddSeconds(60); !Invoke(condition); Thread.Sleep(20))
            {
                Assert.True(DateTime.Now < end, "timed out");
            }
        }

        /// <summary>
        /// Clicks without waiting, as a click may open a modal dialog.
        /// </summary>
        public void Click(string button)
        {
            Form.BeginInvoke(new Action(() => Get<Button>(button).PerformClick()));
        }

        /// <summary>
        /// Presses convert and, once the run has started, presses it again in the same turn of the
        /// UI thread, so that the run's rows wait for the stop; then waits for the run's end.
        /// </summary>
        public void StartAndStop()
        {
            Invoke(() =>
            {
                Get<Button>("convertButton").PerformClick();
                while (!Get<bool>("IsConverting"))
                {
                    Thread.Sleep(5);
                }
                Get<Button>("convertButton").PerformClick();
            });
            Until(() => Get<Button>("convertButton").Enabled && !Get<bool>("IsConverting"));
        }

        /// <summary>
        /// The grid's rows, each as its cell values and error text joined by "|", sorted.
        /// </summary>
        public string[] Rows(string grid)
        {
            return Invoke(() => Get<DataGridView>(grid).Rows.Cast<DataGridViewRow>()
                .Select(row => string.Join("|", row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value)) + "|" + row.ErrorText)
                .OrderBy(row => row).ToArray());
        }

        /// <summary>
        /// Raises a protected event method, such as OnClick or OnDragDrop, on a control of the form.
        /// </summary>
        public void Raise(string control, string method, EventArgs e)
        {
            Invoke(() => typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                                        .Invoke(Get<Control>(control), new object[] { e }));
        }

        public void Drop(string control, params string[] paths)
        {
            var data = new DataObject(DataFormats.FileDrop, paths);
            Raise(control, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link));
        }

        public Form OpenForm(Func<Form, bool> match)
        {
            Form found = null;
            Until(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(match)) != null);
            return found;
        }

        public bool MessageBoxOpen()
        {
            return Invoke(() => Application.OpenForms.Cast<Form>().Any(IsMessageBox));
        }

        /// <summary>
        /// Waits for a message box, closes it and gives its text and caption.
        /// </summary>
        public (string Text, string Caption) CloseMessageBox()
        {
            var box = OpenForm(IsMessageBox);
            var shown = Invoke(() =>
            {
                var text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                var caption = box.Text;
                box.Close();
                return (text, caption);
            });
            // Lets the box's own message loop end before anything else is sent to the UI thread.
            Thread.Sleep(200);
            return shown;
        }

        public void Dispose()
        {
            Invoke(() => Form.Close());
            thread.Join();
        }

        private static bool IsMessageBox(Form form)
        {
            return form.GetType().Name == "MessageBoxForm";
        }
    }
}
