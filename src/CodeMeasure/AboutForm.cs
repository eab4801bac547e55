using System;
using System.Drawing;
using System.Windows.Forms;

namespace CodeMeasure
{
    public class AboutForm : Form
    {
        private System.Windows.Forms.Label ProgramLabel;
        private System.Windows.Forms.Label CopyrightLabel;
        private System.Windows.Forms.Label VersionLabel;
        private System.Windows.Forms.Label CompanyLabel;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.Label RightsLabel;
        private System.ComponentModel.Container components;

        public AboutForm()
        {
            // If InitializeComponent throws, this flag stays false and the finally block disposes
            // the partly built form before the exception propagates.
            bool InitSuccess = false;
            try
            {
                InitializeComponent();
                InitSuccess = true;
            }
            finally { 
                if (!InitSuccess)
                {
                    base.Dispose(true); 
                }
            }
        }

        private void DisposeComponents()
        {
            System.ComponentModel.Container container = components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        /// <summary>
        /// With disposing true, the components container is released first, and the finally makes
        /// sure the base form is still disposed if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.ProgramLabel = new System.Windows.Forms.Label();
            this.CopyrightLabel = new System.Windows.Forms.Label();
            this.VersionLabel = new System.Windows.Forms.Label();
            this.CompanyLabel = new System.Windows.Forms.Label();
            this.CloseButton = new System.Windows.Forms.Button();
            this.RightsLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // ProgramLabel
            // 
            this.ProgramLabel.AutoSize = true;
            this.ProgramLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProgramLabel.Location = new System.Drawing.Point(12, 9);
            this.ProgramLabel.Name = "ProgramLabel";
            this.ProgramLabel.Size = new System.Drawing.Size(76, 20);
            this.ProgramLabel.TabIndex = 0;
            this.ProgramLabel.Text = "Program";
            // 
            // CopyrightLabel
            // 
            this.CopyrightLabel.AutoSize = true;
            this.CopyrightLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CopyrightLabel.Location = new System.Drawing.Point(13, 45);
            this.CopyrightLabel.Name = "CopyrightLabel";
            this.CopyrightLabel.Size = new System.Drawing.Size(65, 16);
            this.CopyrightLabel.TabIndex = 1;
            this.CopyrightLabel.Text = "Copyright";
            // 
            // VersionLabel
            // 
            this.VersionLabel.AutoSize = true;
            this.VersionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VersionLabel.Location = new System.Drawing.Point(13, 29);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Size = new System.Drawing.Size(54, 16);
            this.VersionLabel.TabIndex = 2;
            this.VersionLabel.Text = "Version";
            // 
            // CompanyLabel
            // 
            this.CompanyLabel.AutoSize = true;
            this.CompanyLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CompanyLabel.Location = new System.Drawing.Point(13, 61);
            this.CompanyLabel.Name = "CompanyLabel";
            this.CompanyLabel.Size = new System.Drawing.Size(66, 16);
            this.CompanyLabel.TabIndex = 3;
            this.CompanyLabel.Text = "Company";
            // 
            // CloseButton
            // 
            this.CloseButton.Location = new System.Drawing.Point(189, 62);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(68, 31);
            this.CloseButton.TabIndex = 4;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // RightsLabel
            // 
            this.RightsLabel.AutoSize = true;
            this.RightsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RightsLabel.Location = new System.Drawing.Point(13, 77);
            this.RightsLabel.Name = "RightsLabel";
            this.RightsLabel.Size = new System.Drawing.Size(115, 16);
            this.RightsLabel.TabIndex = 5;
            this.RightsLabel.Text = "All rights reserved";
            // 
            // AboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(269, 105);
            this.Controls.Add(this.RightsLabel);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.CompanyLabel);
            this.Controls.Add(this.VersionLabel);
            this.Controls.Add(this.CopyrightLabel);
            this.Controls.Add(this.ProgramLabel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AboutForm";
            this.Text = "About";
            this.Load += new System.EventHandler(this.AboutForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Runs on Load, so the designer placeholders such as "Program" and "Version" appear only
        /// at design time; at run time they come from the running application's product and company
        /// settings.
        /// </summary>
        private void AboutForm_Load(object sender, EventArgs e)
        {
            // https://msdn.microsoft.com/en-us/library/system.windows.forms.application.productname
            this.Text = "About " + Application.ProductName;
            // https://msdn.microsoft.com/en-us/library/system.diagnostics.fileversioninfo.productversion
            this.ProgramLabel.Text = Application.ProductName;
            this.VersionLabel.Text = "Version " + Application.ProductVersion;
            this.CompanyLabel.Text = Application.CompanyName;
            this.CopyrightLabel.Text = "Copyright (c) 2009-2015";
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
