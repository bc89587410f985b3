using System;
using System.IO;
using System.Windows.Forms;
using BPGPconv.Properties;
using ComponentFactory.Krypton.Toolkit;
using VXNFramework.Animation;
using VXNFramework.Async;
using VXNFramework.Controls.FormBasis.VersionCheck;
using VXNFramework.Threads;

namespace BPGPconv
{
    public partial class BPGconvForm : KryptonForm
    {
        private const string BPGPCONV_TOOL_OPERATION_START = "Converting";

        #region Startup

        private void RunStartupTask()
        {
            VXNAsync.Invoker(this, this.CheckForUpdates);
        }

        private void RunStartupTask2()
        {
            VXNAsync.Invoker(this, this.OpenAppFolder);
        }

        private void SideMenu_MenuShownAfter(object sender, EventArgs e)
        {
            this.menuPanel.SelectedObject = Config.Instance;
        }

        #endregion

        #region Conversion steps

        private void ConvertQueuedFiles()
        {
            KeepMenuOpen = true;
            batchProcessor = new VXNParallelProcessor<ConversionJob>();
            batchProcessor.BeforeProcess += OnBeforeProcess;
            batchProcessor.AfterProcess += OnAfterProcess;
            batchProcessor.ThreadCompleted += OnThreadCompleted;
            RunJobs(batchProcessor, this.fileGrid, 4, ConvertItem);
        }

        private void ExecuteBatch()
        {
            KeepMenuOpen = true;
            Processor = new VXNParallelProcessor<ConversionJob>();
            Processor.BeforeProcess += OnBeforeProcess2;
            Processor.AfterProcess += OnItemProcessed;
            Processor.ThreadCompleted += OnProcessCompleted;
            RunJobs(Processor, this.FileGrid, 3, ConvertFile);
        }

        /// <summary>
        /// Queues one job per grid row (Label the row's path, Size the row index) and runs them.
        /// </summary>
        private void RunJobs(VXNParallelProcessor<ConversionJob> processor, DataGridView grid, int pathColumn,
                             Action<ConversionJob> work)
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                processor.Add(new ConversionJob { Label = (string)row.Cells[pathColumn].Value, Size = row.Index });
            }
            processor.Run(work);
        }

        private void PrepareConversionUi()
        {
            this.clearButton.EnabledButton = false;
            this.ProgressPie.Maximum = this.fileGrid.Rows.Count;
        }

        private void PrepareBatchUi()
        {
            this.clearButton.EnabledButton = false;
            this.ProgressPie.Maximum = this.FileGrid.Rows.Count;
        }

        private void ShowProgressUi()
        {
            this.ProgressPie.Visible = true;
        }

        private void ShowBatchRunning()
        {
            this.ShowProgressUi();
        }

        private void RestoreUiAfterCancel()
        {
            this.clearButton.EnabledButton = true;
        }

        private void CancelBatchUi()
        {
            this.RestoreUiAfterCancel();
        }

        private void ShowStopRequested()
        {
            this.convertButton.Enabled = false;
            this.VXNToolMessage("Stopping");
        }

        private void ShowBatchStopRequested()
        {
            this.ShowStopRequested();
        }

        private void ShowAborted()
        {
            this.VXNToolMessage("Canceled");
        }

        private void RefreshAfterCompletion()
        {
            this.convertButton.Enabled = true;
            this.clearButton.EnabledButton = true;
            this.FileGrid.Refresh();
        }

        private void RunConversionAfterMenu()
        {
            this.RunConversion();
        }

        private void StartBatchAfterMenu()
        {
            this.StartBatch();
        }

        private void outputCompleted(int rowIndex, long newSize, double ratio, string note)
        {
            this.fileGrid[3, rowIndex].Value = newSize + " (" + ratio.ToString("0.0") + "% saved) " + note;
        }

        private void VXNToolMessage(string text)
        {
            this.statusLabel2.Text = text;
        }

        private DialogResult Messageボックスinput(string text, string caption, bool q)
        {
            return MessageBox.Show(this, text, caption, q ? MessageBoxButtons.YesNo : MessageBoxButtons.OK);
        }

        #endregion

        #region Workers

        private sealed class FileListWorker
        {
            public string[] Files;
            public BPGconvForm Owner;

            /// <summary>
            /// Scans every path, then updates the buttons and the drop area once on the UI thread.
            /// </summary>
            public void InvokeUpdate()
            {
                foreach (string file in Files)
                {
                    Owner.ScanPathRecursive(file);
                }

                if (Owner.IsHandleCreated)
                {
                    Owner.Invoke(new MethodInvoker(UpdateControls));
                }
            }

            private void UpdateControls()
            {
                bool listed = Owner.fileGrid.Rows.Count > 0;
                if (listed)
                {
                    Owner.clearButton.EnabledButton = true;
                    Owner.convertButton.EnabledButton = true;
                }
                Owner.buttonPanel.Visible = !listed;
            }
        }

        private sealed partial class DropFilesWorker
        {
            public string[] Files;
            public BPGconvForm Owner;
        }

        private sealed class FileTypeInfo
        {
            public string Extension;
        }

        private sealed class FileEntry
        {
            public FileTypeInfo TypeInfo;
            public DropPathItem Context;
            public string Name;
            public FileInfo File;

            public void AddFileRow()
            {
                Context.Owner.fileTable.Rows.Add(new object[] {
                    Name,
                    TypeInfo.Extension,
                    File.Length,
                    "",
                    Context.FileName }
                );
            }
        }

        private sealed class PathHandler
        {
            public string Path;
            public BPGconvForm Owner;

            public void InvokeUpdate()
            {
                Owner.statusLabel.Text = Path;
            }
        }

        /// <summary>
        /// The intro's steps run off the UI thread and reveal the controls that the constructor hides.
        /// </summary>
        private sealed class IntroAnimation
        {
            public BPGconvForm Owner;
            public VXNStoryBoard StoryBoard;

            public void Step1() { Reveal(Owner.sideBarPanel); }

            public void Step2() { Reveal(Owner.menuButton); }

            public void Step3() { Reveal(Owner.convertButton); }

            public void Step4() { Reveal(Owner.clearButton); }

            public void Step5() { Reveal(Owner.statusLabel2); }

            public void Step6()
            {
                VXNAsync.Invoker(Owner, () => Owner.UpdateButtonStates(Owner, EventArgs.Empty));
            }

            private void Reveal(Control control)
            {
                VXNAsync.Invoker(Owner, () => control.Visible = true);
            }
        }

        private sealed class VersionCheckState
        {
            public bool Enabled;
            public string ServerVersion;
        }

        private sealed class VersionDialogState
        {
            public VersionCheckState CheckState;
            public VXNVersionCheckFormEX Form;

            public void OnDialogResult(object sender, EventArgs e)
            {
                Form.Close();
            }
        }

        #endregion

        #region Decode outcomes

        /// <summary>
        /// Shows a decode job's outcome on FileGrid, as ConvertItem does on fileGrid.
        /// </summary>
        private sealed class ActionContext
        {
            public BPGconvForm Form;
            public int RowIndex;

            public void ShowCanceled() { Form.VXNToolMessage("Canceled"); }

            public void ShowFileNotFound() { Form.VXNToolMessage("Failed"); }

            public void ShowConverting() { Form.VXNToolMessage(BPGPCONV_TOOL_OPERATION_START + " " + RowIndex); }

            public void ShowDecodeError() { ShowError(Messages.LocalizedMessage12()); }

            public void ShowMoveError() { ShowError(Messages.OutPathError); }

            public void ShowTempDeleteError() { ShowError(Messages.config_locking); }

            public void ShowOutputMissing() { ShowError(Messages.OutPathError); }

            private void ShowError(string text)
            {
                Form.FileGrid.Rows[RowIndex].ErrorText = text;
            }
        }

        private sealed class ProgressTracker
        {
            public ActionContext Context;
            public long NewSize;
            public double Ratio;

            public void ShowResult()
            {
                Context.Form.FileGrid[2, Context.RowIndex].Value = NewSize + " (" + Ratio.ToString("0.00") + ")";
            }
        }

        private sealed class ProgressState
        {
            public BPGconvForm Form;
            public int RowIndex;

            public void UpdateRow()
            {
                Form.FileGrid.FirstDisplayedScrollingRowIndex = RowIndex;
            }
        }

        private sealed class BatchState
        {
            public BPGconvForm Form;
            public int CompletedCount;
            public int ErrorCount;

            /// <summary>
            /// Counts the rows with a result and those with an error, and shows both.
            /// </summary>
            public void Run()
            {
                VXNAsync.Invoker(Form, () =>
                {
                    foreach (DataGridViewRow row in Form.FileGrid.Rows)
                    {
                        if (!string.IsNullOrEmpty(row.Cells[2].Value as string))
                        {
                            CompletedCount++;
                        }
                        if (!string.IsNullOrEmpty(row.ErrorText))
                        {
                            ErrorCount++;
                        }
                    }
                    Form.Messageボックスinput(string.Format(Messages.LocalizedMessage09(), CompletedCount, ErrorCount),
                                            Messages.LocalizedMessage07(), q: false);
                });
            }
        }

        #endregion
    }
}
