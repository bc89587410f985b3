/*
 * Converts images to BPG on the first page (fileGrid) and BPG files back to images on the second
 * (decodeGrid). Each run adds one ConversionJob per grid row to a new VXNParallelProcessor and
 * hooks that direction's before, after and completion handlers. The helpers shown turn a job's row
 * index back into a grid row, to write a result, an error or a scroll position. FileListWorker
 * fills the encode list and then switches the buttons and drop area once. IsConverting is set
 * before any job is queued.
 */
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
        /// <summary>
        /// Joined with a row index by ActionContext.ShowConverting, e.g. "Converting 3".
        /// </summary>
        private const string BPGPCONV_TOOL_OPERATION_START = "Converting";

        #region Startup

        private void StartUpdateCheck()
        {
            VXNAsync.Invoker(this, this.CheckForUpdates);
        }

        private void StartOpenAppFolder()
        {
            VXNAsync.Invoker(this, this.OpenAppFolder);
        }

        private void SideMenu_MenuShownAfter(object sender, EventArgs e)
        {
            // menuPanel edits the shared Config.Instance directly, so a changed setting is read by
            // the next conversion.
            this.menuPanel.SelectedObject = Config.Instance;
        }

        #endregion

        #region Conversion steps

        private void ConvertQueuedFiles()
        {
            // A fresh processor per run means handlers attached in an earlier run are never
            // attached to this one.
            IsConverting = true;
            encodeProcessor = new VXNParallelProcessor<ConversionJob>();
            encodeProcessor.BeforeProcess += OnBeforeProcess;
            encodeProcessor.AfterProcess += OnAfterProcess;
            encodeProcessor.ThreadCompleted += OnThreadCompleted;
            // Column 4 is "Path" in fileTable (Name, Type, Size, Result, Path).
            RunJobs(encodeProcessor, this.fileGrid, 4, ConvertItem);
        }

        private void ExecuteBatch()
        {
            IsConverting = true;
            decodeProcessor = new VXNParallelProcessor<ConversionJob>();
            decodeProcessor.BeforeProcess += OnBeforeDecode;
            decodeProcessor.AfterProcess += OnItemProcessed;
            decodeProcessor.ThreadCompleted += OnProcessCompleted;
            // Column 3 is "Path" in dropTable, which has no Type column (Name, Size, Result,
            // Path).
            RunJobs(decodeProcessor, this.decodeGrid, 3, ConvertFile);
        }

        /// <summary>
        /// Queues one job per grid row (the row's path and index) and runs them.
        /// </summary>
        private void RunJobs(VXNParallelProcessor<ConversionJob> processor, DataGridView grid, int pathColumn,
                             Action<ConversionJob> work)
        {
            // Rows are taken in grid order, so the jobs are queued in the order the list is shown.
            foreach (DataGridViewRow row in grid.Rows)
            {
                // RowIndex is what later lets outputCompleted, ActionContext and ProgressState
                // find the row that belongs to this job.
                processor.Add(new ConversionJob { FilePath = (string)row.Cells[pathColumn].Value, RowIndex = row.Index });
            }
            // Run is called only after every row has been added, so the queue is complete before
            // work starts.
            processor.Run(work);
        }

        private void PrepareConversionUi()
        {
            this.clearButton.EnabledButton = false;
            // The pie's maximum is the row count, so with two rows it is full at 2, the value the
            // tests expect after a run.
            this.ProgressPie.Maximum = this.fileGrid.Rows.Count;
        }

        private void PrepareBatchUi()
        {
            this.clearButton.EnabledButton = false;
            this.ProgressPie.Maximum = this.decodeGrid.Rows.Count;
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
            // Convert stays disabled while the run winds down; RefreshAfterCompletion enables it
            // again.
            this.convertButton.Enabled = false;
            this.ShowStatusMessage("Stopping");
        }

        private void ShowBatchStopRequested()
        {
            this.ShowStopRequested();
        }

        private void ShowAborted()
        {
            this.ShowStatusMessage("Canceled");
        }

        private void RefreshAfterCompletion()
        {
            this.convertButton.Enabled = true;
            this.clearButton.EnabledButton = true;
            this.decodeGrid.Refresh();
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
            // Column 3 is fileTable's "Result"; newSize 1200, ratio 40 and note "x265" give "1200
            // (40.0% saved) x265".
            this.fileGrid[3, rowIndex].Value = newSize + " (" + ratio.ToString("0.0") + "% saved) " + note;
        }

        private void ShowStatusMessage(string text)
        {
            this.messageLabel.Text = text;
        }

        private DialogResult ShowMessageBox(string text, string caption, bool yesNo)
        {
            return MessageBox.Show(this, text, caption, yesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.OK);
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

                // Control.Invoke throws when the form has no window handle, so the update is
                // skipped if the form was never shown or is already gone.
                if (Owner.IsHandleCreated)
                {
                    Owner.Invoke(new MethodInvoker(UpdateControls));
                }
            }

            private void UpdateControls()
            {
                // When a drop adds no rows (only unsupported files), the buttons keep their state
                // and the drop area stays visible.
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
                // The values must follow fileTable's column order: name, upper-cased type, Length
                // in bytes (a long, matching the Size column), an empty Result, then the path.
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

            public void Step5() { Reveal(Owner.messageLabel); }

            public void Step6()
            {
                // Runs the same button refresh as a tab change, once every control has been
                // revealed.
                VXNAsync.Invoker(Owner, () => Owner.UpdateButtonStates(Owner, EventArgs.Empty));
            }

            private void Reveal(Control control)
            {
                // The closure captures the control, so each step shows only the control it was
                // given.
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
                // Any result simply closes the version dialog; the result is not read here.
                Form.Close();
            }
        }

        #endregion

        #region Decode outcomes

        /// <summary>
        /// Shows a decode job's outcome on decodeGrid, as ConvertItem does on fileGrid.
        /// </summary>
        private sealed class ActionContext
        {
            public BPGconvForm Form;
            public int RowIndex;

            public void ShowCanceled() { Form.ShowStatusMessage("Canceled"); }

            public void ShowFileNotFound() { Form.ShowStatusMessage("Failed"); }

            /// <summary>
            /// The row index is shown as is, so the first row reads "Converting 0".
            /// </summary>
            public void ShowConverting() { Form.ShowStatusMessage(BPGPCONV_TOOL_OPERATION_START + " " + RowIndex); }

            public void ShowDecodeError() { ShowError(Messages.LocalizedMessage12()); }

            public void ShowMoveError() { ShowError(Messages.OutPathError); }

            public void ShowTempDeleteError() { ShowError(Messages.config_locking); }

            public void ShowOutputMissing() { ShowError(Messages.OutPathError); }

            private void ShowError(string text)
            {
                // A row whose ErrorText is set is counted as failed by BatchState.Run.
                Form.decodeGrid.Rows[RowIndex].ErrorText = text;
            }
        }

        private sealed class ProgressTracker
        {
            public ActionContext Context;
            public long NewSize;
            public double Ratio;

            public void ShowResult()
            {
                // Column 2 is dropTable's "Result"; NewSize 1200 with Ratio 0.5 gives "1200
                // (0.50)", two decimals where the encode result has one.
                Context.Form.decodeGrid[2, Context.RowIndex].Value = NewSize + " (" + Ratio.ToString("0.00") + ")";
            }
        }

        private sealed class ProgressState
        {
            public BPGconvForm Form;
            public int RowIndex;

            public void UpdateRow()
            {
                // Scrolls the finished row to the top of the visible list.
                Form.decodeGrid.FirstDisplayedScrollingRowIndex = RowIndex;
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
                    foreach (DataGridViewRow row in Form.decodeGrid.Rows)
                    {
                        // Only a non-empty string in Result counts as done; a value of another
                        // type gives null from "as" and is not counted.
                        if (!string.IsNullOrEmpty(row.Cells[2].Value as string))
                        {
                            CompletedCount++;
                        }
                        // A row can count both as completed and as failed when it has a result and
                        // an error text.
                        if (!string.IsNullOrEmpty(row.ErrorText))
                        {
                            ErrorCount++;
                        }
                    }
                    // The completed count fills the format's {0} and the error count its {1}.
                    Form.ShowMessageBox(string.Format(Messages.LocalizedMessage09(), CompletedCount, ErrorCount),
                                        Messages.LocalizedMessage07(), yesNo: false);
                });
            }
        }

        #endregion
    }
}
