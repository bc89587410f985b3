/*
 * Converts BPG files listed in the decode grid into another image format and reports each outcome
 * on the file's grid row. StartBatch validates the grid, copies the current Config settings into
 * form fields, picks the output folder and then starts ExecuteBatch asynchronously. ConvertFile
 * handles one ConversionJob from those fields: it runs an external decoder on a temp copy,
 * re-encodes the result with System.Drawing when needed, and moves it to a unique output name
 * under FileLock. OnItemProcessed and OnProcessCompleted handle decodeProcessor events to advance
 * the progress display and finish the batch, and StopRequested is the flag that links the stop
 * button, the jobs and the completion handler.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using ComponentFactory.Krypton.Navigator;
using ComponentFactory.Krypton.Toolkit;
using Microsoft.WindowsAPICodePack.Taskbar;
using VXNFramework.Async;
using VXNFramework.Controls.FormBasis.Dialog;
using VXNFramework.Controls.FormBasis.Graph;
using VXNFramework.Controls.FormBasis.Panel;
using VXNFramework.Graphic;
using VXNFramework.Threads;
using VXNFramework.Utilities;

namespace BPGPconv
{
    public partial class BPGconvForm : KryptonForm
    {
        /// <summary>
        /// Reads the batch fields that StartBatch sets (SaveTo, OutputFolder, prefix and suffix,
        /// OutputFormat, decodeColorDepth), so those must be set before any job runs. Exceptions
        /// from File.Copy, the process or Bitmap are not caught here and pass to the caller.
        /// </summary>
        private void ConvertFile(ConversionJob job)
        {
            // The context carries the form and row index, so the status methods queued on the UI
            // thread know which grid row to update.
            ActionContext context = new ActionContext();
            context.Form = this;
            context.RowIndex = job.RowIndex;
            String srcPath = job.FilePath;

            // The navigator button sets StopRequested, and StartBatch clears it. Jobs that start
            // after a stop request are only marked canceled.
            if (StopRequested)
            {
                VXNAsync.Invoker(this, new Action(context.ShowCanceled));
                return;
            }

            if (!File.Exists(srcPath))
            {
                VXNAsync.Invoker(this, new Action(context.ShowFileNotFound));
                return;
            }

            // In SameLocation mode, each job takes its own source folder, so each result lands
            // beside its source.
            String saveFolder = OutputFolder;
            if (SaveTo == Config.SaveToType.SameLocation)
            {
                saveFolder = Path.GetDirectoryName(srcPath);
            }

            VXNAsync.Invoker(this, new Action(context.ShowConverting));

            using (Process process = new Process())
            {
                // Both temp names are random, so jobs running side by side do not overwrite each
                // other's files; the copy gets its extension from one resource string, and the
                // decoder's output name starts with another.
                String tempBpgPath = Path.Combine(VXNPath.getApplicationTempPathWithCreateDir(), Path.GetRandomFileName());
                tempBpgPath = Path.ChangeExtension(tempBpgPath, App.ResourceLoader.LookupString(27276));
                String decodedPath = Path.Combine(VXNPath.getApplicationTempPathWithCreateDir(), App.ResourceLoader.LookupString(27272) + Path.GetRandomFileName());
                // The decoder reads a randomly named temp copy, never the source. The copy is
                // deleted only once a move has been tried.
                File.Copy(srcPath, tempBpgPath, true);

                // The name starts from the source file name inside saveFolder; its extension is
                // replaced further down by the switch on OutputFormat.
                String outPath = Path.Combine(saveFolder, Path.GetFileName(srcPath));

                // 名前にPrefix・Sufixを付ける
                if (UseSuffix || UsePrefix)
                {
                    String dir = Path.GetDirectoryName(outPath);
                    String name = Path.GetFileNameWithoutExtension(outPath);
                    String ext = Path.GetExtension(outPath);
                    if (UsePrefix)
                    {
                        name = PrefixText + name;
                    }
                    if (UseSuffix)
                    {
                        name += SuffixText;
                    }
                    // With prefix "a_" and suffix "_b", "photo.x" becomes "a_photo_b.x"; the
                    // directory and extension stay unchanged.
                    outPath = Path.Combine(dir, name + ext);
                }

                // The executable and every argument fragment come from resource strings; the
                // decoder's output path goes first, then an optional bit-depth switch, then the
                // temp input copy, and the same resource string follows each path.
                process.StartInfo.FileName = App.ResourceLoader.LookupString(27678);
                process.StartInfo.Arguments += App.ResourceLoader.LookupString(27745) + decodedPath + App.ResourceLoader.LookupString(27748);
                // A bit-depth switch is added only for PNG output and only for B8 or B16; any
                // other depth, or any other format, adds no switch.
                if (OutputFormat == Config.FormatType.PNG)
                {
                    if (decodeColorDepth == Config.BitDepth.B8)
                    {
                        process.StartInfo.Arguments += App.ResourceLoader.LookupString(28073);
                    }
                    else if (decodeColorDepth == Config.BitDepth.B16)
                    {
                        process.StartInfo.Arguments += App.ResourceLoader.LookupString(27651);
                    }
                }
                process.StartInfo.Arguments += App.ResourceLoader.LookupString(27770) + tempBpgPath + App.ResourceLoader.LookupString(27748);

                // The default branch uses the same extension string as PNG, so any format not
                // listed here gets the PNG extension.
                switch (OutputFormat)
                {
                    case Config.FormatType.JPEG:
                        outPath = Path.ChangeExtension(outPath, App.ResourceLoader.LookupString(27656));
                        break;
                    case Config.FormatType.PNG:
                        outPath = Path.ChangeExtension(outPath, App.ResourceLoader.LookupString(27700));
                        break;
                    case Config.FormatType.GIF:
                        outPath = Path.ChangeExtension(outPath, App.ResourceLoader.LookupString(27696));
                        break;
                    case Config.FormatType.TIFF:
                        outPath = Path.ChangeExtension(outPath, App.ResourceLoader.LookupString(27708));
                        break;
                    case Config.FormatType.BMP:
                        outPath = Path.ChangeExtension(outPath, App.ResourceLoader.LookupString(27704));
                        break;
                    default:
                        outPath = Path.ChangeExtension(outPath, App.ResourceLoader.LookupString(27700));
                        break;
                }

                // UseShellExecute must be false for stream redirection to work, and CreateNoWindow
                // keeps the decoder from opening a console.
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardInput = false;
                process.Start();
                // Standard output is drained in the background, so the decoder never blocks on it.
                process.BeginOutputReadLine();
                // Reading the error stream to its end before WaitForExit keeps the decoder from
                // stalling on a full error pipe; the text itself is discarded.
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                // The exit code is read before Close, because a closed Process no longer exposes
                // ExitCode.
                Int32 exitCode = process.ExitCode;
                process.Close();

                // Any nonzero exit code counts as a decode failure.
                if (exitCode != 0)
                {
                    VXNAsync.Invoker(this, new Action(context.ShowDecodeError));
                    return;
                }

                // For JPEG, GIF, BMP and TIFF, the decoder's output is loaded and saved again to a
                // new temp file, and decodedPath is redirected to it; PNG and unlisted formats
                // keep the decoder's file as it is.
                switch (OutputFormat)
                {
                    case Config.FormatType.JPEG:
                        String jpegPath = Path.Combine(VXNPath.getApplicationTempPathWithCreateDir(), App.ResourceLoader.LookupString(27684) + Path.GetRandomFileName());
                        // Disposing the Bitmap releases its hold on the decoder's file, which GDI+
                        // keeps open for as long as the Bitmap exists.
                        using (Bitmap bitmap = new Bitmap(decodedPath))
                        {
                            EncoderParameters encoderParams = new EncoderParameters(1);
                            // The JPEG quality comes straight from Config.Instance at conversion
                            // time, not from the values StartBatch captured.
                            EncoderParameter qualityParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, Config.Instance.JpegLevel);
                            encoderParams.Param[0] = qualityParam;
                            ImageCodecInfo codecInfo = VXNImageUtil.GetEncoderInfo(App.ResourceLoader.LookupString(27680));
                            bitmap.Save(jpegPath, codecInfo, encoderParams);
                        }
                        decodedPath = jpegPath;
                        break;
                    case Config.FormatType.GIF:
                        String gifPath = Path.Combine(VXNPath.getApplicationTempPathWithCreateDir(), App.ResourceLoader.LookupString(27684) + Path.GetRandomFileName());
                        using (Bitmap bitmap = new Bitmap(decodedPath))
                        {
                            bitmap.Save(gifPath, ImageFormat.Gif);
                        }
                        decodedPath = gifPath;
                        break;
                    case Config.FormatType.BMP:
                        String bmpPath = Path.Combine(VXNPath.getApplicationTempPathWithCreateDir(), App.ResourceLoader.LookupString(27684) + Path.GetRandomFileName());
                        using (Bitmap bitmap = new Bitmap(decodedPath))
                        {
                            bitmap.Save(bmpPath, ImageFormat.Bmp);
                        }
                        decodedPath = bmpPath;
                        break;
                    case Config.FormatType.TIFF:
                        String tiffPath = Path.Combine(VXNPath.getApplicationTempPathWithCreateDir(), App.ResourceLoader.LookupString(27684) + Path.GetRandomFileName());
                        using (Bitmap bitmap = new Bitmap(decodedPath))
                        {
                            bitmap.Save(tiffPath, ImageFormat.Tiff);
                        }
                        decodedPath = tiffPath;
                        break;
                }

                // The decoder can exit with code 0 without writing a file; that case is reported
                // as missing output instead of being moved.
                if (File.Exists(decodedPath))
                {
                    ProgressTracker tracker = new ProgressTracker();
                    tracker.Context = context;
                    // The free name, with the output format's extension, is found and taken under
                    // one lock, so a parallel job picks another.
                    lock (FileLock)
                    {
                        // Whatever name FileDupReName returns, a file already at that path is
                        // deleted before the move, since File.Move throws when the destination
                        // exists.
                        outPath = VXNFileUtil.FileDupReName(outPath);
                        try
                        {
                            if (File.Exists(outPath))
                            {
                                File.Delete(outPath);
                            }
                            File.Move(decodedPath, outPath);
                        }
                        catch (Exception)
                        {
                            // A failure of either the delete or the move is reported as a move
                            // error, both temp files are removed and the job ends; returning also
                            // releases the lock.
                            VXNAsync.Invoker(this, new Action(context.ShowMoveError));
                            File.Delete(tempBpgPath);
                            File.Delete(decodedPath);
                            return;
                        }
                    }

                    // The size is taken from the moved file, so it reflects the final encoded
                    // output.
                    FileInfo outInfo = new FileInfo(outPath);
                    tracker.NewSize = outInfo.Length;
                    // Column 1 of the row must hold a boxed Int64, or the cast throws.
                    Int64 orgSize = (Int64)decodeGrid[1, context.RowIndex].Value;
                    // For example, 50,000 new bytes against 200,000 original bytes gives 0.25
                    // times the table value; an original size of 0 gives Infinity or NaN rather
                    // than an exception, because the division is done in double.
                    tracker.Ratio = (Double)tracker.NewSize / orgSize * App.DataTables.GetDouble(1);
                    VXNAsync.Invoker(this, new Action(tracker.ShowResult));
                    try
                    {
                        // The temp copy is removed only after a successful move; a failed delete
                        // is reported but leaves the result already shown.
                        File.Delete(tempBpgPath);
                    }
                    catch (Exception)
                    {
                        VXNAsync.Invoker(this, new Action(context.ShowTempDeleteError));
                    }
                }
                else
                {
                    VXNAsync.Invoker(this, new Action(context.ShowOutputMissing));
                }
            }
        }

        /// <summary>
        /// Prepares one batch run and hands the actual work to ExecuteBatch on a background task;
        /// an empty grid returns before any UI or state changes.
        /// </summary>
        private void StartBatch()
        {
            try
            {
                if (decodeGrid.RowCount < 1)
                {
                    return;
                }

                VXNAsync.Invoker(this, new Action(PrepareBatchUi));

                // Clearing StopRequested here is what lets jobs run again after an earlier stop.
                StopRequested = false;
                ProcessedCount = 0;
                // TotalFileCount is the denominator shown in the progress text that
                // OnItemProcessed builds.
                TotalFileCount = decodeGrid.Rows.Count;
                ProgressPie.CurrentValue = 0;
                ProgressPie.PieForeColor = AccentColor;
                ProgressPie.AlertColor = AccentColor;
                SetTaskProgressValue(ProgressPie.CurrentValue, ProgressPie.Maximum);

                // The settings are captured once per batch, so each job in the run uses the same
                // values even if Config changes mid-run.
                SaveTo = Config.Instance.SaveTo;
                UsePrefix = Config.Instance.UsePrefix;
                UseSuffix = Config.Instance.UseSufix;
                SuffixText = Config.Instance.SufixText;
                PrefixText = Config.Instance.PrefixText;
                OutputFormat = Config.Instance.ImageFormat;
                decodeColorDepth = Config.Instance.ColorDepthForDec;

                // Desktop builds a folder on the desktop, renames it through DirectoryDupReName
                // and creates it if missing. Choose asks the user for a folder, and any other
                // setting leaves OutputFolder as it was, since SameLocation makes ConvertFile
                // ignore it.
                switch (SaveTo)
                {
                    case Config.SaveToType.Desktop:
                        OutputFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), App.ResourceLoader.LookupString(27861));
                        OutputFolder = VXNFileUtil.DirectoryDupReName(OutputFolder);
                        if (!Directory.Exists(OutputFolder))
                        {
                            Directory.CreateDirectory(OutputFolder);
                        }
                        break;
                    case Config.SaveToType.Choose:
                        {
                            VXNFolderSelectDialog dialog = new VXNFolderSelectDialog();
                            dialog.Title = App.ResourceLoader.LookupString(27268);
                            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            if (dialog.ShowDialog(IntPtr.Zero))
                            {
                                OutputFolder = dialog.FileName;
                            }
                            else
                            {
                                // Cancelling the folder dialog resets the UI and returns before
                                // ExecuteBatch is started, so no job runs.
                                VXNAsync.Invoker(this, new Action(CancelBatchUi));
                                return;
                            }
                        }
                        break;
                }

                SetTaskProgressState(TaskbarProgressBarState.Indeterminate);
                VXNAsync.Invoker(this, new Action(ShowBatchRunning));
                VXNAsync.AsyncExecuter(new Action(ExecuteBatch));
            }
            catch (Exception ex)
            {
                // Both calls run together on the UI thread, so the UI is reset before the
                // exception message is shown.
                VXNAsync.Invoker(this, () => { CancelBatchUi(); ShowStatusMessage(ex.Message); });
            }
        }

        /// <summary>
        /// Runs once decodeProcessor reports that all of its threads have finished, and closes out
        /// the batch.
        /// </summary>
        private void OnProcessCompleted(object sender, EventArgs e)
        {
            BatchState state = new BatchState();
            state.Form = this;
            IsConverting = false;
            // Removing the handlers means a later batch that subscribes them again does not get
            // each event twice; removal works with new delegate instances because delegates
            // compare by target and method.
            decodeProcessor.AfterProcess -= new EventHandler<VXNParallelProcessor<ConversionJob>.ProcessEventArg>(OnItemProcessed);
            decodeProcessor.BeforeProcess -= new EventHandler<VXNParallelProcessor<ConversionJob>.ProcessEventArg>(OnBeforeDecode);
            decodeProcessor.ThreadCompleted -= new EventHandler(OnProcessCompleted);

            // Invoke throws on a form without a window handle, so the refresh is skipped in that
            // case.
            if (IsHandleCreated)
            {
                Invoke(new MethodInvoker(RefreshAfterCompletion));
            }

            SetTaskProgressState(TaskbarProgressBarState.NoProgress);

            // After a stop, only the aborted message is shown and the final BatchState run is
            // skipped.
            if (StopRequested)
            {
                VXNAsync.Invoker(this, new Action(ShowAborted));
                return;
            }

            state.CompletedCount = 0;
            state.ErrorCount = 0;
            UpdatePathOnUi(App.ResourceLoader.LookupString(27756));
            // BatchState starts with both counts at zero and runs off the UI thread.
            VXNAsync.AsyncExecuter(new Action(state.Run));
        }

        /// <summary>
        /// Does nothing; it is detached along with the other handlers in OnProcessCompleted.
        /// </summary>
        private void OnBeforeDecode(object sender, VXNParallelProcessor<ConversionJob>.ProcessEventArg e)
        {
        }

        /// <summary>
        /// Called once per finished job. It scrolls to the job's grid row.
        /// </summary>
        private void OnItemProcessed(object sender, VXNParallelProcessor<ConversionJob>.ProcessEventArg e)
        {
            ProgressState state = new ProgressState();
            state.Form = this;
            // The pie value equals the number of finished jobs, so it reaches TotalFileCount when
            // the last job reports.
            ProcessedCount += 1;
            ProgressPie.CurrentValue = ProcessedCount;
            SetTaskProgressValue(ProgressPie.CurrentValue, ProgressPie.Maximum);
            // With ReportTitle "T", 3 done and 10 total, the text is "T", a separator, "3", a
            // separator, "10" and a closing string, all separators coming from resource strings.
            UpdatePathOnUi(ReportTitle + App.ResourceLoader.LookupString(27671) + ProcessedCount + App.ResourceLoader.LookupString(27667) + TotalFileCount + App.ResourceLoader.LookupString(27677));
            state.RowIndex = e.item.RowIndex;
            VXNAsync.Invoker(this, new Action(state.UpdateRow));
        }

        /// <summary>
        /// Tab 0 runs the single conversion, and any other tab runs the batch. While processing is
        /// active (IsConverting), the same action requests a stop instead. An open side menu is
        /// hidden first, and the work starts from its callback.
        /// </summary>
        private void OnConvertClick(object sender, EventArgs e)
        {
            if (Navigator.SelectedIndex == 0)
            {
                if (IsConverting)
                {
                    // Running jobs are not interrupted; ConvertFile reads the flag only before it
                    // starts its work, so only jobs that have not yet started are marked canceled.
                    StopRequested = true;
                    VXNAsync.Invoker(this, new Action(ShowStopRequested));
                    return;
                }
                if (SideMenu.IsMenuShown)
                {
                    SideMenu.HideMenu2(new Action(RunConversionAfterMenu));
                    return;
                }
                RunConversion();
            }
            else
            {
                if (IsConverting)
                {
                    StopRequested = true;
                    VXNAsync.Invoker(this, new Action(ShowBatchStopRequested));
                    return;
                }
                if (SideMenu.IsMenuShown)
                {
                    SideMenu.HideMenu2(new Action(StartBatchAfterMenu));
                    return;
                }
                StartBatch();
            }
        }

        /// <summary>
        /// Only drags that carry a file list are handled; the dropped paths go to
        /// StartFileProcessing as they are, and any other drag data is ignored.
        /// </summary>
        private void OnFileDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                StartFileProcessing((string[])e.Data.GetData(DataFormats.FileDrop));
            }
        }
    }
}
