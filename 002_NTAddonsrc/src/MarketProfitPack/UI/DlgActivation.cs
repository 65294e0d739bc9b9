/*
 * Shows a form that fills a read-only user code from the license object and an activation key read
 * from a file on disk, then enables OK or the trial request as the key is edited. Pressing OK
 * stores the typed key in ActivationKey and closes the form. If the key was not changed, the
 * caller sees Cancel instead. The trial button opens a mail message containing the pack version
 * and the user code.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace MarketProfitPack.UI
{
	public class DlgActivation : System.Windows.Forms.Form
	{
        /// <summary>
        /// While typing, OK is enabled only for keys of at least this many characters; for example,
        /// 111 characters leaves it disabled.
        /// </summary>
        private const int MinKeyLength = 112;

        private LbzTOk.iGncm license = null;

        public string LicensedProduct;

        public string ActivationKey;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.GroupBox gbUserCode;

        private System.Windows.Forms.TextBox tbUserCode;

        private System.Windows.Forms.GroupBox gbActivationKey;

        private System.Windows.Forms.TextBox tbActivationKey;

        private System.Windows.Forms.Button btnOK;

        private System.Windows.Forms.Button btnCancel;

        private System.Windows.Forms.Label lWarning;

        private System.Windows.Forms.Button btnRequestTrial;

		public DlgActivation(LbzTOk.iGncm license, string licensedProduct)
		{
			this.InitializeComponent();
            
            this.license = license;
            this.LicensedProduct = licensedProduct;
		}

        private void DlgActivation_Load(object sender, System.EventArgs e)
		{
			if (this.license == null)
            {
                this.Close();
            }

            // If reading either value throws, the empty catch leaves the affected box as it was.
            try
            {
                this.tbUserCode.Text = this.license.UserCode;
                this.tbActivationKey.Text = LbzTOk.LicenseKeyFile.ReadLicenseKeyByDiskFile();
            }
            catch { }

            this.lWarning.Text = (string.IsNullOrEmpty(LicensedProduct)) ? String.Empty : string.Format("Valid license not found for [{0}].", LicensedProduct);

            // Holds the key as loaded, so btnOK_Click can tell whether the user edited it.
            this.ActivationKey = this.tbActivationKey.Text;

            this.btnOK.Enabled = !string.IsNullOrEmpty(this.tbActivationKey.Text);
            // The trial request is offered only while no key is present.
            this.btnRequestTrial.Enabled = string.IsNullOrEmpty(this.tbActivationKey.Text);
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void tbActivationKey_TextChanged(object sender, System.EventArgs e)
		{
            this.btnOK.Enabled = 
                !string.IsNullOrEmpty(this.tbActivationKey.Text) && 
                !(this.tbActivationKey.Text.Length < DlgActivation.MinKeyLength);

            this.btnRequestTrial.Enabled = string.IsNullOrEmpty(this.tbActivationKey.Text);
        }

        private void btnOK_Click(object sender, System.EventArgs e)
		{
            // The case-insensitive match means an unchanged key overrides the button's OK result
            // with Cancel. The caller therefore gets OK only for a new key.
            if ( this.ActivationKey.Equals(this.tbActivationKey.Text, StringComparison.InvariantCultureIgnoreCase) )
            {
                this.DialogResult = DialogResult.Cancel;
            }

            // Callers read this field after the form closes.
            this.ActivationKey = this.tbActivationKey.Text;

            this.Close();
        }

        private void DlgActivation_Shown(object sender, System.EventArgs e)
        {
            // Focus is set here because controls cannot take focus before the form is visible.
            this.tbActivationKey.Focus();
        }

        private void tbUserCode_Enter(object sender, System.EventArgs e)
        {
            this.tbUserCode.SelectAll();
        }

        private void tbActivationKey_Enter(object sender, System.EventArgs e)
        {
            this.tbActivationKey.SelectAll();
        }

        private void btnRequestTrial_Click(object sender, EventArgs e)
        {
            // The version and user code are placed in the mail body, and %0D%0A encodes each line
            // break.
            Process.Start(string.Format(
                "mailto:payment@product-vendor.example?Subject=Trial license request MPP v.{0}&Body=Hello,%0D%0A%0D%0AHereby I request activation of trial version for 14 day period.%0D%0A%0D%0AMy user code is:%0D%0A{1}%0D%0A%0D%0ASincerely,%0D%0A%0D%0A", 
                uzLbxZ.PackGlobals.Version,
                tbUserCode.Text));
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		
        /// <summary>
        /// AcceptButton and CancelButton map Enter and Esc to OK and Cancel, and btnOK starts
        /// disabled until the Load handler runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbUserCode = new System.Windows.Forms.GroupBox();
            this.tbUserCode = new System.Windows.Forms.TextBox();
            this.gbActivationKey = new System.Windows.Forms.GroupBox();
            this.tbActivationKey = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lWarning = new System.Windows.Forms.Label();
            this.btnRequestTrial = new System.Windows.Forms.Button();
            this.gbUserCode.SuspendLayout();
            this.gbActivationKey.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbUserCode
            // 
            this.gbUserCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbUserCode.Controls.Add(this.tbUserCode);
            this.gbUserCode.Location = new System.Drawing.Point(12, 12);
            this.gbUserCode.Name = "gbUserCode";
            this.gbUserCode.Size = new System.Drawing.Size(534, 62);
            this.gbUserCode.TabIndex = 0;
            this.gbUserCode.TabStop = false;
            this.gbUserCode.Text = "User code";
            // 
            // tbUserCode
            // 
            this.tbUserCode.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbUserCode.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.tbUserCode.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tbUserCode.Location = new System.Drawing.Point(6, 19);
            this.tbUserCode.Multiline = true;
            this.tbUserCode.Name = "tbUserCode";
            this.tbUserCode.ReadOnly = true;
            this.tbUserCode.Size = new System.Drawing.Size(522, 37);
            this.tbUserCode.TabIndex = 5;
            this.tbUserCode.Enter += new System.EventHandler(this.tbUserCode_Enter);
            // 
            // gbActivationKey
            // 
            this.gbActivationKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbActivationKey.Controls.Add(this.tbActivationKey);
            this.gbActivationKey.Location = new System.Drawing.Point(12, 80);
            this.gbActivationKey.Name = "gbActivationKey";
            this.gbActivationKey.Size = new System.Drawing.Size(534, 59);
            this.gbActivationKey.TabIndex = 1;
            this.gbActivationKey.TabStop = false;
            this.gbActivationKey.Text = "Activation key:";
            // 
            // tbActivationKey
            // 
            this.tbActivationKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbActivationKey.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.tbActivationKey.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tbActivationKey.Location = new System.Drawing.Point(6, 19);
            this.tbActivationKey.Multiline = true;
            this.tbActivationKey.Name = "tbActivationKey";
            this.tbActivationKey.Size = new System.Drawing.Size(522, 34);
            this.tbActivationKey.TabIndex = 1;
            this.tbActivationKey.TextChanged += new System.EventHandler(this.tbActivationKey_TextChanged);
            this.tbActivationKey.Enter += new System.EventHandler(this.tbActivationKey_Enter);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(485, 145);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(61, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(418, 145);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(61, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lWarning
            // 
            this.lWarning.AutoSize = true;
            this.lWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lWarning.ForeColor = System.Drawing.Color.Red;
            this.lWarning.Location = new System.Drawing.Point(15, 148);
            this.lWarning.Name = "lWarning";
            this.lWarning.Size = new System.Drawing.Size(0, 13);
            this.lWarning.TabIndex = 4;
            // 
            // btnRequestTrial
            // 
            this.btnRequestTrial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRequestTrial.Location = new System.Drawing.Point(331, 145);
            this.btnRequestTrial.Name = "btnRequestTrial";
            this.btnRequestTrial.Size = new System.Drawing.Size(81, 23);
            this.btnRequestTrial.TabIndex = 4;
            this.btnRequestTrial.Text = "Trial request";
            this.btnRequestTrial.UseVisualStyleBackColor = true;
            this.btnRequestTrial.Click += new System.EventHandler(this.btnRequestTrial_Click);
            // 
            // DlgActivation
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(558, 175);
            this.ControlBox = false;
            this.Controls.Add(this.btnRequestTrial);
            this.Controls.Add(this.lWarning);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.gbActivationKey);
            this.Controls.Add(this.gbUserCode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DlgActivation";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Market Profit Pack activation";
            this.Load += new System.EventHandler(this.DlgActivation_Load);
            this.Shown += new System.EventHandler(this.DlgActivation_Shown);
            this.gbUserCode.ResumeLayout(false);
            this.gbUserCode.PerformLayout();
            this.gbActivationKey.ResumeLayout(false);
            this.gbActivationKey.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
