/*
 * Modal activation prompt: the caller sets IndicatorName, UserCode and an optional ActivationKey,
 * shows the form, then reads ActivationKey and DialogResult. The Shown handler copies the
 * properties into the controls, and Activate copies the typed key back before closing.
 */
#region Using declarations
using System;
using System.Drawing;
using System.Windows.Forms;
#endregion

public partial class RegistrationDialog : Form
{
    public string IndicatorName { get; set; } = string.Empty;
    public string UserCode { get; set; } = string.Empty;
    public string ActivationKey { get; set; } = string.Empty;

    public RegistrationDialog() => InitializeComponent();

    /// <summary>
    /// Activate carries DialogResult.OK and Exit carries Cancel, so the caller can tell them apart;
    /// Exit leaves ActivationKey as it was set.
    /// </summary>
    private void btnActivate_Click(object sender, EventArgs e)
    {
        // The key box upper-cases its input and stops at 125 characters, so the stored key is
        // upper-case.
        ActivationKey = tbActivationKey.Text;
        Close();
    }

    private void btnExit_Click(object sender, EventArgs e) => Close();

    /// <summary>
    /// Runs once the form is displayed, so values assigned before showing it reach the controls;
    /// the label text is rebuilt with the product name.
    /// </summary>
    private void FormActivation_Shown(object sender, EventArgs e)
    {
        lblNoValidLicense.Text = "Nemáte platnou licenci k produktu \"" + IndicatorName + "\".\n" +
                                                   "Prosím, kontaktujte nás pro získání aktivačního kódu.";
        tbUserCode.Text = UserCode;
        tbActivationKey.Text = ActivationKey;

        tbActivationKey.Focus();
        tbActivationKey.SelectAll();
    }
}
#region partial class

public partial class RegistrationDialog
{

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.Label lblNoValidLicense;
    private System.Windows.Forms.Panel panelUserCode;
    private System.Windows.Forms.TextBox tbUserCode;
    private System.Windows.Forms.Label lblUserCode;
    private System.Windows.Forms.FlowLayoutPanel flpButtons;
    private System.Windows.Forms.Button btnExit;
    private System.Windows.Forms.Button btnActivate;
    private System.Windows.Forms.Panel panelActivationKey;
    private System.Windows.Forms.TextBox tbActivationKey;
    private System.Windows.Forms.Label lblActivationKey;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.toolTip = new System.Windows.Forms.ToolTip(this.components);
        this.btnExit = new System.Windows.Forms.Button();
        this.btnActivate = new System.Windows.Forms.Button();
        this.lblNoValidLicense = new System.Windows.Forms.Label();
        this.panelUserCode = new System.Windows.Forms.Panel();
        this.tbUserCode = new System.Windows.Forms.TextBox();
        this.lblUserCode = new System.Windows.Forms.Label();
        this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
        this.panelActivationKey = new System.Windows.Forms.Panel();
        this.tbActivationKey = new System.Windows.Forms.TextBox();
        this.lblActivationKey = new System.Windows.Forms.Label();
        this.panelUserCode.SuspendLayout();
        this.flpButtons.SuspendLayout();
        this.panelActivationKey.SuspendLayout();
        this.SuspendLayout();
        // 
        // btnExit
        // 
        this.btnExit.AutoSize = true;
        this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnExit.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        this.btnExit.Location = new System.Drawing.Point(429, 8);
        this.btnExit.Name = "btnExit";
        this.btnExit.Size = new System.Drawing.Size(75, 26);
        this.btnExit.TabIndex = 3;
        this.btnExit.Text = "Ukončit";
        this.toolTip.SetToolTip(this.btnExit, "Zavření bez aktivace. Indikátor nebude spuštěný.");
        this.btnExit.UseVisualStyleBackColor = true;
        this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
        // 
        // btnActivate
        // 
        this.btnActivate.AutoSize = true;
        this.btnActivate.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btnActivate.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        this.btnActivate.Location = new System.Drawing.Point(306, 8);
        this.btnActivate.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
        this.btnActivate.Name = "btnActivate";
        this.btnActivate.Size = new System.Drawing.Size(110, 26);
        this.btnActivate.TabIndex = 2;
        this.btnActivate.Text = "Aktivovat";
        this.toolTip.SetToolTip(this.btnActivate, "Ověření aktivačního kódu.");
        this.btnActivate.UseVisualStyleBackColor = true;
        this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
        // 
        // lblNoValidLicense
        // 
        this.lblNoValidLicense.Dock = System.Windows.Forms.DockStyle.Top;
        this.lblNoValidLicense.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        this.lblNoValidLicense.ForeColor = System.Drawing.Color.Red;
        this.lblNoValidLicense.Location = new System.Drawing.Point(0, 0);
        this.lblNoValidLicense.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
        this.lblNoValidLicense.Name = "lblNoValidLicense";
        this.lblNoValidLicense.Padding = new System.Windows.Forms.Padding(2);
        this.lblNoValidLicense.Size = new System.Drawing.Size(517, 41);
        this.lblNoValidLicense.TabIndex = 0;
        this.lblNoValidLicense.Text = "Nemáte platnou licenci. Prosím, kontaktujte nás pro získání aktivačního kódu.";
        this.lblNoValidLicense.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // panelUserCode
        // 
        this.panelUserCode.Controls.Add(this.tbUserCode);
        this.panelUserCode.Controls.Add(this.lblUserCode);
        this.panelUserCode.Location = new System.Drawing.Point(0, 43);
        this.panelUserCode.Name = "panelUserCode";
        this.panelUserCode.Padding = new System.Windows.Forms.Padding(5);
        this.panelUserCode.Size = new System.Drawing.Size(516, 55);
        this.panelUserCode.TabIndex = 0;
        // 
        // tbUserCode
        // 
        this.tbUserCode.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.tbUserCode.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        this.tbUserCode.Location = new System.Drawing.Point(5, 29);
        this.tbUserCode.Name = "tbUserCode";
        this.tbUserCode.ReadOnly = true;
        this.tbUserCode.Size = new System.Drawing.Size(506, 21);
        this.tbUserCode.TabIndex = 0;
        this.tbUserCode.TabStop = false;
        // 
        // lblUserCode
        // 
        this.lblUserCode.Dock = System.Windows.Forms.DockStyle.Top;
        this.lblUserCode.Location = new System.Drawing.Point(5, 5);
        this.lblUserCode.Name = "lblUserCode";
        this.lblUserCode.Size = new System.Drawing.Size(506, 25);
        this.lblUserCode.TabIndex = 0;
        this.lblUserCode.Text = "Uživ. kód:";
        this.lblUserCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // flpButtons
        // 
        this.flpButtons.AutoSize = true;
        this.flpButtons.Controls.Add(this.btnExit);
        this.flpButtons.Controls.Add(this.btnActivate);
        this.flpButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.flpButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
        this.flpButtons.Location = new System.Drawing.Point(0, 168);
        this.flpButtons.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
        this.flpButtons.Name = "flpButtons";
        this.flpButtons.Padding = new System.Windows.Forms.Padding(5);
        this.flpButtons.Size = new System.Drawing.Size(517, 42);
        this.flpButtons.TabIndex = 0;
        this.flpButtons.WrapContents = false;
        // 
        // panelActivationKey
        // 
        this.panelActivationKey.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.panelActivationKey.Controls.Add(this.tbActivationKey);
        this.panelActivationKey.Controls.Add(this.lblActivationKey);
        this.panelActivationKey.Location = new System.Drawing.Point(1, 106);
        this.panelActivationKey.Name = "panelActivationKey";
        this.panelActivationKey.Padding = new System.Windows.Forms.Padding(5, 5, 5, 15);
        this.panelActivationKey.Size = new System.Drawing.Size(516, 49);
        this.panelActivationKey.TabIndex = 0;
        // 
        // tbActivationKey
        // 
        this.tbActivationKey.AllowDrop = true;
        this.tbActivationKey.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
        this.tbActivationKey.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tbActivationKey.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        this.tbActivationKey.Location = new System.Drawing.Point(5, 23);
        this.tbActivationKey.MaxLength = 125;
        this.tbActivationKey.Name = "tbActivationKey";
        this.tbActivationKey.Size = new System.Drawing.Size(506, 21);
        this.tbActivationKey.TabIndex = 1;
        // 
        // lblActivationKey
        // 
        this.lblActivationKey.AutoSize = true;
        this.lblActivationKey.Dock = System.Windows.Forms.DockStyle.Top;
        this.lblActivationKey.Location = new System.Drawing.Point(5, 5);
        this.lblActivationKey.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
        this.lblActivationKey.Name = "lblActivationKey";
        this.lblActivationKey.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
        this.lblActivationKey.Size = new System.Drawing.Size(159, 18);
        this.lblActivationKey.TabIndex = 0;
        this.lblActivationKey.Text = "Váš aktivační kód:";
        this.lblActivationKey.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
        // 
        // FormActivation
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(517, 210);
        this.ControlBox = false;
        this.Controls.Add(this.panelActivationKey);
        this.Controls.Add(this.flpButtons);
        this.Controls.Add(this.panelUserCode);
        this.Controls.Add(this.lblNoValidLicense);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "FormActivation";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Aktivace produktu \"Market Profit Pack\"";
        this.Shown += new System.EventHandler(this.FormActivation_Shown);
        this.panelUserCode.ResumeLayout(false);
        this.panelUserCode.PerformLayout();
        this.flpButtons.ResumeLayout(false);
        this.flpButtons.PerformLayout();
        this.panelActivationKey.ResumeLayout(false);
        this.panelActivationKey.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
#endregion
