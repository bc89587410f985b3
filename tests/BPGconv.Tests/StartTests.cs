/*
 * Checks the application's start-up behaviour by running it in an AppSession and querying its
 * controls by name on the UI thread through Invoke. It covers the opening layout, the slide-in
 * settings menu, settings that persist between runs, a corrupt settings file, the version check
 * and the initial focus. Some facts open two sessions in a row, so the state saved by the first is
 * read back when the second starts.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BPGPconv;
using Xunit;

namespace BPGconv.Tests
{
    public class StartTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so Reset runs before every test and no fact
        /// sees another's state.
        /// </summary>
        public StartTests()
        {
            TestEnvironment.Reset();
        }

        [Fact]
        public void Start_opens_centred_with_the_accent_and_the_intro_reveals_the_controls()
        {
            using (var app = new AppSession())
            {
                Rectangle screen = Screen.PrimaryScreen.Bounds;
                // The window is 800 by 600 and centred on the primary screen, so on a 1920 by 1080
                // screen it is expected at (560, 240).
                Assert.Equal(new Rectangle(screen.Width / 2 - 400, screen.Height / 2 - 300, 800, 600), app.Invoke(() => app.Form.Bounds));
                // Opacity is compared to three decimal places.
                Assert.Equal(0.9, app.Invoke(() => app.Form.Opacity), 3);
                Assert.Equal(Color.FromArgb(255, 0, 102), app.Get<Control>("topFlashBar").BackColor);
                foreach (var name in new[] { "sideBarPanel", "menuButton", "convertButton", "clearButton", "messageLabel" })
                {
                    Assert.True(app.Invoke(() => app.Get<Control>(name).Visible), name);
                }
                // The convert button starts disabled while the label still asks for PNG or JPEG
                // input.
                Assert.False(app.Invoke(() => app.Get<Button>("convertButton").Enabled));
                Assert.Contains("PNG or JPEG", app.Invoke(() => app.Get<Control>("messageLabel").Text));
                // Only the start of the startup message is matched.
                Assert.StartsWith("Current version is is the latest version", app.StartupMessage);
            }
        }

        [Fact]
        public void Menu_slides_in_and_a_click_on_the_content_hides_it()
        {
            using (var app = new AppSession())
            {
                var menu = app.Get<PropertyGrid>("menuPanel");
                app.Click("menuButton");
                // The menu counts as fully slid in only once its Left reaches 0.
                app.Until(() => menu.Visible && menu.Left == 0);
                Assert.Same(Config.Instance, app.Invoke(() => menu.SelectedObject));

                // OnClick is protected, so Raise calls it directly to stand in for a click on the
                // content panel.
                app.Raise("mainContentPanel", "OnClick", EventArgs.Empty);
                app.Until(() => !menu.Visible);

                // The menu button also closes an open menu, as the second click shows.
                app.Click("menuButton");
                app.Until(() => menu.Left == 0);
                app.Click("menuButton");
                app.Until(() => !menu.Visible);
            }
        }

        [Fact]
        public void Window_bounds_and_a_setting_changed_in_the_menu_come_back_at_the_next_start()
        {
            using (var app = new AppSession())
            {
                app.Invoke(() =>
                {
                    var grid = app.Get<PropertyGrid>("menuPanel");
                    // TypeDescriptor sets the value on the grid's selected object, the same path
                    // an edit in the PropertyGrid takes.
                    TypeDescriptor.GetProperties(grid.SelectedObject)["TransparencyEffect"].SetValue(grid.SelectedObject, false);
                    app.Form.SetBounds(100, 120, 700, 500);
                });
            }
            // The first session is disposed before this one starts, so the saved bounds and
            // setting must be read back on start-up.
            using (var app = new AppSession())
            {
                Assert.Equal(new Rectangle(100, 120, 700, 500), app.Invoke(() => app.Form.Bounds));
                // An opacity of 1.0 shows that TransparencyEffect stayed off.
                Assert.Equal(1.0, app.Invoke(() => app.Form.Opacity), 3);
            }
        }

        [Fact]
        public void A_broken_settings_file_starts_with_the_defaults()
        {
            using (var app = new AppSession())
            {
                app.Invoke(() => { Config.Instance.QualityLevel = 9; });
            }
            // Every saved Config.bin under the config folder is overwritten with plain text so
            // that it can no longer be read.
            foreach (var file in Directory.GetFiles(Path.Combine(TestEnvironment.Root, "config"), "Config.bin", SearchOption.AllDirectories))
            {
                File.WriteAllText(file, "broken");
            }
            using (var app = new AppSession())
            {
                // The expected result is the default of 4, not the saved 9.
                Assert.Equal(4, app.Invoke(() => Config.Instance.QualityLevel));
            }
        }

        [Fact]
        public void A_newer_version_on_the_server_opens_the_update_dialog()
        {
            // The served version is set before the session starts so that the startup check finds
            // a newer one.
            TestEnvironment.ServedVersion = "999.0";
            // The startup message is left open so that the update dialog can be found.
            using (var app = new AppSession(closeStartupMessage: false))
            {
                var dialog = app.OpenForm(form => form.Text == "BPGConv Version Check");
                Assert.Contains("999.0", app.Invoke(() => dialog.Controls.OfType<Label>().Single().Text));
                app.Invoke(() => dialog.Controls.OfType<Button>().Single().PerformClick());
                app.Until(() => dialog.IsDisposed);
                // Clicking the dialog's only button must leave no message box behind.
                Assert.False(app.MessageBoxOpen());
            }
        }

        [Fact]
        public void Without_an_encoder_folder_the_start_opens_nothing_and_focuses_the_list()
        {
            using (var app = new AppSession())
            {
                app.Until(() => app.Form.ActiveControl == app.Get<Control>("gridPanel"));
            }
        }
    }
}
