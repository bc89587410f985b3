using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Navigator;
using ComponentFactory.Krypton.Toolkit;
using VXNFramework.Controls.FormBasis.Button;
using VXNFramework.Controls.FormBasis.Graph;
using VXNFramework.Controls.FormBasis.Panel;
using VXNFramework.Controls.FormBasis.ProgressBar;

namespace BPGPconv
{
    public partial class BPGconvForm
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.formPalette = new KryptonPalette();
            this.topFlashBar = new VXNFlashBar();
            this.bottomFlashBar = new VXNFlashBar();
            this.statusStrip = new StatusStrip();
            this.statusLabel = new ToolStripStatusLabel();
            this.sideBarPanel = new Panel();
            this.clearButton = new VXNImageButton();
            this.ProgressPie = new VXBPieGraph();
            this.messageLabel = new KryptonLabel();
            this.convertButton = new VXNImageButton();
            this.menuButton = new VXNImageButton();
            this.SideMenu = new VXNSlideMenuPanel();
            this.mainContentPanel = new KryptonPanel();
            this.Navigator = new KryptonNavigator();
            this.encodePage = new KryptonPage();
            this.gridPanel = new KryptonPanel();
            this.fileGrid = new KryptonDataGridView();
            this.buttonPanel = new KryptonPanel();
            this.decodePage = new KryptonPage();
            this.decodeGrid = new KryptonDataGridView();
            this.dropPanel = new KryptonPanel();
            this.dataSet = new DataSet();
            this.fileTable = new DataTable("Encode");
            this.dropTable = new DataTable("Decode");
            this.SuspendLayout();
            this.ClientSize = new Size(794, 461);

            // The encode list: name, type, size in bytes, result, path.
            this.fileTable.Columns.AddRange(new DataColumn[] {
                this.fileNameColumn = new DataColumn("Name"),
                this.fileTypeColumn = new DataColumn("Type"),
                this.fileSizeColumn = new DataColumn("Size", typeof(long)),
                this.fileResultColumn = new DataColumn("Result"),
                this.filePathColumn = new DataColumn("Path") });
            // The decode list, as DropFileEntry.AddFileRow fills it: name, size, result, path.
            this.dropTable.Columns.AddRange(new DataColumn[] {
                this.decodeNameColumn = new DataColumn("Name"),
                this.decodeSizeColumn = new DataColumn("Size", typeof(long)),
                this.decodeResultColumn = new DataColumn("Result"),
                this.decodePathColumn = new DataColumn("Path") });
            this.dataSet.Tables.AddRange(new DataTable[] { this.fileTable, this.dropTable });

            // The side bar: clear, progress, status, convert and menu; the window is dragged by it.
            this.sideBarPanel.Dock = DockStyle.Top;
            this.sideBarPanel.Size = new Size(this.ClientSize.Width, 48);
            this.sideBarPanel.MouseDown += this.DragWindowOnMouseDown;
            this.clearButton.Size = new Size(34, 32);
            this.clearButton.Text = "Clear";
            this.clearButton.Font = new Font(this.Font.FontFamily, 6.5f);
            this.clearButton.Click += this.ResetPageState;
            this.messageLabel.AutoSize = true;
            this.messageLabel.Location = new Point(96, 16);
            this.convertButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.convertButton.SetBounds(this.ClientSize.Width - 172, 8, 80, 32);
            this.convertButton.Text = "Convert";
            this.convertButton.Click += this.OnConvertClick;
            this.menuButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.menuButton.SetBounds(this.ClientSize.Width - 88, 8, 80, 32);
            this.menuButton.Text = "Settings";
            this.menuButton.Click += this.OnMenuToggleClick;
            this.sideBarPanel.Controls.AddRange(new Control[] {
                this.clearButton, this.ProgressPie, this.messageLabel, this.convertButton, this.menuButton });

            foreach (var grid in new DataGridView[] { this.fileGrid, this.decodeGrid })
            {
                grid.Dock = DockStyle.Fill;
                grid.AllowUserToAddRows = false;
                grid.ReadOnly = true;
                grid.AllowDrop = true;
                grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                grid.Click += this.HideMenuOnClick;
            }
            this.fileGrid.DataSource = this.fileTable;
            this.decodeGrid.DataSource = this.dropTable;

            // Page 0: images to encode; the drop area covers the list while it is empty.
            this.buttonPanel.Dock = DockStyle.Fill;
            this.buttonPanel.BackColor = Color.White;
            this.buttonPanel.AllowDrop = true;
            this.buttonPanel.Click += this.HideMenuOnClick;
            this.buttonPanel.DragEnter += this.OnFileDragEnter;
            this.buttonPanel.DragOver += this.OnFileDragOver;
            this.buttonPanel.DragDrop += this.OnFileDrop;
            this.fileGrid.DragEnter += this.OnFileDragEnter;
            this.fileGrid.DragOver += this.OnFileDragOver;
            this.fileGrid.DragDrop += this.OnGridFileDrop;
            this.gridPanel.Dock = DockStyle.Fill;
            this.gridPanel.Controls.Add(this.fileGrid);
            this.encodePage.TextTitle = "Image to BPG";
            this.encodePage.Controls.Add(this.buttonPanel);
            this.encodePage.Controls.Add(this.gridPanel);

            // Page 1: BPG files to decode.
            this.dropPanel.Dock = DockStyle.Fill;
            this.dropPanel.BackColor = Color.White;
            this.dropPanel.AllowDrop = true;
            this.dropPanel.Click += this.HideMenuOnClick;
            this.dropPanel.DragEnter += this.OnDecodeDragOver;
            this.dropPanel.DragOver += this.OnDecodeDragOver;
            this.dropPanel.DragDrop += this.OnFilesDropped;
            this.decodeGrid.DragEnter += this.OnDecodeDragOver;
            this.decodeGrid.DragOver += this.OnDecodeDragOver;
            this.decodeGrid.DragDrop += this.OnFilesDropped;
            this.decodePage.TextTitle = "BPG to image";
            this.decodePage.Controls.Add(this.dropPanel);
            this.decodePage.Controls.Add(this.decodeGrid);

            this.Navigator.Dock = DockStyle.Fill;
            this.Navigator.TabPages.Add(this.encodePage);
            this.Navigator.TabPages.Add(this.decodePage);
            this.Navigator.SelectedIndexChanged += this.UpdateButtonStates;
            this.mainContentPanel.Controls.Add(this.Navigator);
            this.mainContentPanel.Click += this.HideMenuOnClick;

            this.topFlashBar.Dock = DockStyle.Top;
            this.topFlashBar.Height = 3;
            this.bottomFlashBar.Dock = DockStyle.Bottom;
            this.bottomFlashBar.Height = 3;
            this.statusLabel.Spring = true;
            this.statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.statusStrip.Items.Add(this.statusLabel);

            this.Text = "BPGconv";
            this.StartPosition = FormStartPosition.Manual;
            this.Controls.Add(this.SideMenu);
            this.Controls.Add(this.sideBarPanel);
            this.Controls.Add(this.topFlashBar);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.bottomFlashBar);
            this.Load += this.ApplyDisplaySettings;
            this.Shown += this.PlayIntroAnimation;
            this.FormClosed += this.SaveWindowState;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
