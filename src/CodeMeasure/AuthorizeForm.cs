/*
 * A Windows Forms dialog for licensing the program. On load it asks the licensing library for this
 * machine's site code and the days left on the license, and shows both in read-only boxes. The
 * link opens a mail message that carries that site code. The authorize button passes the typed key
 * to the library and, if it is accepted, shows the days again. Text passed to native code goes
 * through buffers from Module1.malloc or convert_string_to_char, and each is freed with
 * Module1.free once the handler is done with it.
 */
namespace CodeMeasure
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    /// <summary>
    /// Displays the authorization form and processes user input.
    /// </summary>
    public partial class AuthorizeForm : Form
    {
        private Label label1;
        private TextBox SiteCode;
        private TextBox AuthorizationKey;
        private Label label2;
        private Label label3;
        private LinkLabel AuthEmailLink;
        private Button AuthorizeButton;
        private Button CancelButton;
        private TextBox DaysRemaining;
        private Label label4;
        private Label label5;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components;

        /// <summary>
        /// Instance constructor.
        /// </summary>
        public AuthorizeForm()
        {
            // If InitializeComponent throws, the flag stays false and the partly built form is
            // disposed while the exception carries on out of the constructor.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The finally makes sure base disposal still runs when disposing the designer
            // components throws.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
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

        /// <summary>
        /// Disposes the designer components.
        /// </summary>
        private void DisposeComponents()
        {
            // The field may be null, and then only base disposal runs.
            Container container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AuthorizeForm));
            this.label1 = new Label();
            this.SiteCode = new TextBox();
            this.AuthorizationKey = new TextBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.AuthEmailLink = new LinkLabel();
            this.AuthorizeButton = new Button();
            this.CancelButton = new Button();
            this.DaysRemaining = new TextBox();
            this.label4 = new Label();
            this.label5 = new Label();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(65, 179);
            this.label1.Name = "label1";
            this.label1.Size = new Size(83, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Site Code:";
            this.label1.TextAlign = ContentAlignment.MiddleRight;
            //
            // SiteCode
            //
            this.SiteCode.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.SiteCode.Location = new Point(154, 173);
            this.SiteCode.Name = "SiteCode";
            this.SiteCode.ReadOnly = true;
            this.SiteCode.Size = new Size(226, 26);
            this.SiteCode.TabIndex = 1;
            //
            // AuthorizationKey
            //
            this.AuthorizationKey.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.AuthorizationKey.Location = new Point(154, 216);
            this.AuthorizationKey.Name = "AuthorizationKey";
            this.AuthorizationKey.Size = new Size(324, 26);
            this.AuthorizationKey.TabIndex = 3;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(11, 222);
            this.label2.Name = "label2";
            this.label2.Size = new Size(137, 20);
            this.label2.TabIndex = 2;
            this.label2.Text = "Authorization Key:";
            this.label2.TextAlign = ContentAlignment.MiddleRight;
            //
            // label3
            //
            this.label3.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new Point(15, 10);
            this.label3.Name = "label3";
            this.label3.Size = new Size(463, 108);
            this.label3.TabIndex = 4;
            this.label3.Text = resources.GetString("label3.Text");
            //
            // AuthEmailLink
            //
            this.AuthEmailLink.AutoSize = true;
            this.AuthEmailLink.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.AuthEmailLink.Location = new Point(150, 127);
            this.AuthEmailLink.Name = "AuthEmailLink";
            this.AuthEmailLink.Size = new Size(207, 20);
            this.AuthEmailLink.TabIndex = 5;
            this.AuthEmailLink.TabStop = true;
            this.AuthEmailLink.Text = "Click here to send the email.";
            this.AuthEmailLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.AuthEmailLink_LinkClicked);
            //
            // AuthorizeButton
            //
            this.AuthorizeButton.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.AuthorizeButton.Location = new Point(31, 304);
            this.AuthorizeButton.Name = "AuthorizeButton";
            this.AuthorizeButton.Size = new Size(168, 41);
            this.AuthorizeButton.TabIndex = 6;
            this.AuthorizeButton.Text = "Apply Authorization";
            this.AuthorizeButton.UseVisualStyleBackColor = true;
            this.AuthorizeButton.Click += new EventHandler(this.AuthorizeButton_Click);
            //
            // CancelButton
            //
            this.CancelButton.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.CancelButton.Location = new Point(276, 304);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new Size(168, 41);
            this.CancelButton.TabIndex = 7;
            this.CancelButton.Text = "Close";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new EventHandler(this.CancelButton_Click);
            //
            // DaysRemaining
            //
            this.DaysRemaining.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.DaysRemaining.Location = new Point(154, 255);
            this.DaysRemaining.Name = "DaysRemaining";
            this.DaysRemaining.ReadOnly = true;
            this.DaysRemaining.Size = new Size(77, 26);
            this.DaysRemaining.TabIndex = 9;
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new Point(6, 261);
            this.label4.Name = "label4";
            this.label4.Size = new Size(142, 20);
            this.label4.TabIndex = 8;
            this.label4.Text = "License Expiration:";
            this.label4.TextAlign = ContentAlignment.MiddleRight;
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new Point(237, 261);
            this.label5.Name = "label5";
            this.label5.Size = new Size(42, 20);
            this.label5.TabIndex = 10;
            this.label5.Text = "days";
            this.label5.TextAlign = ContentAlignment.MiddleRight;
            //
            // AuthorizeForm
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(492, 359);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.DaysRemaining);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.AuthorizeButton);
            this.Controls.Add(this.AuthEmailLink);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.AuthorizationKey);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.SiteCode);
            this.Controls.Add(this.label1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AuthorizeForm";
            this.Text = "CodeMeasure Authorization";
            this.Load += new EventHandler(this.AuthorizeForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Shows this machine's site code and the days left on the license.
        /// </summary>
        private unsafe void AuthorizeForm_Load(object sender, EventArgs e)
        {
            // Each handler makes its own app object for its library calls; this one is disposed at
            // the end of the handler.
            CodeMeasureApp app = new CodeMeasureApp();
            // The site code is short; this buffer leaves ample room for it and its terminator.
            sbyte* code = (sbyte*)Module1.malloc(64);
            // A nonzero return means failure: the message for error 7 is shown and the site code
            // box stays empty.
            if (app.CRYP_GetSiteCode(app.CrypKey_ErrString, code) != 0)
            {
                MessageBox.Show(app.getErrorMessage(7), "License error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                this.SiteCode.Text = new string(code);
            }
            // The managed string has already been copied out of the buffer, so it is freed on both
            // paths.
            Module1.free(code);
            int days = app.CRYP_GetLicenseDays();
            // A negative count means no expiry, so -1 shows "unlimited" while 30 shows "30".
            this.DaysRemaining.Text = days < 0 ? "unlimited" : days.ToString();
            app.Dispose();
        }

        /// <summary>
        /// User closes the form without authorizing.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// User clicked to send CodeMeasure license email.
        /// </summary>
        private void AuthEmailLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The site code shown at load goes into the message body; if it could not be read, the
            // body ends right after the label.
            Process.Start("mailto:authorize@vendor.example?subject=CodeMeasure license request" + "&body=SiteCode: " + this.SiteCode.Text);
        }

        /// <summary>
        /// Authorizes CodeMeasure.
        /// </summary>
        private unsafe void AuthorizeButton_Click(object sender, EventArgs e)
        {
            CodeMeasureApp app = new CodeMeasureApp();
            // An empty key is turned away before any native buffer is made, so this path has
            // nothing to free.
            if (this.AuthorizationKey.Text.Length == 0)
            {
                MessageBox.Show("You must enter a valid Authorization Key to begin using CodeMeasure", "License error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                // This native copy of the key is freed at the end of this branch, whether the save
                // worked or not.
                sbyte* key = app.convert_string_to_char(this.AuthorizationKey.Text);
                sbyte* errorText = app.CrypKey_ErrString;
                int result = Module1.SaveSiteKey(key);
                // A nonzero result means the key was not saved; the code and the app's error
                // buffer are passed to ExplainErr2 before the message for error 7 appears.
                if (result != 0)
                {
                    Module1.ExplainErr2(3, result, errorText);
                    MessageBox.Show(app.getErrorMessage(7), "License error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    // The wait cursor stays on while the day count is read again after a
                    // successful save.
                    this.UseWaitCursor = true;
                    int days = app.CRYP_GetLicenseDays();
                    if (days < 0)
                    {
                        this.DaysRemaining.Text = "unlimited";
                    }
                    else
                    {
                        this.DaysRemaining.Text = days.ToString();
                    }
                    this.UseWaitCursor = false;
                    MessageBox.Show("Authorization complete", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                // Freed after both outcomes, once SaveSiteKey has no further use for the key.
                Module1.free((void*)key);
            }
        }
    }
}
