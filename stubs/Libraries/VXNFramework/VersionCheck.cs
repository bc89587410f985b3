// Stand-in for the maker's own VXNFramework version check (never fetched). No update server is
// rebuilt: GetServerVersion really fetches the link over HTTP, and the environment variable
// VXN_VERSION_SERVER (for example http://127.0.0.1:8000) replaces the link's scheme and host, so
// a run can point it at a plain HTTP server on this machine.
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace VXNFramework.Controls.FormBasis.VersionCheck
{
    public static class VXNVersionCheckManagerEx
    {
        /// <summary>
        /// The first version number (such as 1.2.3) in the text at the link, or null when the link
        /// can't be read or holds none.
        /// </summary>
        public static string GetServerVersion(string name, string link)
        {
            try
            {
                var uri = new Uri(link);
                var server = Environment.GetEnvironmentVariable("VXN_VERSION_SERVER");
                if (!string.IsNullOrEmpty(server))
                {
                    uri = new Uri(new Uri(server), uri.PathAndQuery);
                }
                var request = WebRequest.Create(uri);
                request.Timeout = 5000;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var match = Regex.Match(reader.ReadToEnd(), @"\d+(\.\d+){1,3}");
                    return match.Success ? match.Value : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// True when the server's version is newer than the running program's.
        /// </summary>
        public static bool IsNeedVersionUp(string serverVersion)
        {
            Version version;
            var running = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            return Version.TryParse(serverVersion, out version) && version > running;
        }
    }

    /// <summary>
    /// A small dialog that tells of the newer version; its OK button raises DialogResultCallBack.
    /// </summary>
    public class VXNVersionCheckFormEX : Form
    {
        public event EventHandler DialogResultCallBack;

        /// <summary>
        /// Negative when there is no version to show.
        /// </summary>
        public int ResponseStatus { get; private set; }

        public VXNVersionCheckFormEX(string version)
        {
            ResponseStatus = version == null ? -1 : 0;
            var label = new Label { Text = "Version " + version + " is available.", Dock = DockStyle.Fill };
            var ok = new System.Windows.Forms.Button { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += (sender, e) =>
            {
                DialogResult = DialogResult.OK;
                DialogResultCallBack?.Invoke(this, EventArgs.Empty);
            };
            Controls.Add(label);
            Controls.Add(ok);
            ClientSize = new Size(320, 100);
        }

        public void SetWindowTitle(string title)
        {
            Text = title;
        }
    }
}
