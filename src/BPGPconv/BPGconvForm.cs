/*
 * Main window of a BPG conversion tool, built on Krypton toolkit controls. The constructor hides
 * the action controls, scales the side menu and status fonts to the screen DPI, applies the
 * default accent colour through FrameColor, and tries to obtain the Windows taskbar manager.
 * ApplyDisplaySettings loads the saved Config, attaches the menu panel, restores the window bounds
 * and sets opacity. RunConversion copies the current Config values into fields, works out the
 * output folder from SaveTo, and then hands ConvertQueuedFiles to VXNAsync.AsyncExecuter. Grid and
 * taskbar updates are passed through VXNAsync.Invoker with this form.
 */
using ComponentFactory.Krypton.Navigator;
using ComponentFactory.Krypton.Toolkit;
using BPGPconv.Properties;
using Microsoft.WindowsAPICodePack.Taskbar;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VXNFramework.Apps;
using VXNFramework.Async;
using VXNFramework.Controls.FormBasis.Button;
using VXNFramework.Controls.FormBasis.Dialog;
using VXNFramework.Controls.FormBasis.Graph;
using VXNFramework.Controls.FormBasis.Panel;
using VXNFramework.Controls.FormBasis.ProgressBar;
using VXNFramework.Graphic;
using VXNFramework.Threads;
using VXNFramework.Utilities;

namespace BPGPconv
{
    //==============================================================================
    public partial class BPGconvForm : KryptonForm
    {

        //==============================================================================
        // P/Invoke
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        //==============================================================================
        int currentDpi = 96;
        /// <summary>
        /// Reset to false at the start of each RunConversion; volatile so a read on another thread
        /// sees the most recent write without a lock.
        /// </summary>
        private volatile bool StopRequested;

        MenuPanel menuPanel;

        /// <summary>
        /// The colour fields stay Empty until the constructor assigns the accent colour; FrameColor
        /// returns early for an Empty colour, so passing one of these before then changes nothing.
        /// </summary>
        Color selectedColor = Color.Empty;
        Color idleColor = Color.Gray;
        Color accentDarkColor = Color.Empty;
        Color AccentColor = Color.Empty;

        /// <summary>
        /// Stays null when TaskbarManager.Instance throws PlatformNotSupportedException; both
        /// SetTaskProgress methods check for null first.
        /// </summary>
        TaskbarManager taskbarManager = null;               // 進捗表示用
        /// <summary>
        /// The encoding settings below are a snapshot taken from Config.Instance in RunConversion,
        /// so their initial values only hold until the first run.
        /// </summary>
        bool IsConverting;
        int ProcessedCount;
        int TotalFileCount;
        bool lossless;
        bool keepMetadata;
        bool limitedRange;
        bool hash;
        Config.HEVCEncoder encoder = Config.HEVCEncoder.X265;
        Config.BitDepth colorDepth;
        Config.ChromaFormat chromaFormat;
        Config.ColorSpace colorSpace;
        Config.BitDepth decodeColorDepth;
        int qualityLevel = 28;
        int compressionLevel = 25;
        Config.FormatType OutputFormat = Config.FormatType.JPEG;

        /// <summary>
        /// Static, so these prefix and suffix settings are shared by every instance of the form and
        /// are overwritten by each RunConversion.
        /// </summary>
        static bool UsePrefix;
        static bool UseSuffix;

        static string PrefixText;
        static string SuffixText;

        Config.SaveToType SaveTo;

        //==============================================================================
        // クラス変数
        VXNParallelProcessor<ConversionJob> encodeProcessor;

        /// <summary>
        /// Assigned only for the Desktop and Choose cases of SaveTo; any other SaveTo value keeps
        /// whatever value the field already had.
        /// </summary>
        string OutputFolder;

        object FileLock = new object();

        VXNParallelProcessor<ConversionJob> decodeProcessor;

        static string defaultInputPath;
        static string defaultOutputPath;
        static string ReportTitle;

        List<string> pendingFiles = new List<string>();
        /// <summary>
        /// With the initial value of 2, GetSizeBand returns 1.
        /// </summary>
        int fileCount = 2;
        bool isPaused;
        List<string> droppedPaths = new List<string>();

        //==============================================================================
        // コントロール
        private IContainer components;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabel;
        private ToolStripStatusLabel statusSizeLabel;
        private ToolStripStatusLabel statusTimeLabel;
        private ToolStripStatusLabel statusCountLabel;
        private KryptonManager kryptonManager;
        private KryptonPalette formPalette;
        private KryptonContextMenuItem removeMenuItem;
        private KryptonContextMenuItems contextMenuItems;
        private ColumnHeader fileColumnHeader;
        private ColumnHeader sizeColumnHeader;
        private KryptonContextMenuItems fileContextMenuItems;
        private KryptonContextMenuItems folderContextMenuItems;
        private ToolStripMenuItem clearMenuItem;
        private ToolStripStatusLabel statusTotalLabel;
        private KryptonPanel mainPanel;
        private DataTable fileTable;
        private DataColumn fileNameColumn;
        private DataColumn filePathColumn;
        private DataColumn fileTypeColumn;
        private DataColumn fileResultColumn;
        private DataColumn fileSizeColumn;
        private DataSet dataSet;
        private KryptonDataGridView fileGrid;
        private KryptonPanel gridPanel;
        private KryptonLabel emptyLabel;
        private KryptonPanel buttonPanel;
        private KryptonPanel mainContentPanel;
        private VXNImageButton addFilesButton;
        private DataColumn progressColumn;
        private KryptonNavigator Navigator;
        private KryptonPage encodePage;
        private KryptonPage decodePage;
        private KryptonPanel settingsPanel;
        private KryptonPanel dropPanel;
        private KryptonLabel previewLabel;
        private KryptonDataGridView decodeGrid;
        private VXNFlashBar topFlashBar;
        private VXNFlashBar bottomFlashBar;
        private DataTable dropTable;
        private DataColumn decodeNameColumn;
        private DataColumn decodeSizeColumn;
        private DataColumn decodeResultColumn;
        private DataColumn decodePathColumn;
        private DataColumn settingFlagColumn;
        private VXNSlideMenuPanel SideMenu;
        private Panel sideBarPanel;
        private KryptonLabel messageLabel;
        private VXNImageButton convertButton;
        private VXNImageButton clearButton;
        private VXBPieGraph ProgressPie;
        private DataGridViewTextBoxColumn gridIndexColumn;
        private DataGridViewTextBoxColumn gridNameColumn;
        private DataGridViewTextBoxColumn gridPathColumn;
        private DataGridViewTextBoxColumn gridSizeColumn;
        private DataGridViewTextBoxColumn gridStatusColumn;
        private DataGridViewTextBoxColumn gridProgressColumn;
        private DataGridViewTextBoxColumn gridResultColumn;
        private DataGridViewTextBoxColumn gridTimeColumn;
        private DataGridViewTextBoxColumn gridErrorColumn;
        private DataGridViewTextBoxColumn gridNoteColumn;
        private DataGridViewTextBoxColumn gridActionColumn;
        private VXNImageButton menuButton;
        private OpenFileDialog openFileDialog;

        //==============================================================================
        // パブリックメソッド
        public BPGconvForm()
        {
            //----------------------------
            // フォームデザインの初期化
            this.InitializeComponent();

            //----------------------------
            // 各コントロールの設定
            this.SuspendLayout();
            // These controls start hidden, and the constructor never makes them visible.
            this.clearButton.Visible = false;
            this.convertButton.Visible = false;
            this.sideBarPanel.Visible = false;
            this.messageLabel.Visible = false;
            this.menuButton.Visible = false;

            // メニューパネル初期表示位置
            this.SideMenu.SetMainPanel(this.mainContentPanel);
            this.SideMenu.Dock = DockStyle.Fill;
            this.mainContentPanel.Dock = DockStyle.Fill;

            this.SideMenu.MenuShownAfter += SideMenu_MenuShownAfter;

            //----------------------------
            // デフォルトカラーの設定
            Color color = Color.FromArgb(255, 0, 102);
            AccentColor = color;

            this.accentDarkColor = ControlPaint.Dark(color);

            // 影も消す
            this.formPalette.FormStyles.FormMain.StateCommon.Border.Draw = InheritBool.False;

            // フォームの影、選択中のカラーを登録する
            FrameColor(color);
            this.selectedColor = color;

            //----------------------------
            // 各パネルのサイズ、位置を登録
            // 円グラフ
            this.ProgressPie.Size = new Size(40, 40);
            this.ProgressPie.Location = new Point(50, 0);
            this.clearButton.Location = new Point(12, 8);
            this.ProgressPie.InitialVisibled = false;

            //----------------------------
            // メニューパネル横幅を画面DPIに合わせて調整
            using (Graphics g = this.CreateGraphics())
            {
                // rate = (dpi + 3) / 96, so it is above 1 even at 96 DPI: 99/96 ≈ 1.031. For
                // example, an ItemHeight of 40 becomes 41 because the cast to int truncates 41.25.
                // At 144 DPI the rate is 147/96 ≈ 1.531.
                currentDpi = (int)g.DpiX;
                var rate = (currentDpi + 3) / 96.0;
                this.SideMenu.ItemHeight = (int)(this.SideMenu.ItemHeight * rate);
                var font = this.statusLabel.Font;
                // Font sizes are divided by the same rate, so they shrink as DPI rises: a 9pt font
                // becomes about 8.73pt at 96 DPI and about 5.88pt at 144 DPI. The Font(name, size)
                // constructor keeps only the family and size, so the style becomes regular.
                this.statusLabel.Font = new Font(font.Name, (float)(font.Size * (1.0 / rate)));
                this.messageLabel.StateCommon.ShortText.Font = new Font(this.messageLabel.StateCommon.ShortText.Font.Name,
                                                                        (float)(this.messageLabel.StateCommon.ShortText.Font.Size * (1.0 / rate)));
            }
            // Ends the SuspendLayout block opened before the controls were adjusted, so the layout
            // is done once after all the size changes.
            this.ResumeLayout();

            //----------------------------
            // タスクバー表示の初期化
            try
            {
                // On platforms without taskbar support this throws PlatformNotSupportedException,
                // which is caught and leaves taskbarManager null.
                taskbarManager = TaskbarManager.Instance;
            }
            catch (PlatformNotSupportedException)
            {
            }
        }

        public void FrameColor(Color color)
        {
            // An Empty colour leaves the whole palette untouched.
            if (color.IsEmpty)
            {
                return;
            }

            this.SuspendLayout();
            // Three shades come from the input: a darker one from ControlPaint.Dark, and two from
            // VXNColorUtil.Lighten with 60 and 240, used for hover/gradient and for text on the
            // accent.
            var dklight = ControlPaint.Dark(color);
            var l60 = VXNColorUtil.Lighten(color, 60);
            var l240 = VXNColorUtil.Lighten(color, 240);

            // A colour counts as light if its brightness is above 0.6, or if its hue is in (180,
            // 220] with saturation exactly 1. The default (255,0,102) has brightness 0.5 and hue
            // about 336, so it is not light and the grip uses the 60-lightened shade.
            bool light = false;
            if (color.GetBrightness() > 0.6)
            {
                light = true;
            }
            else if (color.GetHue() > 180 && color.GetHue() <= 220 && color.GetSaturation() == 1)
            {
                light = true;
            }

            // On a light accent the grip uses the darker shade, and on a dark accent it uses the
            // lighter one.
            var gripColor = light ? dklight : l60;
            this.topFlashBar.BackColor = color;
            this.bottomFlashBar.BackColor = color;

            // クリックされている時
            this.formPalette.ButtonStyles.ButtonFormClose.StatePressed.Back.Color1 = Color.LightGray;
            this.formPalette.ButtonStyles.ButtonFormClose.StatePressed.Border.Color1 = Color.LightGray;
            this.formPalette.ButtonStyles.ButtonForm.StatePressed.Back.Color1 = Color.LightGray;
            this.formPalette.ButtonStyles.ButtonForm.StatePressed.Border.Color1 = Color.LightGray;

            // コンテキストメニューのアイテムがマウスオーバーされている時
            ((PaletteDouble)this.formPalette.ContextMenu.StateHighlight.ItemHighlight).Back.Color1 = color;
            ((PaletteDouble)this.formPalette.ContextMenu.StateHighlight.ItemHighlight).Back.Color2 = color;

            // メニューバーの配色
            this.formPalette.ButtonStyles.ButtonCommon.StatePressed.Back.Color1 = dklight;
            this.formPalette.ButtonStyles.ButtonCommon.StatePressed.Back.Color2 = dklight;

            // クリックされている時のボタンインターフェース背景
            this.formPalette.ButtonStyles.ButtonInputControl.StatePressed.Back.Color1 = color;
            this.formPalette.ButtonStyles.ButtonInputControl.StatePressed.Back.Color2 = color;

            // クリックされている時のボタンスペック
            this.formPalette.ButtonStyles.ButtonButtonSpec.StatePressed.Back.Color1 = color;
            this.formPalette.ButtonStyles.ButtonButtonSpec.StatePressed.Back.Color2 = color;

            // DataGridViewのSelection
            this.fileGrid.RowsDefaultCellStyle.SelectionBackColor = color;
            this.fileGrid.RowsDefaultCellStyle.SelectionForeColor = l240;
            this.decodeGrid.RowsDefaultCellStyle.SelectionBackColor = color;
            this.decodeGrid.RowsDefaultCellStyle.SelectionForeColor = l240;

            // アクティブなタブの配色
            this.formPalette.TabStyles.TabCommon.StateSelected.Back.Color1 = color;
            this.formPalette.TabStyles.TabCommon.StateSelected.Back.Color2 = color;
            this.formPalette.TabStyles.TabCommon.StateSelected.Content.ShortText.Color1 = l240;

            // TabMenu Hover
            this.formPalette.TabStyles.TabCommon.StateTracking.Back.Color1 = l60;
            this.formPalette.TabStyles.TabCommon.StateTracking.Back.Color2 = l60;
            this.formPalette.TabStyles.TabCommon.StateTracking.Content.ShortText.Color1 = l240;

            // Grip
            this.formPalette.ToolMenuStatus.Grip.GripLight = gripColor;

            // MenuBar Border
            this.formPalette.ButtonStyles.ButtonCommon.StateTracking.Border.Color1 = l60;
            this.formPalette.ButtonStyles.ButtonCommon.StateTracking.Border.Color2 = l60;

            // Titlebar
            this.formPalette.FormStyles.FormCommon.StateActive.Border.Color1 = color;
            this.formPalette.FormStyles.FormCommon.StateActive.Border.Color2 = color;

            // Progress
            this.topFlashBar.BeginColor = l60;
            this.topFlashBar.EndColor = color;
            this.bottomFlashBar.BeginColor = l60;
            this.bottomFlashBar.EndColor = color;

            this.ResumeLayout();
        }

        /// <summary>
        /// Both action buttons are disabled and the message text is set before the config is read.
        /// LoadConfig must run first because the window bounds and opacity below come from
        /// Config.Instance.
        /// </summary>
        private void ApplyDisplaySettings(object sender, EventArgs e)
        {
            clearButton.EnabledButton = false;
            convertButton.EnabledButton = false;
            messageLabel.Text = Messages.LocalizedMessage06();

            LoadConfig();

            menuPanel = new MenuPanel();
            SideMenu.SetMenuPanel(menuPanel);

            // The saved position and size are rebuilt into a Rectangle; RestoreWindowBounds
            // decides whether they are still usable.
            RestoreWindowBounds(new Rectangle(Config.Instance.WindowsPositionX,
                                              Config.Instance.WindowsPositionY,
                                              Config.Instance.WindowsSizeWidth,
                                              Config.Instance.WindowsSizeHeight));

            // TransparencyEffect gives 0.9 opacity and returns; otherwise the form is fully
            // opaque.
            if (Config.Instance.TransparencyEffect)
            {
                this.Opacity = 0.9;
                return;
            }
            this.Opacity = 1.0;
        }

        public void SetTaskProgressState(TaskbarProgressBarState style)
        {
            // Without a taskbar manager the call does nothing.
            if (taskbarManager is null) return;

            // The state change is run through VXNAsync.Invoker with this form, so callers on any
            // thread use the same path.
            VXNAsync.Invoker(this, () =>
            {
                taskbarManager.SetProgressState(style);
            });
        }

        public void SetTaskProgressValue(int currentValue, int maximumValue)
        {
            if (taskbarManager is null) return;

            // The current and maximum values are passed to the taskbar unchanged, with no range
            // checks here.
            VXNAsync.Invoker(this, () =>
            {
                taskbarManager.SetProgressValue(currentValue, maximumValue);
            });
        }

        private void RestoreWindowBounds(Rectangle rect)
        {
            // Only the primary screen's bounds are checked, so a window saved on another monitor
            // fails the test and falls back to the default size.
            Rectangle screen = Screen.PrimaryScreen.Bounds;

            // 画面内に収まっていれば前回の位置とサイズを復元する
            if (screen.Contains(rect))
            {
                // Rectangle.Contains requires the whole saved rectangle to lie inside the screen.
                // For example, (1800,100,400,300) on a 1920x1080 screen runs past the right edge,
                // so the form gets 800x600 at (560,240).
                this.Size = new Size(rect.Width, rect.Height);
                this.Location = new Point(rect.X, rect.Y);
                return;
            }

            // 収まっていなければ既定サイズで画面中央に表示する
            this.Size = new Size(800, 600);
            this.Location = new Point(screen.Width / 2 - this.Size.Width / 2,
                                      screen.Height / 2 - this.Size.Height / 2);
        }




        // ---+-------------------------------------+--- //
        // ---+                                     +--- //
        // ---+          設定ファイル処理           +--- //
        // ---+                                     +--- //
        // ---+-------------------------------------+--- //
        private void LoadConfig()
        {
            // A load failure is retried once with the overload that takes an empty path. If that
            // also throws, the exception reaches the caller and Config.Instance stays unchanged.
            try
            {
                Config.Instance = (Config)VXNConfigManagerLegacy.LoadBIN(typeof(Config));   // 1つ目の引数型で保存された実体ファイルを読み出し
            }
            catch (Exception)
            {
                // 読み出せない場合は、パスを空にして読み直す
                Config.Instance = (Config)VXNConfigManagerLegacy.LoadBIN("", typeof(Config));
            }
        }
        private void SaveConfig()
        {
            // Writes whatever Config.Instance currently holds, with no error handling here.
            VXNConfigManagerLegacy.SaveBIN(Config.Instance);
        }

        //---+---------------------------+---//
        //---+                           +---//
        //---+  変換の開始               +---//
        //---+                           +---//
        //---+---------------------------+---//
        private void RunConversion()
        {
            // The whole run setup is guarded, so any exception restores the UI and shows its
            // message instead of leaving the controls disabled.
            try
            {
                // An empty grid returns at once, before any UI or counters change.
                if (this.fileGrid.RowCount < 1)
                {
                    return;
                }

                // The UI is prepared before the stop flag, counters and pie are reset.
                VXNAsync.Invoker(this, PrepareConversionUi);

                StopRequested = false;
                // TotalFileCount is taken from the grid row count at the moment the run starts.
                TotalFileCount = this.fileGrid.Rows.Count;
                ProcessedCount = 0;
                this.ProgressPie.CurrentValue = 0;
                this.ProgressPie.PieForeColor = AccentColor;
                this.ProgressPie.AlertColor = AccentColor;
                // Pushes 0 out of the pie's Maximum to the taskbar so it starts empty.
                SetTaskProgressValue(this.ProgressPie.CurrentValue, this.ProgressPie.Maximum);

                //---+-----------------------------+---//
                // 設定値の取得
                SaveTo = Config.Instance.SaveTo;
                UsePrefix = Config.Instance.UsePrefix;
                UseSuffix = Config.Instance.UseSufix;
                SuffixText = Config.Instance.SufixText;
                PrefixText = Config.Instance.PrefixText;
                qualityLevel = Config.Instance.QualityLevel;
                lossless = Config.Instance.Lossless;
                limitedRange = Config.Instance.LimitedRangeForEnc;
                keepMetadata = Config.Instance.KeepMetaDeataForEnc;
                hash = Config.Instance.HashForEnc;
                compressionLevel = Config.Instance.CompressionLevel;
                colorSpace = Config.Instance.ColorSpaceForEnc;
                chromaFormat = Config.Instance.ChromaFormatForEnc;
                colorDepth = Config.Instance.ColorDepthForEnc;
                encoder = Config.Instance.Encoder;

                // Check exist SaveTo parameter
                switch (SaveTo)
                {
                    case Config.SaveToType.Desktop:
                        // Output goes into a bpgconv.out folder on the desktop. The path is passed
                        // through VXNFileUtil.DirectoryDupReName and then created only if it does
                        // not already exist.
                        string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        OutputFolder = Path.Combine(desktopPath, @"bpgconv.out");
                        OutputFolder = VXNFileUtil.DirectoryDupReName(OutputFolder);
                        if (!Directory.Exists(OutputFolder))
                        {
                            Directory.CreateDirectory(OutputFolder);
                        }
                        break;
                    case Config.SaveToType.Choose:
                        // The folder dialog starts at the desktop and is shown with IntPtr.Zero as
                        // the owner handle.
                        VXNFolderSelectDialog folderSelectDialog = new VXNFolderSelectDialog();

                        //---+-----------------------------------+---//
                        // ダイアログの設定
                        //---+-----------------------------------+---//

                        // ダイアログのタイトルの設定
                        folderSelectDialog.Title = @"BPGファイル保存先";

                        // 初期ディレクトリの設定
                        folderSelectDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                        // フォルダ選択ダイアログを表示し、OKなら選択されたフォルダを保存先にし、キャンセルなら画面を戻して終了する。
                        if (folderSelectDialog.ShowDialog(IntPtr.Zero))
                        {
                            OutputFolder = folderSelectDialog.FileName;
                        }
                        else
                        {
                            // Cancelling restores the UI and returns before the taskbar state
                            // changes or ConvertQueuedFiles is started.
                            VXNAsync.Invoker(this, RestoreUiAfterCancel);
                            return;
                        }
                        break;
                }

                // The taskbar shows an indeterminate state until the actual progress values are
                // reported.
                SetTaskProgressState(TaskbarProgressBarState.Indeterminate);

                VXNAsync.Invoker(this, ShowProgressUi);
                // ConvertQueuedFiles is handed to VXNAsync.AsyncExecuter only after OutputFolder
                // and all the settings fields have been filled.
                VXNAsync.AsyncExecuter(ConvertQueuedFiles);
            }
            catch (Exception ex)
            {
                // Both the UI restore and the error message run in one Invoker call, so the
                // message appears after the controls are reset.
                VXNAsync.Invoker(this, () => { RestoreUiAfterCancel(); ShowStatusMessage(ex.Message); });
            }
        }

        /// <summary>
        /// Maps fileCount to a band value, and the result is not monotonic: 2 or less gives 1, 3
        /// gives 4, 4 to 25 gives 3, 26 to 49 gives 2, and 50 or more gives 25. For example,
        /// fileCount 30 skips every earlier test and reaches the final branch, returning 2.
        /// </summary>
        int GetSizeBand()
        {
            if (fileCount <= 2)
            {
                return 1;
            }
            else if (fileCount <= 3)
            {
                return 4;
            }
            else if (fileCount <= 25)
            {
                return 3;
            }
            else if (fileCount >= 50)
            {
                return 25;
            }
            else
            {
                return 2;
            }
        }
    }
}
