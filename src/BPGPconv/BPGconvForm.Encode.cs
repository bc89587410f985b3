/*
 * Converts each queued image file to BPG by running an external encoder process and records the
 * outcome in the file grid. ConvertItem handles one ConversionJob: it copies the source into the
 * application temp folder, builds the final output name, and calls RunCompress. RunCompress turns
 * the form's encoder settings into a command line and returns the exit code along with the
 * captured error text. On success the encoded temp file is moved under FileLock to a unique final
 * name, and the size reduction is reported. OnAfterProcess advances the shared progress counters
 * after each job, and OnThreadCompleted resets the UI once encodeProcessor finishes, unless
 * StopRequested is set.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using BPGPconv.Properties;
using ComponentFactory.Krypton.Toolkit;
using Microsoft.WindowsAPICodePack.Taskbar;
using VXNFramework.Async;
using VXNFramework.Threads;
using VXNFramework.Utilities;

namespace BPGPconv {
	public partial class BPGconvForm : KryptonForm {

		#region 変換処理部

		#region private

		/// <summary>
		/// Processes one grid row; grid and status updates are posted through VXNAsync.Invoker with
		/// this form, and rowIndex identifies the row to mark.
		/// </summary>
		private void ConvertItem(ConversionJob job) {

			var path = job.FilePath;
			int rowIndex = job.RowIndex;

			//中止がリクエストされていたら戻る
			if (StopRequested) {
				VXNAsync.Invoker(this, () => {
					ShowStatusMessage("Canceled");
				});
				return;
			}
			// A vanished source is reported as Failed before any temp file is created.
			if (!File.Exists(path)) {
				VXNAsync.Invoker(this, () => {
					ShowStatusMessage("Failed");
				});
				return;
			}

			//元ファイルのフォルダへ保存
			var saveFolder = OutputFolder;
			// In SameLocation mode the output goes beside the source, and the shared OutputFolder
			// is overwritten with that folder.
			if (SaveTo == Config.SaveToType.SameLocation) {
				saveFolder = Path.GetDirectoryName(path);
				OutputFolder = saveFolder;
			}

			VXNAsync.Invoker(this, () => {
				ShowStatusMessage(BPGPCONV_TOOL_OPERATION_START + " " + rowIndex.ToString() + ".bpg");
			});
			//保存先宣言
			String outpath = Path.Combine(saveFolder, Path.GetFileName(path));

			//拡張子置き換え
			outpath = Path.ChangeExtension(outpath, ".bpg");

			//接頭辞・接尾辞の付加
			if (UsePrefix || UseSuffix) {

				//分解
				var sdir = Path.GetDirectoryName(outpath);
				// Example: with prefix "pre_" and suffix "_s", C:\out\photo.bpg becomes
				// C:\out\pre_photo_s.bpg.
				var name = Path.GetFileNameWithoutExtension(outpath);
				var ext = Path.GetExtension(outpath);

				//先頭へ
				if (UsePrefix) {
					name = PrefixText + name;
				}
				//接尾へ
				if (UseSuffix) {
					name += SuffixText;
				}

				//結合
				outpath = Path.Combine(sdir, name + ext);

			}

			//一時ファイルパス
			var temppath = Path.Combine(VXNPath.getApplicationTempPathWithCreateDir(), Path.GetRandomFileName());
			// The encoder reads this copy, which keeps the source extension; photo.png becomes a
			// random name ending in .png.
			temppath = Path.ChangeExtension(temppath, Path.GetExtension(path));
			File.Copy(path, temppath, true);

			//エンコーダ動作

			var encoderNote = "";

			int result = 0;

			//変換内容
			var resultString = "";
			// The encoded file is written here first, under the gvTempfolder setting followed by a
			// random name, and reaches outpath only after a zero exit code.
			var tempOutpath = Path.Combine(VXNPath.getApplicationTempPathWithCreateDir(),
				Properties.Settings.Default.gvTempfolder + Path.GetRandomFileName());
			switch (encoder) {
				case Config.HEVCEncoder.AUTO:
					// AUTO tries x265 first and retries with JCTVC only when the exit code is
					// positive and the error output contains the alpha-channel message;
					// encoderNote then holds the JCTVC description instead.
					result = RunCompress(temppath, tempOutpath, out resultString, Config.HEVCEncoder.X265);
					encoderNote = Properties.Messages.info_nometadata;
					if (result > 0 && resultString.IndexOf("Pixel data 10bit is required to support component alpha channel") >= 0) {
						result = RunCompress(temppath, tempOutpath, out resultString, Config.HEVCEncoder.JCTVC);
						encoderNote = Properties.Messages.jctvc_description;
					}
					break;
				case Config.HEVCEncoder.X265:
					result = RunCompress(temppath, tempOutpath, out resultString, Config.HEVCEncoder.X265);
					break;
				case Config.HEVCEncoder.JCTVC:
					result = RunCompress(temppath, tempOutpath, out resultString, Config.HEVCEncoder.JCTVC);
					break;
			}

			//失敗時
			if (result != 0) {
				// The generic failure text is replaced by the openhevc description when the error
				// output mentions openhevc.
				var errorText = Properties.Messages.LocalizedMessage12();
				if (resultString.IndexOf("openhevc") >= 0) {
					errorText = Properties.Messages.openhevc_description;
				}
				VXNAsync.Invoker(this, () => {
					fileGrid.Rows[rowIndex].ErrorText = errorText;
				});

			} else if (File.Exists(tempOutpath)) {
				//成功時
				//排他処理
				// The free name is found and taken under one lock, so a parallel job picks another.
				lock (FileLock) {
					//ユニーク化
					outpath = VXNFileUtil.FileDupReName(outpath);
					//書き込み
					try {
						// File.Move throws if the destination exists, so a file still present at
						// the chosen name is deleted first.
						if (File.Exists(outpath)) {
							File.Delete(outpath);
						}
						File.Move(tempOutpath, outpath);
					} catch (Exception) {
						// A failed move marks the row, removes both temp files and returns without
						// reporting sizes.
						VXNAsync.Invoker(this, () => {
							fileGrid.Rows[rowIndex].ErrorText = Properties.Messages.OutPathError;
						});
						File.Delete(temppath);
						File.Delete(tempOutpath);
						return;
					}
				}

				//サイズ比較
				var outInfo = new FileInfo(outpath);
				long newSize = outInfo.Length;
				// Column 2 must hold the original size as a boxed long. Example: 200000 bytes
				// shrunk to 50000 gives 100 - 25 = 75 percent saved.
				long originalSize = (long)fileGrid[2, rowIndex].Value;
				double ratio = 100.0 - (double)newSize / originalSize * 100.0;

				VXNAsync.Invoker(this, () => {
					outputCompleted(rowIndex, newSize, ratio, encoderNote);
				});

			} else {
				// The encoder exited with zero but produced no file, so the row gets the
				// output-path error.
				VXNAsync.Invoker(this, () => {
					fileGrid.Rows[rowIndex].ErrorText = Properties.Messages.OutPathError;
				});
			}

			//一時ファイル削除
			try {
				// Only the input copy is removed here, because a successful output was already
				// moved; a deletion failure is shown as the config_locking text.
				File.Delete(temppath);
			} catch (Exception) {
				VXNAsync.Invoker(this, () => {
					fileGrid.Rows[rowIndex].ErrorText = Properties.Messages.config_locking;
				});
			}
		}

		/// <summary>
		/// Runs after each job: it refreshes the grid when the form handle exists, then bumps
		/// ProcessedCount, the progress pie, the taskbar and the title, for example "Title (3 /
		/// 10)".
		/// </summary>
		private void OnAfterProcess(object sender, VXNParallelProcessor<ConversionJob>.ProcessEventArg e) {

			//表示更新
			if (this.IsHandleCreated) {
				this.Invoke((MethodInvoker)delegate() {
					fileGrid.Refresh();
				});
			}

			//値変更
			ProcessedCount += 1;
			ProgressPie.CurrentValue = ProcessedCount;
			SetTaskProgressValue(ProgressPie.CurrentValue, ProgressPie.Maximum);

			//値書き込み反映
			UpdatePathOnUi(ReportTitle + " (" + ProcessedCount + " / " + TotalFileCount + ")");
		}

		/// <summary>
		/// Does nothing; it is detached along with the other handlers in OnThreadCompleted.
		/// </summary>
		private void OnBeforeProcess(object sender, VXNParallelProcessor<ConversionJob>.ProcessEventArg e) {

		}

		/// <summary>
		/// Runs when encodeProcessor finishes: it clears IsConverting, detaches all three handlers,
		/// re-enables the buttons and clears the taskbar progress.
		/// </summary>
		private void OnThreadCompleted(object sender, EventArgs e) {
			IsConverting = false;
			encodeProcessor.AfterProcess -= OnAfterProcess;
			encodeProcessor.BeforeProcess -= OnBeforeProcess;
			encodeProcessor.ThreadCompleted -= OnThreadCompleted;
			if (this.IsHandleCreated) {
				this.Invoke((MethodInvoker)delegate() {
					convertButton.Enabled = true;
					clearButton.EnabledButton = true;
					encodePage.TextTitle = Messages.LocalizedMessage07();
				});
			}
			SetTaskProgressState(TaskbarProgressBarState.NoProgress);

			// When cancelled, only "Canceled" is shown; the path text and completion dialog are
			// skipped.
			if (StopRequested) {
				VXNAsync.Invoker(this, () => {
					ShowStatusMessage("Canceled");
				});
				return;
			}

			UpdatePathOnUi("");

			//完了通知
			VXNAsync.AsyncExecuter(() => {
				// The completion box is queued through AsyncExecuter, so this handler returns
				// before the dialog is closed.
				VXNAsync.Invoker(this, () => {
					ShowMessageBox(Messages.LocalizedMessage08(), Messages.LocalizedMessage07(), yesNo: false);
				});
			});
		}

		#endregion


		#endregion


		#region 主処理部

		#region private

		/// <summary>
		/// 変換プロセス本体
		/// </summary>
		public int RunCompress(String tmppath, String tmpOutpath, out string result, Config.HEVCEncoder enc) {

			int status = 0;
			result = "";

			using (Process exeProcess = new Process()) {
				exeProcess.StartInfo.FileName = Properties.Messages.HEVCFILENAME;
				// Example, ignoring doubled spaces: quality 28, x265, 4:2:0, ycbcr, 8 bits and
				// level 8 give -b 28 -e x265 -f 420 -c ycbcr -d 8 -t 8 "out" "in".
				exeProcess.StartInfo.Arguments = "-b " + qualityLevel + " ";

				if (lossless) {
					exeProcess.StartInfo.Arguments += " -a";
				}
				if (keepMetadata) {
					exeProcess.StartInfo.Arguments += " -o ";
				}
				if (hash) {
					exeProcess.StartInfo.Arguments += " -p 47";
				}
				if (limitedRange) {
					exeProcess.StartInfo.Arguments += " -q 8";
				}

				// Any other enc value, such as AUTO, adds no -e flag; the same holds for unlisted
				// values in the switches below.
				switch (enc) {
					case Config.HEVCEncoder.X265:
						exeProcess.StartInfo.Arguments += " -e x265";
						break;
					case Config.HEVCEncoder.JCTVC:
						exeProcess.StartInfo.Arguments += " -e jctvc";
						break;
				}

				switch (chromaFormat) {
					case Config.ChromaFormat.CFMT420:
						exeProcess.StartInfo.Arguments += " -f 420";
						break;
					case Config.ChromaFormat.CFMT422:
						exeProcess.StartInfo.Arguments += " -f 422";
						break;
					case Config.ChromaFormat.CFMT444:
						exeProcess.StartInfo.Arguments += " -f 444";
						break;
				}

				switch (colorSpace) {
					case Config.ColorSpace.YCBCR:
						exeProcess.StartInfo.Arguments += " -c ycbcr";
						break;
					case Config.ColorSpace.RGB:
						exeProcess.StartInfo.Arguments += " -c rgb";
						break;
					case Config.ColorSpace.YCGCO:
						exeProcess.StartInfo.Arguments += " -c ycgco";
						break;
					case Config.ColorSpace.YCBCRBT709:
						exeProcess.StartInfo.Arguments += " -c ycbcrbt709";
						break;
					case Config.ColorSpace.YCBCRBT2020:
						exeProcess.StartInfo.Arguments += " -c ycbcrbt2020";
						break;
				}

				switch (colorDepth) {
					case Config.BitDepth.B8:
						exeProcess.StartInfo.Arguments += " -d 8";
						break;
					case Config.BitDepth.B9:
						exeProcess.StartInfo.Arguments += " -d 9";
						break;
					case Config.BitDepth.B10:
						exeProcess.StartInfo.Arguments += " -d 10";
						break;
					case Config.BitDepth.B11:
						exeProcess.StartInfo.Arguments += " -d 11";
						break;
					case Config.BitDepth.B12:
						exeProcess.StartInfo.Arguments += " -d 12";
						break;
					case Config.BitDepth.B13:
						exeProcess.StartInfo.Arguments += " -d 13";
						break;
					case Config.BitDepth.B14:
						exeProcess.StartInfo.Arguments += " -d 14";
						break;
				}

				//BPGエンコード
				exeProcess.StartInfo.Arguments += " -t " + compressionLevel + " ";

				//出力先
				exeProcess.StartInfo.Arguments += " \"" + tmpOutpath + "\"";

				//入力元
				exeProcess.StartInfo.Arguments += " \"" + tmppath + "\"";

				// Redirecting the output streams requires UseShellExecute to be false.
				exeProcess.StartInfo.UseShellExecute = false;
				exeProcess.StartInfo.CreateNoWindow = true;
				exeProcess.StartInfo.RedirectStandardInput = false;
				exeProcess.StartInfo.RedirectStandardOutput = true;
				exeProcess.StartInfo.RedirectStandardError = true;

				exeProcess.Start();
				// Standard output is drained in the background, so the encoder never blocks on it.
				exeProcess.BeginOutputReadLine();
				// Standard error is read to the end before WaitForExit, and this text is returned
				// as result for the caller's message checks.
				result = exeProcess.StandardError.ReadToEnd();

				exeProcess.WaitForExit();

				// A nonzero exit code makes ConvertItem treat the item as failed.
				status = exeProcess.ExitCode;

				exeProcess.Close();
			}

			return status;
		}


		#endregion

		#endregion

	}
}
