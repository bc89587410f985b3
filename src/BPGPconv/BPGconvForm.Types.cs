/*
 * Holds the form's helper types for conversion jobs and dropped files. The drop worker passes each
 * dropped path to the form for scanning. Once the window handle exists, it marshals a control
 * update onto the UI thread. Each dropped entry reaches its form through a shared context object.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Resources;
using ComponentFactory.Krypton.Toolkit;
//---------------------------- VXN ----------------------------
using VXNFramework.Controls;
using VXNFramework.Logging;

namespace BPGPconv
{
    public partial class BPGconvForm : KryptonForm
    {
        #region Str

        private struct ConversionJob 
        { 
            public string FilePath;
            public int RowIndex; 
        }

        #endregion
        #region Workers

        private sealed partial class DropFilesWorker
        {
            public void InvokeUpdate()
            {
                foreach (string file in Files)
                {
                    Owner.ScanDroppedPath(file);
                }

                // Invoke needs a window handle, so the update is skipped until the handle has been
                // created.
                if (Owner.IsHandleCreated)
                {
                    Owner.Invoke(new MethodInvoker(UpdateControls));
                }
            }

            private void UpdateControls()
            {
                if (Owner.decodeGrid.Rows.Count > 0)
                {
                    Owner.clearButton.EnabledButton = true;
                    Owner.convertButton.EnabledButton = true;
                }

                // The drop panel is shown again only if the grid is still empty after the scan;
                // the buttons are not disabled here.
                if (Owner.decodeGrid.Rows.Count == 0)
                {
                    Owner.dropPanel.Visible = true;
                }
            }
        }

        private sealed class DropPathItem
        {
            public BPGconvForm Owner;
            public string FileName;
        }

        private sealed class DropFileEntry
        {
            public DropPathItem Context;
            public string Name;
            public FileInfo File;

            public void AddFileRow()
            {
                // Row cells are the entry name, the size in bytes, an empty third cell and the
                // context's file name.
                Context.Owner.dropTable.Rows.Add(new Object[] { 
                    Name, 
                    File.Length, 
                    "", 
                    Context.FileName }
                );
            }
        }

        #endregion
    }
}
