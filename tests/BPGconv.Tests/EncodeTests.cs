/*
 * xUnit tests that drive the encode page through AppSession. They check which dropped files are
 * listed, what name and folder each output gets, and the encoder's fallback and result notes. They
 * also cover a noisy encoder, a missing input, a cancelled folder dialog, the open settings menu
 * and a stop in mid-run. Outputs are checked on disk under TestEnvironment.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BPGPconv;
using VXNFramework.Controls.FormBasis.Graph;
using Xunit;

namespace BPGconv.Tests
{
    public class EncodeTests
    {
        /// <summary>
        /// The default output folder on the test desktop; a later run writes to a numbered copy of
        /// it.
        /// </summary>
        private static readonly string DesktopOut = Path.Combine(TestEnvironment.Desktop, "bpgconv.out");

        public EncodeTests()
        {
            TestEnvironment.Reset();
        }

        private static string[] Outputs(string folder)
        {
            // A missing folder gives an empty list, so tests can assert that nothing was written
            // without checking for the folder first.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.bpg").Select(Path.GetFileName).OrderBy(name => name).ToArray() : new string[0];
        }

        private static AppSession StartWith(params string[] images)
        {
            var app = new AppSession();
            app.Drop("buttonPanel", images);
            // Waits until every image is listed and Convert is enabled, so the caller can click
            // Convert straight away.
            app.Until(() => app.Get<DataGridView>("fileGrid").Rows.Count == images.Length && app.Get<Button>("convertButton").Enabled);
            return app;
        }

        [Fact]
        public void Dropped_files_and_folders_list_each_image_once_and_nothing_else()
        {
            string a = TestEnvironment.Image("a.png");
            string b = TestEnvironment.Image("set/b.png", alpha: true);
            // C.JPG sits two levels down, so folders are scanned recursively, and its upper-case
            // extension is accepted.
            string c = TestEnvironment.Image("set/deep/C.JPG");
            string d = TestEnvironment.Image("set/d.jpeg");
            // notes.txt and e.bpg sit in the same folder but must not appear in the list.
            TestEnvironment.File("set/notes.txt");
            TestEnvironment.File("set/e.bpg");
            string set = Path.Combine(TestEnvironment.Data, "set");
            using (var app = new AppSession())
            {
                app.Drop("buttonPanel", set, a);
                app.Until(() => app.Get<Button>("clearButton").Enabled && !app.Get<Control>("buttonPanel").Visible);
                string f = TestEnvironment.Image("f.png");
                // a and set are dropped again together with the new f, yet only f adds a row: five
                // rows, not nine.
                app.Drop("fileGrid", a, set, f);
                app.Until(() => app.Get<DataGridView>("fileGrid").Rows.Count == 5);

                Func<string, string, string> row = (path, type) =>
                    string.Join("|", Path.GetFileName(path), type, new FileInfo(path).Length, "", path, "");
                Assert.Equal(new[] { row(a, "PNG"), row(b, "PNG"), row(c, "JPG"), row(d, "JPEG"), row(f, "PNG") }.OrderBy(x => x),
                             app.Rows("fileGrid"));
            }
        }

        [Fact]
        public void Convert_writes_one_bpg_per_image_into_a_new_desktop_folder_each_run()
        {
            string a = TestEnvironment.Image("a.png");
            string b = TestEnvironment.Image("a.jpg");
            using (var app = StartWith(a, b))
            {
                app.Click("convertButton");
                Assert.Equal(("The conversion has finished.", "Result"), app.CloseMessageBox());
                // a.png and a.jpg share the base name "a", so with the default prefix the second
                // output gets " (1)".
                Assert.Equal(new[] { "PrefixDefaulta (1).bpg", "PrefixDefaulta.bpg" }, Outputs(DesktopOut));
                foreach (var output in Directory.GetFiles(DesktopOut))
                {
                    // Every BPG file starts with the signature bytes 'B', 'P', 'G', 0xFB.
                    Assert.Equal(new byte[] { 0x42, 0x50, 0x47, 0xFB }, File.ReadAllBytes(output).Take(4));
                    // The Result cell begins with the output's size, followed by " (".
                    Assert.Contains(app.Rows("fileGrid"), row => row.Contains("|" + new FileInfo(output).Length + " ("));
                }
                Assert.Equal(2, app.Invoke(() => app.Get<VXBPieGraph>("ProgressPie").CurrentValue));

                app.Click("convertButton");
                app.CloseMessageBox();
                // The first folder already exists, so the second run writes into "bpgconv.out
                // (1)".
                Assert.Equal(2, Outputs(DesktopOut + " (1)").Length);
            }
        }

        [Fact]
        public void Auto_retries_the_alpha_image_with_jctvc_where_x265_alone_fails_it()
        {
            string alpha = TestEnvironment.Image("alpha.png", alpha: true);
            string plain = TestEnvironment.Image("plain.png");
            using (var app = StartWith(alpha, plain))
            {
                // With x265 forced, the alpha image fails and only plain.png is written.
                app.Invoke(() => { Config.Instance.Encoder = Config.HEVCEncoder.X265; });
                app.Click("convertButton");
                app.CloseMessageBox();
                Assert.Equal(new[] { "PrefixDefaultplain.bpg" }, Outputs(DesktopOut));
                var rows = app.Rows("fileGrid");
                // Rows are sorted, so alpha.png is row 0; a failed row keeps an empty size result
                // and only shows the message.
                Assert.EndsWith("||" + alpha + "|The file could not be converted.", rows[0]);
                Assert.EndsWith("saved) |" + plain + "|", rows[1]);

                app.Invoke(() => { Config.Instance.Encoder = Config.HEVCEncoder.AUTO; });
                app.Click("convertButton");
                app.CloseMessageBox();
                Assert.Equal(2, Outputs(DesktopOut + " (1)").Length);
                rows = app.Rows("fileGrid");
                // AUTO retries the alpha image with JCTVC, and the note says so.
                Assert.Contains("saved) JCTVC, for the alpha channel|", rows[0]);
                Assert.Contains("saved) x265, no metadata kept|", rows[1]);
            }
        }

        [Fact]
        public void Same_location_writes_beside_each_source_with_the_suffix_and_a_free_name()
        {
            string a = TestEnvironment.Image("x/a.png");
            string b = TestEnvironment.Image("y/b.jpg");
            // This existing a_s.bpg forces the new output for a.png to take the free name "a_s
            // (1).bpg".
            TestEnvironment.File("x/a_s.bpg");
            using (var app = StartWith(a, b))
            {
                app.Invoke(() =>
                {
                    Config.Instance.SaveTo = Config.SaveToType.SameLocation;
                    Config.Instance.UsePrefix = false;
                    Config.Instance.UseSufix = true;
                    Config.Instance.SufixText = "_s";
                });
                app.Click("convertButton");
                app.CloseMessageBox();
                Assert.Equal(new[] { "a_s (1).bpg", "a_s.bpg" }, Outputs(Path.GetDirectoryName(a)));
                Assert.Equal(new[] { "b_s.bpg" }, Outputs(Path.GetDirectoryName(b)));
                // Same-location output must not create the desktop folder.
                Assert.False(Directory.Exists(DesktopOut));
            }
        }

        [Fact]
        public void An_encoder_that_writes_much_to_its_standard_output_still_finishes()
        {
            string folder = Path.Combine(TestEnvironment.Root, "chatty");
            string encoder = Path.Combine(folder, "bpgenc.exe");
            Directory.CreateDirectory(folder);
            // A shell script stands in for the encoder: it writes 300000 bytes to standard output
            // and then hands the same arguments to the real bpgenc.exe under mono.
            File.WriteAllText(encoder, "#!/bin/sh\nyes | head -c 300000\nexec mono \"" +
                              Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bpgenc.exe") + "\" \"$@\"\n");
            Process.Start("chmod", "+x \"" + encoder + "\"").WaitForExit();
            using (var app = StartWith(TestEnvironment.Image("a.png")))
            {
                // The conversion is expected to pick up this wrapper through the current
                // directory, so that directory is changed only for the run.
                Environment.CurrentDirectory = folder;
                try
                {
                    app.Click("convertButton");
                    Assert.Equal("The conversion has finished.", app.CloseMessageBox().Text);
                }
                finally
                {
                    // The directory is restored even when the assertion fails, so later tests find
                    // the real encoder.
                    Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                }
                Assert.Single(Outputs(DesktopOut));
            }
        }

        [Fact]
        public void An_input_deleted_after_listing_is_reported()
        {
            string gone = TestEnvironment.Image("gone.png");
            using (var app = StartWith(gone))
            {
                // The file is removed after it has been listed, so the failure comes during
                // conversion and not while scanning.
                File.Delete(gone);
                app.Click("convertButton");
                app.CloseMessageBox();
                Assert.Equal("Failed", app.Invoke(() => app.Get<Control>("messageLabel").Text));
                Assert.Empty(Outputs(DesktopOut));
            }
        }

        [Fact]
        public void Cancelling_the_folder_choice_converts_nothing_and_restores_the_page()
        {
            using (var app = StartWith(TestEnvironment.Image("a.png")))
            {
                app.Invoke(() => { Config.Instance.SaveTo = Config.SaveToType.Choose; });
                app.Click("convertButton");
                // With SaveTo set to Choose, Convert opens a folder dialog first; closing it
                // stands for the user cancelling.
                var dialog = app.OpenForm(form => form != app.Form && form.Visible);
                app.Invoke(() => dialog.Close());
                app.Until(() => app.Get<Button>("clearButton").Enabled);
                Assert.False(app.Get<bool>("IsConverting"));
                Assert.False(app.MessageBoxOpen());
                // Nothing at all may be written after the cancel, in any folder under Root.
                Assert.Empty(Directory.GetFiles(TestEnvironment.Root, "*.bpg", SearchOption.AllDirectories));
            }
        }

        [Fact]
        public void Convert_pressed_while_the_menu_is_shown_hides_it_then_converts()
        {
            using (var app = StartWith(TestEnvironment.Image("a.png")))
            {
                var menu = app.Get<PropertyGrid>("menuPanel");
                app.Click("menuButton");
                // Left == 0 means the slide-in menu has finished opening.
                app.Until(() => menu.Visible && menu.Left == 0);
                app.Click("convertButton");
                app.Until(() => !menu.Visible);
                Assert.Equal("The conversion has finished.", app.CloseMessageBox().Text);
                Assert.Single(Outputs(DesktopOut));
            }
        }

        [Fact]
        public void Convert_pressed_again_during_a_run_cancels_the_later_rows()
        {
            int count = Environment.ProcessorCount + 3;
            using (var app = StartWith(Enumerable.Range(0, count).Select(i => TestEnvironment.Image("i" + i + ".png")).ToArray()))
            {
                app.StartAndStop();
                Assert.Equal("Canceled", app.Invoke(() => app.Get<Control>("messageLabel").Text));
                // The status line counts every row as handled even when most were stopped.
                Assert.Equal(" (" + count + " / " + count + ")", app.Invoke(() => app.Get<ToolStripItem>("statusLabel").Text));
                // At most one output per processor, so fewer files than rows may be written.
                Assert.InRange(Outputs(DesktopOut).Length, 0, Environment.ProcessorCount);
                Assert.False(app.MessageBoxOpen());
            }
        }
    }
}
