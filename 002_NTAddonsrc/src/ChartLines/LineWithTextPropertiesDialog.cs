/*
 * A modal WinForms dialog for editing a LineWithText's text, text position, color, width, line
 * style, visibility, alert flag and pips. Dialog_Load copies the line's properties into the
 * controls. OK writes them back and closes with DialogResult.OK. Cancel closes with
 * DialogResult.Cancel and Remove closes with DialogResult.No, both without writing anything. The
 * caller reads the result through GetLineWithText.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Utilities;

namespace ChartLines
{
	public class LineWithTextPropertiesDialog : Form
	{
		/// <summary>
		/// The line being edited. Dialog_Load reads from it and btnOK_Click writes to it.
		/// </summary>
		private LineWithText lineWithText;

		private IContainer components;

		private GroupBox gbLine;

		private Label lWidth;

		private NumericUpDown udWidth;

		private Label lColor;

		private Button btnColor;

		private Button btnOK;

		private Button btnCancel;

		private Button btnRemove;

		private GroupBox gbText;

		private ComboBox cbTextPosition;

		private Label lTextPosition;

		private TextBox tbText;

		private ColorDialog colorDialog;

		private GroupBox gbVisibility;

		private Label lVisibility;

		private ComboBox cbVisibility;

		private ComboBox cbLineStyle;

		private Label lStyle;

		private CheckBox chbAlert;

		private NumericUpDown udPips;

		private GroupBox gbAlert;

		private Label lPips;

		public LineWithTextPropertiesDialog()
		{
			InitializeComponent();
			foreach (string name in Enum.GetNames(typeof(ELineWithTextLineStyle)))
			{
				cbLineStyle.Items.Add(DescriptionEnumConverter.GetDescription(typeof(ELineWithTextLineStyle), name));
			}
			foreach (string name2 in Enum.GetNames(typeof(ELineWithTextPosition)))
			{
				cbTextPosition.Items.Add(DescriptionEnumConverter.GetDescription(typeof(ELineWithTextPosition), name2));
			}
			foreach (string name3 in Enum.GetNames(typeof(ELineWithTextVisibility)))
			{
				cbVisibility.Items.Add(DescriptionEnumConverter.GetDescription(typeof(ELineWithTextVisibility), name3));
			}
			// The parameterless constructor edits a fresh LineWithText with that type's own
			// defaults.
			lineWithText = new LineWithText();
			if (lineWithText == null)
			{
				DialogResult = DialogResult.Abort;
				Close();
			}
		}

		/// <summary>
		/// This constructor edits the supplied line instead.
		/// </summary>
		public LineWithTextPropertiesDialog(LineWithText line)
		{
			if (line == null)
			{
				DialogResult = DialogResult.Abort;
				Close();
			}
			InitializeComponent();
			lineWithText = line;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void btnColor_Click(object sender, EventArgs e)
		{
			if (colorDialog.ShowDialog() == DialogResult.OK)
			{
				btnColor.BackColor = colorDialog.Color;
			}
		}

		/// <summary>
		/// btnOK has DialogResult.OK, so closing here makes ShowDialog return OK. Every field is
		/// written back, including ones the user left unchanged.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			lineWithText.Text = tbText.Text;
			// Combo items follow Enum.GetNames order, which is sorted by value. The cast from
			// SelectedIndex is only correct while the enum members are numbered 0, 1, 2 and so on
			// with no gaps.
			lineWithText.TextPosition = (ELineWithTextPosition) cbTextPosition.SelectedIndex;
			lineWithText.LineColor = btnColor.BackColor;
			// udWidth is limited to 1..10 and udPips keeps the default 0..100 range, so both byte
			// casts fit.
			lineWithText.LineWidth = (byte) udWidth.Value;
			lineWithText.LineStyle = (ELineWithTextLineStyle) cbLineStyle.SelectedIndex;
			lineWithText.Visibility = (ELineWithTextVisibility) cbVisibility.SelectedIndex;
			lineWithText.AlertOn = chbAlert.Checked;
			lineWithText.Pips = (byte) udPips.Value;
			Close();
		}

		/// <summary>
		/// Nothing is written back here. The button's DialogResult.No is the caller's signal to
		/// remove the line.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void Dialog_Load(object sender, EventArgs e)
		{
			// The lists are cleared before being refilled, so each holds one entry per member
			// whichever constructor ran.
			cbLineStyle.Items.Clear();
			foreach (string name in Enum.GetNames(typeof(ELineWithTextLineStyle)))
			{
				cbLineStyle.Items.Add(DescriptionEnumConverter.GetDescription(typeof(ELineWithTextLineStyle), name));
			}
			cbTextPosition.Items.Clear();
			foreach (string name2 in Enum.GetNames(typeof(ELineWithTextPosition)))
			{
				cbTextPosition.Items.Add(DescriptionEnumConverter.GetDescription(typeof(ELineWithTextPosition), name2));
			}
			cbVisibility.Items.Clear();
			foreach (string name3 in Enum.GetNames(typeof(ELineWithTextVisibility)))
			{
				cbVisibility.Items.Add(DescriptionEnumConverter.GetDescription(typeof(ELineWithTextVisibility), name3));
			}
			tbText.Focus();
			tbText.Text = lineWithText.Text;
			cbTextPosition.SelectedIndex = (int) lineWithText.TextPosition;
			cbLineStyle.SelectedIndex = (int) lineWithText.LineStyle;
			cbVisibility.SelectedIndex = (int) lineWithText.Visibility;
			btnColor.BackColor = lineWithText.LineColor;
			udWidth.Value = lineWithText.LineWidth;
			chbAlert.Checked = lineWithText.AlertOn;
			udPips.Value = lineWithText.Pips;
			// Remove stays disabled while the line's Price is 0.0.
			btnRemove.Enabled = lineWithText.Price != 0.0;
		}

		public LineWithText GetLineWithText()
		{
			return lineWithText;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// new decimal(int[4]) takes the low 32 bits from the first element, so {10,0,0,0} gives
		/// 10. Width therefore defaults to 2 within 1..10, and pips defaults to 3. Enter triggers
		/// OK and Escape triggers Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			gbLine = new GroupBox();
			cbLineStyle = new ComboBox();
			lStyle = new Label();
			lWidth = new Label();
			udWidth = new NumericUpDown();
			lColor = new Label();
			btnColor = new Button();
			btnOK = new Button();
			btnCancel = new Button();
			btnRemove = new Button();
			gbText = new GroupBox();
			cbTextPosition = new ComboBox();
			lTextPosition = new Label();
			tbText = new TextBox();
			colorDialog = new ColorDialog();
			gbVisibility = new GroupBox();
			lVisibility = new Label();
			cbVisibility = new ComboBox();
			chbAlert = new CheckBox();
			lPips = new Label();
			udPips = new NumericUpDown();
			gbAlert = new GroupBox();
			gbLine.SuspendLayout();
			udWidth.BeginInit();
			gbText.SuspendLayout();
			gbVisibility.SuspendLayout();
			udPips.BeginInit();
			gbAlert.SuspendLayout();
			SuspendLayout();
			gbLine.Controls.Add(cbLineStyle);
			gbLine.Controls.Add(lStyle);
			gbLine.Controls.Add(lWidth);
			gbLine.Controls.Add(udWidth);
			gbLine.Controls.Add(lColor);
			gbLine.Controls.Add(btnColor);
			gbLine.Location = new Point(10, 12);
			gbLine.MaximumSize = new Size(150, 175);
			gbLine.MinimumSize = new Size(113, 75);
			gbLine.Name = "gbLine";
			gbLine.Size = new Size(139, 102);
			gbLine.TabIndex = 2;
			gbLine.TabStop = false;
			gbLine.Text = "Line:";
			cbLineStyle.DropDownStyle = ComboBoxStyle.DropDownList;
			cbLineStyle.FormattingEnabled = true;
			cbLineStyle.Location = new Point(52, 72);
			cbLineStyle.Name = "cbLineStyle";
			cbLineStyle.Size = new Size(81, 21);
			cbLineStyle.TabIndex = 6;
			lStyle.AutoSize = true;
			lStyle.Location = new Point(11, 75);
			lStyle.Name = "lStyle";
			lStyle.Size = new Size(33, 13);
			lStyle.TabIndex = 5;
			lStyle.Text = "Style:";
			lStyle.TextAlign = ContentAlignment.MiddleRight;
			lWidth.AutoSize = true;
			lWidth.Location = new Point(6, 49);
			lWidth.Name = "lWidth";
			lWidth.Size = new Size(38, 13);
			lWidth.TabIndex = 0;
			lWidth.Text = "Width:";
			lWidth.TextAlign = ContentAlignment.MiddleRight;
			udWidth.Location = new Point(78, 46);
			NumericUpDown numericUpDown = udWidth;
			int[] array = new int[4];
			array[0] = 10;
			numericUpDown.Maximum = new decimal(array);
			NumericUpDown numericUpDown2 = udWidth;
			int[] widthMinBits = new int[4];
			widthMinBits[0] = 1;
			numericUpDown2.Minimum = new decimal(widthMinBits);
			udWidth.Name = "udWidth";
			udWidth.Size = new Size(55, 20);
			udWidth.TabIndex = 5;
			udWidth.TextAlign = HorizontalAlignment.Center;
			NumericUpDown numericUpDown3 = udWidth;
			int[] widthValueBits = new int[4];
			widthValueBits[0] = 2;
			numericUpDown3.Value = new decimal(widthValueBits);
			lColor.AutoSize = true;
			lColor.Location = new Point(11, 21);
			lColor.Name = "lColor";
			lColor.Size = new Size(34, 13);
			lColor.TabIndex = 0;
			lColor.Text = "Color:";
			lColor.TextAlign = ContentAlignment.MiddleRight;
			btnColor.BackColor = Color.Black;
			btnColor.FlatStyle = FlatStyle.Flat;
			btnColor.Location = new Point(52, 17);
			btnColor.Margin = new Padding(0);
			btnColor.Name = "btnColor";
			btnColor.Size = new Size(81, 21);
			btnColor.TabIndex = 4;
			btnColor.UseVisualStyleBackColor = false;
			btnColor.Click += btnColor_Click;
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(315, 143);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(75, 23);
			btnOK.TabIndex = 9;
			btnOK.Text = "OK";
			btnOK.UseVisualStyleBackColor = true;
			btnOK.Click += btnOK_Click;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(236, 143);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.TabIndex = 10;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += btnCancel_Click;
			btnRemove.DialogResult = DialogResult.No;
			btnRemove.Enabled = false;
			btnRemove.Location = new Point(155, 143);
			btnRemove.Name = "btnRemove";
			btnRemove.Size = new Size(75, 23);
			btnRemove.TabIndex = 11;
			btnRemove.Text = "Remove";
			btnRemove.UseVisualStyleBackColor = true;
			btnRemove.Click += btnRemove_Click;
			gbText.Controls.Add(cbTextPosition);
			gbText.Controls.Add(lTextPosition);
			gbText.Controls.Add(tbText);
			gbText.Location = new Point(155, 12);
			gbText.MaximumSize = new Size(400, 75);
			gbText.MinimumSize = new Size(200, 75);
			gbText.Name = "gbText";
			gbText.Size = new Size(235, 75);
			gbText.TabIndex = 0;
			gbText.TabStop = false;
			gbText.Text = "Text:";
			cbTextPosition.Anchor = (AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left);
			cbTextPosition.DropDownStyle = ComboBoxStyle.DropDownList;
			cbTextPosition.FormattingEnabled = true;
			cbTextPosition.Location = new Point(59, 46);
			cbTextPosition.Name = "cbTextPosition";
			cbTextPosition.Size = new Size(170, 21);
			cbTextPosition.TabIndex = 2;
			lTextPosition.AutoSize = true;
			lTextPosition.Location = new Point(6, 49);
			lTextPosition.Name = "lTextPosition";
			lTextPosition.Size = new Size(47, 13);
			lTextPosition.TabIndex = 0;
			lTextPosition.Text = "Position:";
			tbText.Anchor = (AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left);
			tbText.Location = new Point(9, 19);
			tbText.Name = "tbText";
			tbText.Size = new Size(220, 20);
			tbText.TabIndex = 1;
			gbVisibility.Controls.Add(lVisibility);
			gbVisibility.Controls.Add(cbVisibility);
			gbVisibility.Location = new Point(155, 91);
			gbVisibility.Name = "gbVisibility";
			gbVisibility.Size = new Size(235, 46);
			gbVisibility.TabIndex = 1;
			gbVisibility.TabStop = false;
			lVisibility.AutoSize = true;
			lVisibility.Location = new Point(6, 20);
			lVisibility.Name = "lVisibility";
			lVisibility.Size = new Size(46, 13);
			lVisibility.TabIndex = 1;
			lVisibility.Text = "Visibility:";
			cbVisibility.Anchor = (AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left);
			cbVisibility.DropDownStyle = ComboBoxStyle.DropDownList;
			cbVisibility.FormattingEnabled = true;
			cbVisibility.Location = new Point(58, 17);
			cbVisibility.Name = "cbVisibility";
			cbVisibility.Size = new Size(171, 21);
			cbVisibility.TabIndex = 3;
			chbAlert.AutoSize = true;
			chbAlert.CheckAlign = ContentAlignment.MiddleRight;
			chbAlert.Location = new Point(7, 22);
			chbAlert.Name = "chbAlert";
			chbAlert.Size = new Size(40, 17);
			chbAlert.TabIndex = 7;
			chbAlert.Text = "On";
			chbAlert.UseVisualStyleBackColor = true;
			lPips.AutoSize = true;
			lPips.Location = new Point(58, 22);
			lPips.Name = "lPips";
			lPips.Size = new Size(30, 13);
			lPips.TabIndex = 10;
			lPips.Text = "Pips:";
			udPips.Location = new Point(94, 19);
			udPips.Name = "udPips";
			udPips.Size = new Size(36, 20);
			udPips.TabIndex = 8;
			udPips.TextAlign = HorizontalAlignment.Center;
			NumericUpDown numericUpDown4 = udPips;
			int[] pipsValueBits = new int[4];
			pipsValueBits[0] = 3;
			numericUpDown4.Value = new decimal(pipsValueBits);
			gbAlert.Controls.Add(chbAlert);
			gbAlert.Controls.Add(udPips);
			gbAlert.Controls.Add(lPips);
			gbAlert.Location = new Point(12, 121);
			gbAlert.Name = "gbAlert";
			gbAlert.Size = new Size(136, 48);
			gbAlert.TabIndex = 3;
			gbAlert.TabStop = false;
			gbAlert.Text = "Alert:";
			AcceptButton = btnOK;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new Size(399, 177);
			ControlBox = false;
			base.Controls.Add(gbAlert);
			base.Controls.Add(gbVisibility);
			base.Controls.Add(gbText);
			base.Controls.Add(btnRemove);
			base.Controls.Add(btnCancel);
			base.Controls.Add(btnOK);
			base.Controls.Add(gbLine);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			base.Name = "DlgLineTextProperties";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Line with text properties";
			Load += Dialog_Load;
			gbLine.ResumeLayout(false);
			gbLine.PerformLayout();
			udWidth.EndInit();
			gbText.ResumeLayout(false);
			gbText.PerformLayout();
			gbVisibility.ResumeLayout(false);
			gbVisibility.PerformLayout();
			udPips.EndInit();
			gbAlert.ResumeLayout(false);
			gbAlert.PerformLayout();
			ResumeLayout(false);
		}
	}
}
