/*
 * Main window for setting up a comparison of source code versions. The user builds an ordered list
 * of source folders, file type patterns, a comparison mode and two limits; the form saves and
 * loads these as configuration files through cma1 and starts the comparison. ParametersModified is
 * shared state: the edit handlers set it, while Clear, a successful save and opening a file clear
 * it. saveConfigFileDialog.FileName holds the current configuration path. Load creates cma1 and
 * starts the licensing library, and FormClosing ends it. Start Analysis passes native buffers to
 * cma1, hides this window and opens GraphForm.
 */
namespace CodeMeasure
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    public partial class MainForm : Form
    {
        /// <summary>
        /// Its FileName starts as "CodeMeasure.cmc" and is then replaced by the constructor
        /// argument, so the argument only preselects the name shown by Open.
        /// </summary>
        private OpenFileDialog openConfigFileDialog;
        /// <summary>
        /// Its FileName acts as the current configuration path: empty means none, Save writes to it
        /// without asking, opening a file sets it and Clear empties it.
        /// </summary>
        private SaveFileDialog saveConfigFileDialog;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel Statusfile;
        private ToolStripMenuItem quitToolStripMenuItem;
        private ToolStripMenuItem licenseToolStripMenuItem;
        /// <summary>
        /// True after any edit of the settings; Save does nothing while it is false.
        /// </summary>
        public bool ParametersModified;
        private Button AddButton;
        private Button RemoveButton;
        private Button ClearButton;
        private Button UpButton;
        private Button DownButton;
        private Button GoButton;
        private FolderBrowserDialog folderBrowserDialog1;
        /// <summary>
        /// Hidden text box used only as a swap buffer when Up and Down exchange two list entries.
        /// </summary>
        private TextBox TempText;
        private TextBox FileTypes;
        private Label label1;
        private Label label2;
        private CheckedListBox VersionList;
        private RadioButton FirstVerButton;
        private RadioButton PreVerButton;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private  Label label7;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem indexToolStripMenuItem;
        /// <summary>
        /// Hidden; MaxLength 2 with initial text "0", so only 0 to 99 can be typed, which matches
        /// the range Start Analysis accepts.
        /// </summary>
        private TextBox MaxPct;
        /// <summary>
        /// Hidden; MaxLength 4 allows up to 9999 to be typed, but Start Analysis only accepts 0 to
        /// 1000.
        /// </summary>
        private TextBox MaxLines;
        private Container components;
        /// <summary>
        /// Created in MainForm_Load, so every handler that uses it depends on Load having run
        /// first.
        /// </summary>
        private CodeMeasureApp cma1;

        /// <summary>
        /// InitializeComponent sets the open dialog's default name, so the argument must be
        /// assigned after it or it would be overwritten. If setup throws, the partly built form is
        /// disposed before the exception propagates.
        /// </summary>
        public MainForm(string CMCfilename)
        {
            bool fSuccess = false;
            try
            {
                this.InitializeComponent();
                this.openConfigFileDialog.FileName = CMCfilename;
                fSuccess = true;
            }
            finally
            {
                if (!fSuccess)
                {
                    base.Dispose(true);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                try
                {
                    this.components.Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds the controls with layout suspended until all are added. Top-anchored buttons stay
        /// at the right edge, bottom-anchored controls follow the lower edge on resize, and
        /// MinimumSize keeps the layout from collapsing.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.AddButton = new Button();
            this.RemoveButton = new Button();
            this.ClearButton = new Button();
            this.UpButton = new Button();
            this.DownButton = new Button();
            this.GoButton = new Button();
            this.TempText = new TextBox();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.FileTypes = new TextBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.VersionList = new CheckedListBox();
            this.FirstVerButton = new RadioButton();
            this.PreVerButton = new RadioButton();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.openToolStripMenuItem = new ToolStripMenuItem();
            this.saveToolStripMenuItem = new ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new ToolStripMenuItem();
            this.quitToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.indexToolStripMenuItem = new ToolStripMenuItem();
            this.licenseToolStripMenuItem = new ToolStripMenuItem();
            this.MaxPct = new TextBox();
            this.MaxLines = new TextBox();
            this.openConfigFileDialog = new OpenFileDialog();
            this.saveConfigFileDialog = new SaveFileDialog();
            this.statusStrip1 = new StatusStrip();
            this.Statusfile = new ToolStripStatusLabel();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            base.SuspendLayout();
            this.AddButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.AddButton.Location = new Point(0x18a, 0x83);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new Size(90, 0x21);
            this.AddButton.TabIndex = 4;
            this.AddButton.Text = "Add...";
            this.AddButton.UseVisualStyleBackColor = true;
            this.AddButton.Click += new EventHandler(this.AddButton_Click);
            this.RemoveButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.RemoveButton.Location = new Point(0x18a, 170);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new Size(90, 0x21);
            this.RemoveButton.TabIndex = 5;
            this.RemoveButton.Text = "Remove";
            this.RemoveButton.UseVisualStyleBackColor = true;
            this.RemoveButton.Click += new EventHandler(this.RemoveButton_Click);
            this.ClearButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.ClearButton.Location = new Point(0x189, 0xd1);
            this.ClearButton.Name = "ClearButton";
            this.ClearButton.Size = new Size(90, 0x21);
            this.ClearButton.TabIndex = 6;
            this.ClearButton.Text = "Clear";
            this.ClearButton.UseVisualStyleBackColor = true;
            this.ClearButton.Click += new EventHandler(this.ClearButton_Click);
            this.UpButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.UpButton.BackgroundImage = (Image) resources.GetObject("UpButton.BackgroundImage");
            this.UpButton.BackgroundImageLayout = ImageLayout.Center;
            this.UpButton.Location = new Point(0x18a, 0x36);
            this.UpButton.Name = "UpButton";
            this.UpButton.Size = new Size(0x20, 0x1f);
            this.UpButton.TabIndex = 2;
            this.UpButton.UseVisualStyleBackColor = false;
            this.UpButton.Click += new EventHandler(this.UpButton_Click);
            this.DownButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.DownButton.BackgroundImage = (Image) resources.GetObject("DownButton.BackgroundImage");
            this.DownButton.BackgroundImageLayout = ImageLayout.Center;
            this.DownButton.Location = new Point(0x189, 0x5e);
            this.DownButton.Name = "DownButton";
            this.DownButton.Size = new Size(0x20, 0x1f);
            this.DownButton.TabIndex = 3;
            this.DownButton.UseVisualStyleBackColor = false;
            this.DownButton.Click += new EventHandler(this.DownButton_Click);
            this.GoButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.GoButton.Location = new Point(0x18a, 0x12e);
            this.GoButton.Name = "GoButton";
            this.GoButton.Size = new Size(90, 0x21);
            this.GoButton.TabIndex = 12;
            this.GoButton.Text = "Start Analysis";
            this.GoButton.UseVisualStyleBackColor = true;
            this.GoButton.Click += new EventHandler(this.GoButton_Click);
            this.TempText.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.TempText.Location = new Point(0x1b5, 0x35);
            this.TempText.Name = "TempText";
            this.TempText.Size = new Size(0x2b, 20);
            this.TempText.TabIndex = 0;
            this.TempText.Visible = false;
            this.folderBrowserDialog1.Description = "Select source code folder";
            this.FileTypes.Anchor = AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
            this.FileTypes.Location = new Point(0x74, 0x13b);
            this.FileTypes.Name = "FileTypes";
            this.FileTypes.Size = new Size(0x104, 20);
            this.FileTypes.TabIndex = 9;
            this.FileTypes.TextChanged += new EventHandler(this.FileTypes_TextChanged);
            this.label1.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(0x37, 0x13e);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x3b, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Files types:";
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label2.Location = new Point(0x37, 0x26);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x105, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Source code folders: (check to include subdirectories)";
            this.VersionList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.VersionList.FormattingEnabled = true;
            this.VersionList.HorizontalScrollbar = true;
            this.VersionList.Location = new Point(0x39, 0x36);
            this.VersionList.Name = "VersionList";
            this.VersionList.Size = new Size(0x13f, 0xd6);
            this.VersionList.TabIndex = 1;
            this.VersionList.ItemCheck += new ItemCheckEventHandler(this.VersionList_ItemCheck);
            this.FirstVerButton.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.FirstVerButton.AutoSize = true;
            this.FirstVerButton.Checked = true;
            this.FirstVerButton.Location = new Point(0x87, 0x121);
            this.FirstVerButton.Name = "FirstVerButton";
            this.FirstVerButton.Size = new Size(0x52, 0x11);
            this.FirstVerButton.TabIndex = 7;
            this.FirstVerButton.TabStop = true;
            this.FirstVerButton.Text = "First Version";
            this.FirstVerButton.UseVisualStyleBackColor = true;
            this.FirstVerButton.CheckedChanged += new EventHandler(this.FirstVerButton_CheckedChanged);
            this.PreVerButton.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.PreVerButton.AutoSize = true;
            this.PreVerButton.Location = new Point(0xea, 0x121);
            this.PreVerButton.Name = "PreVerButton";
            this.PreVerButton.Size = new Size(0x68, 0x11);
            this.PreVerButton.TabIndex = 8;
            this.PreVerButton.Text = "Previous Version";
            this.PreVerButton.UseVisualStyleBackColor = true;
            this.PreVerButton.CheckedChanged += new EventHandler(this.PreVerButton_CheckedChanged);
            this.label3.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(0x37, 0x123);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x3d, 13);
            this.label3.TabIndex = 0x10;
            this.label3.Text = "Compare to";
            this.label4.AutoSize = true;
            this.label4.Location = new Point(10, 0x43);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x2a, 13);
            this.label4.TabIndex = 0x11;
            this.label4.Text = "Version";
            this.label5.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.label5.AutoSize = true;
            this.label5.Location = new Point(10, 0xff);
            this.label5.Name = "label5";
            this.label5.Size = new Size(0x2a, 13);
            this.label5.TabIndex = 0x12;
            this.label5.Text = "Version";
            this.label6.AutoSize = true;
            this.label6.Location = new Point(10, 0x36);
            this.label6.Name = "label6";
            this.label6.Size = new Size(0x29, 13);
            this.label6.TabIndex = 20;
            this.label6.Text = "Earliest";
            this.label7.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.label7.AutoSize = true;
            this.label7.Location = new Point(10, 0xf2);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x24, 13);
            this.label7.TabIndex = 0x15;
            this.label7.Text = "Latest";
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.fileToolStripMenuItem, this.helpToolStripMenuItem });
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(0x1ee, 0x18);
            this.menuStrip1.TabIndex = 0x1a;
            this.menuStrip1.Text = "menuStrip1";
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.openToolStripMenuItem, this.saveToolStripMenuItem, this.saveAsToolStripMenuItem, this.quitToolStripMenuItem });
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new Size(0x25, 20);
            this.fileToolStripMenuItem.Text = "&File";
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new Size(0x7b, 0x16);
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.Click += new EventHandler(this.openToolStripMenuItem_Click);
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new Size(0x7b, 0x16);
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new EventHandler(this.saveToolStripMenuItem_Click);
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Size = new Size(0x7b, 0x16);
            this.saveAsToolStripMenuItem.Text = "Save &As...";
            this.saveAsToolStripMenuItem.Click += new EventHandler(this.saveAsToolStripMenuItem_Click);
            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            this.quitToolStripMenuItem.Size = new Size(0x7b, 0x16);
            this.quitToolStripMenuItem.Text = "E&xit";
            this.quitToolStripMenuItem.Click += new EventHandler(this.quitToolStripMenuItem_Click);
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.aboutToolStripMenuItem, this.indexToolStripMenuItem, this.licenseToolStripMenuItem });
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new Size(0x2c, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new Size(0x71, 0x16);
            this.aboutToolStripMenuItem.Text = "&About";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            this.indexToolStripMenuItem.Name = "indexToolStripMenuItem";
            this.indexToolStripMenuItem.Size = new Size(0x71, 0x16);
            this.indexToolStripMenuItem.Text = "&Index";
            this.indexToolStripMenuItem.Click += new EventHandler(this.indexToolStripMenuItem_Click);
            this.licenseToolStripMenuItem.Name = "licenseToolStripMenuItem";
            this.licenseToolStripMenuItem.Size = new Size(0x71, 0x16);
            this.licenseToolStripMenuItem.Text = "&License";
            this.licenseToolStripMenuItem.Click += new EventHandler(this.licenseToolStripMenuItem_Click);
            this.MaxPct.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.MaxPct.Location = new Point(0x1b5, 0x4f);
            this.MaxPct.MaxLength = 2;
            this.MaxPct.Name = "MaxPct";
            this.MaxPct.Size = new Size(0x2b, 20);
            this.MaxPct.TabIndex = 10;
            this.MaxPct.Text = "0";
            this.MaxPct.TextAlign = HorizontalAlignment.Right;
            this.MaxPct.Visible = false;
            this.MaxPct.TextChanged += new EventHandler(this.MaxPct_TextChanged);
            this.MaxLines.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.MaxLines.Location = new Point(0x1b5, 0x69);
            this.MaxLines.MaxLength = 4;
            this.MaxLines.Name = "MaxLines";
            this.MaxLines.Size = new Size(0x2b, 20);
            this.MaxLines.TabIndex = 11;
            this.MaxLines.Text = "0";
            this.MaxLines.TextAlign = HorizontalAlignment.Right;
            this.MaxLines.Visible = false;
            this.MaxLines.TextChanged += new EventHandler(this.MaxLines_TextChanged);
            this.openConfigFileDialog.DefaultExt = "cmc";
            this.openConfigFileDialog.FileName = "CodeMeasure.cmc";
            this.openConfigFileDialog.Filter = "CodeMeasure Config files (*.cmc)|*.cmc";
            this.openConfigFileDialog.Title = "Open a CodeMeasure configuration file";
            this.saveConfigFileDialog.DefaultExt = "cmc";
            this.saveConfigFileDialog.Filter = "CodeMeasure Config files (*.cmc)|*.cmc";
            this.saveConfigFileDialog.Title = "Save CodeMeasure Configuration File";
            this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.Statusfile });
            this.statusStrip1.Location = new Point(0, 0x15b);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new Size(0x1ee, 0x16);
            this.statusStrip1.TabIndex = 0x1b;
            this.statusStrip1.Text = "Config file:";
            this.Statusfile.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.Statusfile.Name = "Statusfile";
            this.Statusfile.Size = new Size(0x85, 0x11);
            this.Statusfile.Text = "Configuration file: none";
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x1ee, 0x171);
            base.Controls.Add(this.statusStrip1);
            base.Controls.Add(this.MaxLines);
            base.Controls.Add(this.MaxPct);
            base.Controls.Add(this.label7);
            base.Controls.Add(this.label6);
            base.Controls.Add(this.label5);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.PreVerButton);
            base.Controls.Add(this.FirstVerButton);
            base.Controls.Add(this.VersionList);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.FileTypes);
            base.Controls.Add(this.TempText);
            base.Controls.Add(this.GoButton);
            base.Controls.Add(this.DownButton);
            base.Controls.Add(this.UpButton);
            base.Controls.Add(this.ClearButton);
            base.Controls.Add(this.RemoveButton);
            base.Controls.Add(this.AddButton);
            base.Controls.Add(this.menuStrip1);
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MainMenuStrip = this.menuStrip1;
            base.MinimumSize = new Size(0x1db, 350);
            base.Name = "MainForm";
            this.Text = "CodeMeasure";
            base.Load += new EventHandler(this.MainForm_Load);
            base.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// A chosen folder is added at the bottom of the list, which is the latest version, and
        /// checked so its subdirectories are included; Cancel leaves the list unchanged.
        /// </summary>
        private void AddButton_Click(object sender, EventArgs e)
        {
            if (this.folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                this.VersionList.Items.Add(this.folderBrowserDialog1.SelectedPath, true);
                this.ParametersModified = true;
            }
        }

        private void UpButton_Click(object sender, EventArgs e)
        {
            // Index 0 cannot move up, and -1 means no selection; in both cases nothing happens.
            if (this.VersionList.SelectedIndex > 0)
            {
                // The upper neighbour's text is copied into the hidden TempText before its slot is
                // overwritten. The two writes below then swap the entries, and the check states
                // (include subdirectories) are set back on the moved entries.
                CheckState movedState = this.VersionList.GetItemCheckState(this.VersionList.SelectedIndex);
                CheckState otherState = this.VersionList.GetItemCheckState(this.VersionList.SelectedIndex - 1);
                this.TempText.Text = this.VersionList.Items[this.VersionList.SelectedIndex - 1].ToString();
                // Example with [A, B, C] and C selected at index 2: TempText gets "B", slot 1
                // becomes C and slot 2 becomes "B", giving [A, C, B].
                this.VersionList.Items[this.VersionList.SelectedIndex - 1] = this.VersionList.SelectedItem;
                this.VersionList.Items[this.VersionList.SelectedIndex] = this.TempText.Text;
                this.VersionList.SetItemCheckState(this.VersionList.SelectedIndex - 1, movedState);
                this.VersionList.SetItemCheckState(this.VersionList.SelectedIndex, otherState);
                // The moved entry stays selected, so repeated clicks keep moving it.
                this.VersionList.SelectedIndex = this.VersionList.SelectedIndex - 1;
                this.ParametersModified = true;
            }
        }

        private void DownButton_Click(object sender, EventArgs e)
        {
            // Nothing happens without a selection or when the last entry is selected.
            if (this.VersionList.SelectedIndex >= 0)
            {
                if (this.VersionList.SelectedIndex < this.VersionList.Items.Count - 1)
                {
                    CheckState movedState = this.VersionList.GetItemCheckState(this.VersionList.SelectedIndex);
                    CheckState otherState = this.VersionList.GetItemCheckState(this.VersionList.SelectedIndex + 1);
                    // Mirror of Up: [A, B, C] with A selected becomes [B, A, C], and the selection
                    // follows A to index 1.
                    this.TempText.Text = this.VersionList.Items[this.VersionList.SelectedIndex + 1].ToString();
                    this.VersionList.Items[this.VersionList.SelectedIndex + 1] = this.VersionList.SelectedItem;
                    this.VersionList.Items[this.VersionList.SelectedIndex] = this.TempText.Text;
                    this.VersionList.SetItemCheckState(this.VersionList.SelectedIndex + 1, movedState);
                    this.VersionList.SetItemCheckState(this.VersionList.SelectedIndex, otherState);
                    this.VersionList.SelectedIndex = this.VersionList.SelectedIndex + 1;
                    this.ParametersModified = true;
                }
            }
        }

        /// <summary>
        /// Forgets the configuration path so the next Save prompts for a name. Because the flag is
        /// cleared, Save does nothing until another edit. File types, mode and limits keep their
        /// values.
        /// </summary>
        private void ClearButton_Click(object sender, EventArgs e)
        {
            this.VersionList.Items.Clear();
            this.ParametersModified = false;
              this.Statusfile.Text = "Configuration file: none";
              this.saveConfigFileDialog.FileName = "" ;
        }

        private void RemoveButton_Click(object sender, EventArgs e)
        {
            // The flag is set even when no entry was selected.
            this.VersionList.Items.Remove(this.VersionList.SelectedItem);
            this.ParametersModified = true;
        }

        private void saveFileDialog1_FileOk(object sender, CancelEventArgs e)
        {
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new AboutForm().Show();
        }

        /// <summary>
        /// Checking one radio button unchecks the other, so both of these handlers run for a single
        /// click; each only marks the settings as changed.
        /// </summary>
        private void FirstVerButton_CheckedChanged(object sender, EventArgs e)
        {
            this.ParametersModified = true;
        }

        private void PreVerButton_CheckedChanged(object sender, EventArgs e)
        {
            this.ParametersModified = true;
        }

        private void FileTypes_TextChanged(object sender, EventArgs e)
        {
            this.ParametersModified = true;
        }

        private void MaxPct_TextChanged(object sender, EventArgs e)
        {
            this.ParametersModified = true;
        }

        private void MaxLines_TextChanged(object sender, EventArgs e)
        {
            this.ParametersModified = true;
        }

        /// <summary>
        /// Also fires when Up and Down restore check states while swapping entries.
        /// </summary>
        private void VersionList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            this.ParametersModified = true;
        }

        /// <summary>
        /// Converts the settings into native strings and parallel arrays (folder path and
        /// include-subdirectories flag per list entry), passes them to WriteCMCfile and frees every
        /// buffer afterwards. CMCfilename stays owned by the caller. The modified flag is cleared
        /// only when writing succeeds.
        /// </summary>
        private unsafe void saveConfigFile(sbyte* CMCfilename)
        {
            int Index, count;
            sbyte** srcDir;
            bool* addDir;
            // A null result means the text could not be converted. Every allocation failure in
            // this method reports error 18 and frees whatever was already allocated.
            sbyte* pattern = this.cma1.convert_string_to_char(this.FileTypes.Text);
            if (pattern == null)
            {
                MessageBox.Show(this.cma1.getErrorMessage(18), "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                count = this.VersionList.Items.Count;
                // One bool per list entry, in the same order as srcDir.
                addDir = (bool*) Module1.malloc((uint) count);
                if (addDir == null)
                {
                    Module1.free(pattern);
                    MessageBox.Show(this.cma1.getErrorMessage(18), "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    // One pointer per entry; for example, 3 folders with 8-byte pointers need 24
                    // bytes.
                    srcDir = (sbyte**) Module1.malloc((uint) (count * sizeof(sbyte*)));
                    if (srcDir == null)
                    {
                        Module1.free(pattern);
                        Module1.free(addDir);
                        MessageBox.Show(this.cma1.getErrorMessage(18), "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        bool converted = true;
                        // Stops at the first failed conversion, leaving Index at the failed slot,
                        // so only entries 0 to Index-1 hold allocated strings.
                        for (Index = 0; Index < count; Index++)
                        {
                            srcDir[Index] = this.cma1.convert_string_to_char(this.VersionList.Items[Index].ToString());
                            if (srcDir[Index] == null)
                            {
                                converted = false;
                                break;
                            }
                            if (this.VersionList.GetItemCheckState(Index) == CheckState.Checked)
                            {
                                addDir[Index] = true;
                            }
                            else
                            {
                                addDir[Index] = false;
                            }
                        }

                        if (!converted)
                        {
                            Module1.free(pattern);
                            Module1.free(addDir);
                            if (Index > 0)
                            {
                                // Example: a failure at Index 2 frees srcDir[1] and then
                                // srcDir[0]; the failed slot is null and is not freed.
                                while (Index > 0)
                                {
                                    Module1.free(srcDir[Index - 1]);
                                    Index--;
                                }
                            }
                            Module1.free(srcDir);
                            MessageBox.Show(this.cma1.getErrorMessage(18), "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else
                        {
                            // True when each version is compared with the first one rather than
                            // the previous one.
                            bool addFirstVer = this.FirstVerButton.Checked;
                            int maxpct = Convert.ToInt32(this.MaxPct.Text);
                            int maxlines = Convert.ToInt32(this.MaxLines.Text);
                            // Returns 0 on success and otherwise an error code for
                            // getErrorMessage. The buffers are freed right after the call, whether
                            // it succeeded or not.
                            int Status = this.cma1.WriteCMCfile(CMCfilename, pattern, srcDir, count, addDir, addFirstVer, maxpct, maxlines);
                            Module1.free(pattern);
                            Module1.free(addDir);
                            for (Index = count - 1; Index >= 0; Index--)
                            {
                                Module1.free(srcDir[Index]);
                            }
                            Module1.free(srcDir);
                            if (Status != 0)
                            {
                                MessageBox.Show(this.cma1.getErrorMessage(Status), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                            else
                            {
                                this.ParametersModified = false;
                            }
                        }
                    }
                }
            }
        }

        private unsafe void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With no changes nothing is saved. With changes, a remembered path is used directly
            // and the dialog appears only when there is none.
            if (this.ParametersModified && ((!string.IsNullOrEmpty(this.saveConfigFileDialog.FileName) || (this.saveConfigFileDialog.ShowDialog() == DialogResult.OK))))
            {
                // The native copy of the name lives only for the duration of saveConfigFile and is
                // freed after it.
                sbyte* CMCfilename = this.cma1.convert_string_to_char(this.saveConfigFileDialog.FileName);
                if (CMCfilename == null)
                {
                       MessageBox.Show(this.cma1.getErrorMessage(18), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    this.saveConfigFile(CMCfilename);
                    Module1.free(CMCfilename);
                }
            }
        }

        private unsafe void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Enabled when something changed or a file was already chosen, and it always asks for
            // a name, so an unchanged configuration can still be copied.
            if (this.ParametersModified || !string.IsNullOrEmpty(this.saveConfigFileDialog.FileName))
            {
                if (this.saveConfigFileDialog.ShowDialog() == DialogResult.OK)
                {
                    sbyte* CMCfilename = this.cma1.convert_string_to_char(this.saveConfigFileDialog.FileName);
                    if (CMCfilename == null)
                    {
                       MessageBox.Show(this.cma1.getErrorMessage(18), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        this.saveConfigFile(CMCfilename);
                        // The status bar shows only the file name, without its folder.
                        this.Statusfile.Text = "Configuration file: " + Path.GetFileName(this.saveConfigFileDialog.FileName);
                        Module1.free(CMCfilename);
                    }
                }
            }
        }

        /// <summary>
        /// Creates cma1 and starts the licensing library before any other handler can use them.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            this.cma1 = new CodeMeasureApp();
            // The licensing library is ended on close only when it started here.
            if (Module1.InitCrypkey() == 0)
            {
                this.cma1.CrypKeyInitialized = true;
            }
            // The version check runs even if initialization failed; a non-zero status is only
            // shown, and the window still opens.
            int Status = this.cma1.CRYP_CheckCrypKeyVersion();
            if (Status != 0)
            {
                MessageBox.Show(this.cma1.getErrorMessage(Status), "License error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Checks the settings, hands them to cma1 in buffers that EndComparison frees, compares the
        /// versions and shows the CLOC graph in place of the main window.
        /// </summary>
        private unsafe void GoButton_Click(object sender, EventArgs e)
        {
            int Index, Status = 0, maxpct, maxlines;
            int count = this.VersionList.Items.Count;
            // Spaces, commas and semicolons all separate patterns, and runs of them yield no empty
            // entries: "*.cs, *.h;*.cpp" gives three types.
            string[] types = this.FileTypes.Text.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

            // The first failing rule sets the status. For example, one folder gives 27, and a
            // MaxLines of 1500 gives 19 once the earlier rules pass.
            if (count < 2) Status = 27;
            else if (count > CodeMeasureApp.MAXVERSIONS) Status = 32;
            else if (types.Length == 0) Status = 15;
            else if (types.Length > CodeMeasureApp.MAXFILETYPES) Status = 28;
            else if (!int.TryParse(this.MaxPct.Text, out maxpct) || maxpct < 0 || maxpct > 99) Status = 20;
            else if (!int.TryParse(this.MaxLines.Text, out maxlines) || maxlines < 0 || maxlines > 1000) Status = 19;
            else
            {
                // The limits are stored only when every check has passed.
                this.cma1.MaxPercentChanged = maxpct;
                this.cma1.MaxLinesChanged = maxlines;
            }
            if (Status != 0)
            {
                MessageBox.Show(this.cma1.getErrorMessage(Status), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // Entries keep list order, so the top entry, labelled Earliest, becomes version 0.
            this.cma1.VersionDirList = (sbyte**) Module1.malloc((uint) (count * sizeof(sbyte*)));
            this.cma1.SubdirList = (bool*) Module1.malloc((uint) count);
            for (Index = 0; Index < count; Index++)
            {
                this.cma1.VersionDirList[Index] = this.cma1.convert_string_to_char(this.VersionList.Items[Index].ToString());
                // A checked folder includes its subdirectories.
                this.cma1.SubdirList[Index] = this.VersionList.GetItemCheckState(Index) == CheckState.Checked;
            }
            // The counts are set only after their arrays are filled.
            this.cma1.NumVersions = count;
            this.cma1.FileTypeArray = (sbyte**) Module1.malloc((uint) (types.Length * sizeof(sbyte*)));
            for (Index = 0; Index < types.Length; Index++)
            {
                this.cma1.FileTypeArray[Index] = this.cma1.convert_string_to_char(types[Index]);
            }
            this.cma1.NumFileTypes = types.Length;

            // The checked radio button selects comparison against the first version instead of the
            // previous one. On failure EndComparison releases the buffers and this window stays
            // open.
            Status = this.cma1.CompareVersions(this.FirstVerButton.Checked);
            if (Status != 0)
            {
                MessageBox.Show(this.cma1.getErrorMessage(Status), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.cma1.EndComparison();
                return;
            }
            // The graph ends the comparison and shows this window again when it closes.
            this.Hide();
            new GraphForm(this.cma1.CLOC_array, this.cma1.NumCompletedVersions, this, this.cma1).Show();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.openConfigFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.openConfigFile(this.openConfigFileDialog.FileName);
            }
        }

        /// <summary>
        /// Reads a configuration file into the form. On an error the message is shown and the form
        /// stays as it was.
        /// </summary>
        private void openConfigFile(string CMCfilename)
        {
            string pattern;
            bool addFirstVer;
            int maxpct, maxlines;
            List<string> srcDir = new List<string>();
            List<bool> addDir = new List<bool>();

            // srcDir and addDir are filled in parallel, one check flag per folder path.
            int Status = this.cma1.ReadCMCfile(CMCfilename, out pattern, srcDir, addDir, out addFirstVer, out maxpct, out maxlines);
            if (Status != 0)
            {
                MessageBox.Show(this.cma1.getErrorMessage(Status), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // Existing entries are replaced only after a successful read, and each folder's stored
            // flag becomes its check state.
            this.VersionList.Items.Clear();
            for (int Index = 0; Index < srcDir.Count; Index++)
            {
                this.VersionList.Items.Add(srcDir[Index], addDir[Index]);
            }
            this.FileTypes.Text = pattern;
            this.FirstVerButton.Checked = addFirstVer;
            // Both radio buttons are set explicitly so the loaded mode is shown whatever was
            // selected before.
            this.PreVerButton.Checked = !addFirstVer;
            this.MaxPct.Text = maxpct.ToString();
            this.MaxLines.Text = maxlines.ToString();
            this.Statusfile.Text = "Configuration file: " + Path.GetFileName(CMCfilename);
            // Save now writes back to the opened file.
            this.saveConfigFileDialog.FileName = CMCfilename;
            // Cleared last, because the list, text and check changes above run the change
            // handlers, which set the flag to true.
            this.ParametersModified = false;
        }

        private void indexToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The user guide is shipped beside the program.
            Help.ShowHelpIndex(this, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CodeMeasure.htm"));
        }

        private void quitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosing, which ends the licensing library.
            this.Close();
        }

        private void licenseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the license window without blocking this one.
            new AuthorizeForm().Show();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Ends the licensing library only if MainForm_Load started it successfully.
            if (this.cma1.CrypKeyInitialized)
            {
                Module1.EndCrypkey();
            }
        }
    }
}
