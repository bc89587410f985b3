// Stand-in for the maker's own VXNFramework controls (never fetched): an image button, a folder
// dialog, a pie graph, a slide-in menu panel, a gradient bar and a story board that plays steps,
// with only the members that BPGconv calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using VXNFramework.Logging;

namespace VXNFramework.Controls.FormBasis.Button
{
    public class VXNImageButton : System.Windows.Forms.Button
    {
        public bool EnabledButton
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
    }
}

namespace VXNFramework.Controls.FormBasis.Dialog
{
    public class VXNFolderSelectDialog
    {
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; private set; }

        /// <summary>
        /// Shows a folder browser; true when a folder was chosen with OK.
        /// </summary>
        public bool ShowDialog(IntPtr owner)
        {
            using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}

namespace VXNFramework.Controls.FormBasis.Graph
{
    /// <summary>
    /// Draws CurrentValue of Maximum as a pie in PieForeColor.
    /// </summary>
    public class VXBPieGraph : Control
    {
        private int currentValue;
        private bool initialVisibled = true;

        public int Maximum { get; set; } = 100;
        public Color PieForeColor { get; set; } = Color.Gray;
        public Color AlertColor { get; set; }

        public int CurrentValue
        {
            get { return currentValue; }
            set
            {
                currentValue = value;
                if (IsHandleCreated)
                {
                    BeginInvoke(new MethodInvoker(Invalidate));
                }
            }
        }

        /// <summary>
        /// Whether the graph shows at the start and after Reset.
        /// </summary>
        public bool InitialVisibled
        {
            get { return initialVisibled; }
            set
            {
                initialVisibled = value;
                Visible = value;
            }
        }

        public void Reset()
        {
            CurrentValue = 0;
            Visible = initialVisibled;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var bounds = new Rectangle(2, 2, Width - 5, Height - 5);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var pen = new Pen(PieForeColor))
            using (var brush = new SolidBrush(PieForeColor))
            {
                e.Graphics.DrawEllipse(pen, bounds);
                if (Maximum > 0 && currentValue > 0)
                {
                    e.Graphics.FillPie(brush, bounds, -90, 360f * Math.Min(currentValue, Maximum) / Maximum);
                }
            }
        }
    }
}

namespace VXNFramework.Controls.FormBasis.Panel
{
    /// <summary>
    /// Holds the main panel and slides the menu panel in from the left over it.
    /// </summary>
    public class VXNSlideMenuPanel : System.Windows.Forms.Panel
    {
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 15 };
        private Control menu;
        private Action afterHide;

        public event EventHandler MenuShownAfter;

        public int ItemHeight { get; set; } = 40;
        public bool IsMenuShown { get; private set; }

        public bool VisibleMenu
        {
            get { return IsMenuShown; }
        }

        public VXNSlideMenuPanel()
        {
            timer.Tick += Slide;
        }

        public void SetMainPanel(Control panel)
        {
            Controls.Add(panel);
        }

        public void SetMenuPanel(Control panel)
        {
            menu = panel;
            menu.Visible = false;
            menu.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            Controls.Add(menu);
        }

        public void ShowMenu2()
        {
            IsMenuShown = true;
            if (!menu.Visible)
            {
                menu.SetBounds(-menu.Width, 0, menu.Width, ClientSize.Height);
                menu.Visible = true;
            }
            menu.BringToFront();
            timer.Start();
        }

        /// <summary>
        /// Slides the menu out, then runs the action, if one is given.
        /// </summary>
        public void HideMenu2(Action after = null)
        {
            IsMenuShown = false;
            afterHide = after;
            timer.Start();
        }

        private void Slide(object sender, EventArgs e)
        {
            int step = Math.Max(menu.Width / 6, 1);
            if (IsMenuShown)
            {
                menu.Left = Math.Min(menu.Left + step, 0);
                if (menu.Left == 0)
                {
                    timer.Stop();
                    MenuShownAfter?.Invoke(this, EventArgs.Empty);
                }
                return;
            }
            menu.Left = Math.Max(menu.Left - step, -menu.Width);
            if (menu.Left == -menu.Width)
            {
                timer.Stop();
                menu.Visible = false;
                var after = afterHide;
                afterHide = null;
                after?.Invoke();
            }
        }
    }
}

namespace VXNFramework.Controls.FormBasis.ProgressBar
{
    /// <summary>
    /// A bar painted as a gradient from BeginColor to EndColor.
    /// </summary>
    public class VXNFlashBar : Control
    {
        public Color BeginColor { get; set; }
        public Color EndColor { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Width > 0 && Height > 0)
            {
                using (var brush = new LinearGradientBrush(ClientRectangle, BeginColor, EndColor, LinearGradientMode.Horizontal))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }
        }
    }
}

namespace VXNFramework.Animation
{
    /// <summary>
    /// Steps and pauses that PlayWithDispose plays in order on a background thread.
    /// </summary>
    public class VXNStoryBoard
    {
        private readonly List<Action> steps = new List<Action>();

        public void Add(Action step)
        {
            steps.Add(step);
        }

        public void AddInterval(int milliseconds)
        {
            steps.Add(() => Thread.Sleep(milliseconds));
        }

        /// <summary>
        /// Plays the steps once and empties the board.
        /// </summary>
        public void PlayWithDispose()
        {
            var play = steps.ToArray();
            steps.Clear();
            new Thread(() =>
            {
                try
                {
                    foreach (var step in play)
                    {
                        step();
                    }
                }
                catch (Exception ex)
                {
                    VXNLog.Fatal(ex, "VXNStoryBoard");
                }
            }) { IsBackground = true }.Start();
        }
    }
}
