/*
 * xUnit tests that run the real form through AppSession, using the decode page: listing dropped
 * BPG files, running a batch, stopping one, scrolling and clearing. xUnit builds a new class
 * instance for each test, so the constructor's Reset gives every test fresh files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BPGPconv;
using VXNFramework.Controls.FormBasis.Graph;
using VXNFramework.Threads;
using Xunit;

namespace BPGconv.Tests
{
    public class DecodeTests
    {
        public DecodeTests()
        {
            TestEnvironment.Reset();
        }

        private static AppSession StartOnPageOne(params string[] files)
        {
            var app = new AppSession();
            // The page is switched before the drop, so the files reach the decode page rather than
            // the encode one.
            app.Invoke(() => { app.Get<TabControl>("Navigator").SelectedIndex = 1; });
            app.Drop("dropPanel", files);
            // Convert enabled and the drop area hidden mean the list has been filled.
            app.Until(() => app.Get<Button>("convertButton").Enabled && !app.Get<Control>("dropPanel").Visible);
            return app;
        }

        [Fact]
        public void Dropped_bpg_files_and_folders_list_once_each_with_name_and_size()
        {
            string x = TestEnvironment.File("x.bpg");
            string y = TestEnvironment.File("more/y.BPG");
            TestEnvironment.Image("more/z.png");
            TestEnvironment.File("more/n.txt");
            // The "more" folder holds y.BPG, z.png and n.txt, and only y.BPG is expected: the
            // extension match ignores case and other types are skipped.
            using (var app = StartOnPageOne(Path.Combine(TestEnvironment.Data, "more"), x))
            {
                Assert.Contains("BPG files", app.Invoke(() => app.Get<Control>("messageLabel").Text));
                string w = TestEnvironment.File("w.bpg");
                // x is dropped a second time, this time onto the grid, and must not be listed
                // twice, so three rows are expected and not four.
                app.Drop("decodeGrid", x, w);
                app.Until(() => app.Get<DataGridView>("decodeGrid").Rows.Count == 3);
                // Every file from TestEnvironment.File is 7 bytes long here, and the rows come
                // back sorted by name.
                Assert.Equal(new[] { "w.bpg|7||" + w + "|", "x.bpg|7||" + x + "|", "y.BPG|7||" + y + "|" }, app.Rows("decodeGrid"));
                // Decode drops never add rows to the encode list.
                Assert.Empty(app.Rows("fileGrid"));
            }
        }

        [Fact]
        public void Convert_runs_every_row_through_the_decoder_to_the_end_of_the_batch()
        {
            using (var app = StartOnPageOne(TestEnvironment.File("a.bpg"), TestEnvironment.File("b.bpg")))
            {
                app.Click("convertButton");
                // The summary box appears once the batch ends, with both counts at zero for these
                // files.
                Assert.Equal(("0 converted, 0 failed.", "Result"), app.CloseMessageBox());
                Assert.Equal(2, app.Invoke(() => app.Get<VXBPieGraph>("ProgressPie").CurrentValue));
                Assert.True(app.Get<Button>("clearButton").Enabled);
            }
        }

        [Fact]
        public void Convert_pressed_again_during_a_batch_stops_it()
        {
            // More rows than processors, so that rows are still waiting when the stop comes.
            int count = Environment.ProcessorCount + 3;
            using (var app = StartOnPageOne(Enumerable.Range(0, count).Select(i => TestEnvironment.File("f" + i + ".bpg")).ToArray()))
            {
                app.StartAndStop();
                Assert.Equal("Canceled", app.Invoke(() => app.Get<Control>("messageLabel").Text));
                // A stopped batch shows "Canceled" and no summary box.
                Assert.False(app.MessageBoxOpen());
            }
        }

        [Fact]
        public void A_finished_row_is_scrolled_to_the_top_of_the_list()
        {
            // Forty rows make the list taller than its view, so the grid can actually scroll row 2
            // to the top.
            using (var app = StartOnPageOne(Enumerable.Range(0, 40).Select(i => TestEnvironment.File("f" + i + ".bpg")).ToArray()))
            {
                const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
                // ConversionJob is private, so the job and its event argument are built by
                // reflection and OnItemProcessed is called with a null sender.
                var jobType = typeof(BPGconvForm).GetNestedType("ConversionJob", BindingFlags.NonPublic);
                object job = Activator.CreateInstance(jobType);
                jobType.GetField("RowIndex").SetValue(job, 2);
                var argType = typeof(VXNParallelProcessor<>.ProcessEventArg).MakeGenericType(jobType);
                object arg = Activator.CreateInstance(argType);
                argType.GetField("item").SetValue(arg, job);
                typeof(BPGconvForm).GetMethod("OnItemProcessed", flags).Invoke(app.Form, new[] { null, arg });
                Assert.Equal(2, app.Invoke(() => app.Get<DataGridView>("decodeGrid").FirstDisplayedScrollingRowIndex));
            }
        }

        [Fact]
        public void Clear_empties_only_the_current_page()
        {
            using (var app = StartOnPageOne(TestEnvironment.File("a.bpg")))
            {
                app.Invoke(() => { app.Get<TabControl>("Navigator").SelectedIndex = 0; });
                app.Drop("buttonPanel", TestEnvironment.Image("a.png"));
                app.Until(() => app.Get<DataGridView>("fileGrid").Rows.Count == 1);
                app.Invoke(() => { app.Get<TabControl>("Navigator").SelectedIndex = 1; });

                app.Click("clearButton");
                // Clear on the decode page empties only dropTable and shows its drop area again.
                app.Until(() => app.Get<DataGridView>("decodeGrid").Rows.Count == 0 && app.Get<Control>("dropPanel").Visible);
                Assert.False(app.Get<Button>("convertButton").Enabled);
                // The encode row added on page 0 survives the clear on page 1.
                Assert.Single(app.Rows("fileGrid"));

                app.Invoke(() => { app.Get<TabControl>("Navigator").SelectedIndex = 0; });
                app.Click("clearButton");
                app.Until(() => app.Get<DataGridView>("fileGrid").Rows.Count == 0 && app.Get<Control>("buttonPanel").Visible);
                Assert.False(app.Get<Button>("clearButton").Enabled);
            }
        }
    }
}
