/*
 * Event handlers for a borderless two-page converter window: page 0 collects PNG and JPEG images,
 * the other page collects .bpg files. A drop hands its path array to a worker that runs through
 * VXNAsync.AsyncExecuter and hides that page's drop panel. ScanPathRecursive and ScanDroppedPath
 * walk files and folders, filter by extension, and skip paths already in pendingFiles or
 * droppedPaths. They add grid rows through Invoke, because Control.Invoke runs the row code on the
 * UI thread. Other handlers play the startup animation, check for updates, move the window by
 * mouse, and save its bounds on close.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using VXNFramework.Animation;
using VXNFramework.Async;
using VXNFramework.Controls.FormBasis.VersionCheck;
using BPGPconv.Properties;

namespace BPGPconv
{
    public partial class BPGconvForm : KryptonForm
    {
        /// <summary>
        /// Win32 message for a left-button press in the non-client area; DragWindowOnMouseDown
        /// sends it to fake a title-bar press.
        /// </summary>
        private const int WM_NCLBUTTONDOWN = 0xA1;

        /// <summary>
        /// Hit-test value naming the caption, so the faked press starts a window move.
        /// </summary>
        private const int HT_CAPTION = 0x2;

        /// <summary>
        /// Runs PathHandler.InvokeUpdate on the UI thread and waits for it. If the window handle
        /// does not exist yet, the call does nothing.
        /// </summary>
        private void UpdatePathOnUi(string path)
        {
            var handler = new PathHandler();

            handler.Path = path;

            handler.Owner = this;

            if (this.IsHandleCreated == true)
            {
                this.Invoke(new MethodInvoker(handler.InvokeUpdate));
            }
        }

        /// <summary>
        /// The worker's InvokeUpdate runs off the UI thread, so the form stays responsive during a
        /// large drop. The button panel stays hidden until ResetPageState shows it again on page 0.
        /// </summary>
        private void StartFileProcessing(string[] files)
        {
            var worker = new FileListWorker();

            worker.Files = files;

            worker.Owner = this;

            this.buttonPanel.Visible = false;

            VXNAsync.AsyncExecuter(new Action(worker.InvokeUpdate));
        }

        private bool IsSupportedExtension(string extension)
        {
            // Matches the whole extension only, in any case: the images the encoder reads. ".PNG",
            // ".jpg" and ".jpeg" pass, but ".png2", ".bpg" or a missing extension does not.
            return System.Text.RegularExpressions.Regex.IsMatch(extension, "^\\.(png|jpe?g)$",
                                                                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Depth first: a folder's subfolders are scanned before its own files. So dropping folder
        /// A, which holds folder B and a.png, lists B's images before a.png. Paths that are neither
        /// a folder nor an existing file are silently dropped.
        /// </summary>
        private void ScanPathRecursive(string path)
        {
            var pathItem = new DropPathItem();

            pathItem.FileName = path;

            pathItem.Owner = this;

            if (System.IO.Directory.Exists(pathItem.FileName))
            {
                var directories = System.IO.Directory.GetDirectories(pathItem.FileName);

                foreach (var item in directories)
                {
                    this.ScanPathRecursive(item);
                }

                var files = System.IO.Directory.GetFiles(pathItem.FileName);

                foreach (var item in files)
                {
                    this.ScanPathRecursive(item);
                }

                return;
            }

            if (System.IO.File.Exists(pathItem.FileName) == false)
            {
                return;
            }

            var typeInfo = new FileTypeInfo();

            typeInfo.Extension = System.IO.Path.GetExtension(pathItem.FileName);

            // The check uses the full path, so a file reached twice through the same path gets
            // only one row.
            if (this.IsSupportedExtension(typeInfo.Extension) == false ||
                this.pendingFiles.Contains(pathItem.FileName) == true)
            {
                return;
            }

            var entry = new FileEntry();

            entry.TypeInfo = typeInfo;

            entry.Context = pathItem;

            entry.Name = System.IO.Path.GetFileName(pathItem.FileName);

            // Shortened only after the check, for display: ".png" becomes "PNG".
            typeInfo.Extension = typeInfo.Extension.Substring(1).ToUpper();

            entry.File = new FileInfo(pathItem.FileName);

            // Invoke returns only after the UI thread has added the row. Without a window handle,
            // no row is added but the path is still recorded below.
            if (this.IsHandleCreated == true)
            {
                this.Invoke(new MethodInvoker(entry.AddFileRow));
            }

            // Recording the path here makes later scans of it stop at the duplicate check until
            // ResetPageState clears pendingFiles.
            this.pendingFiles.Add(pathItem.FileName);
        }

        /// <summary>
        /// Without an effect other than None, WinForms does not raise the drop event, so Link is
        /// what lets files be dropped.
        /// </summary>
        private void OnFileDragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Link;
        }

        /// <summary>
        /// Clears only the page that is showing. Clearing the path set lets the same files be
        /// dropped again. The progress pie is reset on either page.
        /// </summary>
        private void ResetPageState(object sender, System.EventArgs e)
        {
            if (this.Navigator.SelectedIndex == 0)
            {
                this.fileTable.Rows.Clear();

                this.pendingFiles.Clear();

                this.StopRequested = true;

                this.clearButton.EnabledButton = false;

                this.convertButton.EnabledButton = false;

                this.buttonPanel.Visible = true;
            }
            else
            {
                this.dropTable.Rows.Clear();

                this.droppedPaths.Clear();

                this.StopRequested = true;

                this.clearButton.EnabledButton = false;

                this.convertButton.EnabledButton = false;

                this.dropPanel.Visible = true;
            }

            this.ProgressPie.Reset();
        }

        /// <summary>
        /// Only the left button moves the window. Releasing mouse capture first lets the window
        /// manager run its own move loop for the faked caption press.
        /// </summary>
        private void DragWindowOnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            ReleaseCapture();

            SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
        }

        /// <summary>
        /// Other data formats are ignored. FileDrop data is an array of full paths, and it may hold
        /// folders as well as files.
        /// </summary>
        private void OnGridFileDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            var files = (string[])e.Data.GetData(DataFormats.FileDrop);
            this.StartFileProcessing(files);
        }

        private void OnFileDragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Link;
        }

        /// <summary>
        /// Toggles the side menu on its VisibleMenu flag.
        /// </summary>
        private void OnMenuToggleClick(object sender, EventArgs e)
        {
            if (this.SideMenu.VisibleMenu == true)
            {
                this.SideMenu.HideMenu2();

                return;
            }

            this.SideMenu.ShowMenu2();
        }

        /// <summary>
        /// The story board waits one startup delay and then runs Step1 to Step4, each followed by
        /// the same interval. Step5 and Step6 follow with no interval between them.
        /// </summary>
        private void PlayIntroAnimation(object sender, EventArgs e)
        {
            var animation = new IntroAnimation();

            animation.Owner = this;

            var interval = App.DataTables.GetInt(34);

            animation.StoryBoard = new VXNStoryBoard();

            animation.StoryBoard.AddInterval(App.DataTables.GetInt(46));

            animation.StoryBoard.Add(animation.Step1);
            animation.StoryBoard.AddInterval(interval);

            animation.StoryBoard.Add(animation.Step2);
            animation.StoryBoard.AddInterval(interval);

            animation.StoryBoard.Add(animation.Step3);
            animation.StoryBoard.AddInterval(interval);

            animation.StoryBoard.Add(animation.Step4);
            animation.StoryBoard.AddInterval(interval);

            animation.StoryBoard.Add(animation.Step5);

            animation.StoryBoard.Add(animation.Step6);

            animation.StoryBoard.PlayWithDispose();

            // Both tasks are queued on background execution after PlayWithDispose is called.
            VXNAsync.AsyncExecuter(new Action(this.StartUpdateCheck));
            VXNAsync.AsyncExecuter(new Action(this.StartOpenAppFolder));
        }

        /// <summary>
        /// Looks for a BPGEncoder folder beside the executable and passes it to Process.Start only
        /// if it exists. Focus returns to gridPanel either way.
        /// </summary>
        private void OpenAppFolder()
        {
            var directory  = System.Windows.Forms.Application.ExecutablePath;

            directory = System.IO.Path.GetDirectoryName(directory);

            directory = System.IO.Path.Combine(directory, "BPGEncoder");

            if (System.IO.Directory.Exists(directory) == true)
            {
                System.Diagnostics.Process.Start(directory);
            }

            this.gridPanel.Select();
        }

        /// <summary>
        /// Compares the server's version with this build. When no update is needed, a message box
        /// shows the current ProductVersion. Otherwise a version dialog is shown.
        /// </summary>
        private void CheckForUpdates()
        {
            var checkState = new VersionCheckState();

            var cServerVersionRepositoryLink = "HTTPS://updates.example/BPGconv/main/BPGconv/About.cs";

            checkState.Enabled = true;

            // When the resolved language equals MatchedValue, a resource string replaces the
            // default repository location.
            if (App.LanguageSelector.ResolveLanguage().Equals(App.LanguageSelector.MatchedValue))
            {
                cServerVersionRepositoryLink = App.ResourceLoader.LookupString(27890);
            }

            checkState.ServerVersion = VXNVersionCheckManagerEx.GetServerVersion(
                App.ResourceLoader.LookupString(27896), cServerVersionRepositoryLink);

            if (VXNVersionCheckManagerEx.IsNeedVersionUp(checkState.ServerVersion) == false)
            {
                MessageBox.Show($"Current version is is the latest version(version : {Application.ProductVersion})\n");
                return;
            }

            var dialogState = new VersionDialogState();

            dialogState.CheckState = checkState;

            dialogState.Form = new VXNVersionCheckFormEX(checkState.ServerVersion);

            if (dialogState.Form == null)
            {
                return;
            }

            dialogState.Form.SetWindowTitle("BPGConv Version Check");

            // The result callback is attached before the status check, so dialogState receives
            // results from any dialog that is shown.
            dialogState.Form.DialogResultCallBack += dialogState.OnDialogResult;

            // A negative response status returns without showing the dialog.
            if (dialogState.Form.ResponseStatus < 0)
            {
                return;
            }

            dialogState.Form.Show();
        }

        private void HideMenuOnClick(object sender, System.EventArgs e)
        {
            if (this.SideMenu.VisibleMenu == true)
            {
                this.SideMenu.HideMenu2();
            }
        }

        /// <summary>
        /// Stores the form's position and size in Config when it closes and then persists them
        /// through SaveConfig.
        /// </summary>
        private void SaveWindowState(object sender, FormClosedEventArgs e)
        {
            Config.Instance.WindowsPositionX = this.Left;
            Config.Instance.WindowsPositionY = this.Top;

            Config.Instance.WindowsSizeWidth = this.Width;
            Config.Instance.WindowsSizeHeight = this.Height;

            this.SaveConfig();
        }

        /// <summary>
        /// Clear and convert are enabled only when the current page's grid has at least one row,
        /// and the message label is set for that page.
        /// </summary>
        private void UpdateButtonStates(object sender, EventArgs e)
        {
            if (this.Navigator.SelectedIndex == 0)
            {
                this.messageLabel.Text = Messages.LocalizedMessage06();

                this.clearButton.EnabledButton = this.fileGrid.Rows.Count > 0;
                this.convertButton.EnabledButton = this.fileGrid.Rows.Count > 0;
            }
            else
            {
                this.messageLabel.Text = Messages.LocalizedMessage03();

                this.clearButton.EnabledButton = this.decodeGrid.Rows.Count > 0;
                this.convertButton.EnabledButton = this.decodeGrid.Rows.Count > 0;
            }
        }

        /// <summary>
        /// The counterpart of OnGridFileDrop for the .bpg page.
        /// </summary>
        private void OnFilesDropped(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            var files = (string[])e.Data.GetData(DataFormats.FileDrop);
            this.StartDropProcessing(files);
        }

        /// <summary>
        /// Hides dropPanel; ResetPageState on the .bpg page shows it again.
        /// </summary>
        private void StartDropProcessing(string[] files)
        {
            var worker = new DropFilesWorker();

            worker.Files = files;

            worker.Owner = this;

            this.dropPanel.Visible = false;

            VXNAsync.AsyncExecuter(new Action(worker.InvokeUpdate));
        }

        /// <summary>
        /// Whole-extension match in any case: ".BPG" passes, but a file named "x.bpg.bak" does not,
        /// because its extension is ".bak".
        /// </summary>
        private bool IsSupportedDropExtension(string extension)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(extension, "^\\.bpg$",
                                                                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        private void OnDecodeDragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Link;
        }

        /// <summary>
        /// Same depth-first walk as ScanPathRecursive. The result is a DropFileEntry without type
        /// info, and the extension is not reformatted.
        /// </summary>
        private void ScanDroppedPath(string path)
        {
            var pathItem = new DropPathItem();

            pathItem.FileName = path;

            pathItem.Owner = this;

            if (System.IO.Directory.Exists(pathItem.FileName))
            {
                var directories = System.IO.Directory.GetDirectories(pathItem.FileName);

                foreach (var item in directories)
                {
                    this.ScanDroppedPath(item);
                }

                var files = System.IO.Directory.GetFiles(pathItem.FileName);

                foreach (var item in files)
                {
                    this.ScanDroppedPath(item);
                }

                return;
            }

            if (System.IO.File.Exists(pathItem.FileName) == false)
            {
                return;
            }

            var extension = System.IO.Path.GetExtension(pathItem.FileName);

            // Paths are checked against droppedPaths, which is separate from pendingFiles, so the
            // same path can be listed on both pages.
            if (this.IsSupportedDropExtension(extension) == false ||
                this.droppedPaths.Contains(pathItem.FileName) == true)
            {
                return;
            }

            var entry = new DropFileEntry();

            entry.Context = pathItem;

            entry.Name = System.IO.Path.GetFileName(pathItem.FileName);

            entry.File = new FileInfo(pathItem.FileName);

            // The path is recorded below even when there is no handle and therefore no row.
            if (this.IsHandleCreated == true)
            {
                this.Invoke(new MethodInvoker(entry.AddFileRow));
            }

            this.droppedPaths.Add(pathItem.FileName);
        }
    }
}
