using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.IO;



namespace MarketProfitPack.Utility
{
    #region Drawing Aids

    /// <summary>
    /// Handles more functional parsing of colours.
    /// </summary>
    public sealed class ColorEx
    {
        /// <summary>
        /// Parses the string and returns the appropriate colour.
        /// </summary>
        public static Color Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException();

            if (value.Length >= 2 && value.Substring(0, 2).ToLower().CompareTo("n:") == 0)
                return Color.FromName(value.Substring(2));
            else
                return Color.FromArgb(int.Parse(value, System.Globalization.NumberStyles.HexNumber));
        }

        /// <summary>
        /// Converts the colour into a saveable string.
        /// </summary>
        /// <param name="color">The colour to string.</param>
        /// <returns></returns>
        public static string ToString(Color color)
        {
            if (color.IsEmpty)
                throw new ArgumentException();

            if (color.IsNamedColor)
                return string.Format("n:{0}", color.Name);
            else
                return color.ToArgb().ToString("x");
        }
    }

    /// <summary>
    /// Handles the serialising of pens.
    /// </summary>
    public sealed class PenEx
    {
        /// <summary>
        /// Parses the string and returns the appropriate pen.
        /// </summary>
        public static Pen Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException();

            string[] components = value.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            if (components.Length != 3)
                throw new ArgumentException();

            try
            {
                Color color = ColorEx.Parse(components[0]);
                float width = float.Parse(components[2]);

                return new Pen(color, width) { DashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), components[1]) };
            }
            catch
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Converts the pen into a saveable string.
        /// </summary>
        /// <param name="pen">The pen to string.</param>
        /// <returns></returns>
        public static string ToString(Pen pen)
        {
            if (pen == null)
                throw new ArgumentNullException();

            return string.Format("{0}|{1}|{2}", ColorEx.ToString(pen.Color), pen.DashStyle, pen.Width);
        }
    }

    public sealed class FontEx
    {
    }

    /// <summary>
    /// Utility type-editor for sound files.
    /// </summary>
    class Sound_EX_Editor_UI : System.Drawing.Design.UITypeEditor
    {
        // Default file browser
        private System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();

        /// <summary>
        /// UI frame style.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Edits/returns the relevant read/write string.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="provider">provider.</param>
        /// <param name="value">Current path of the sound file.</param>
        /// <returns>Current path of the sound file.</returns>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            string FileName = Convert.ToString(value);
            if (!string.IsNullOrEmpty(FileName) && File.Exists(FileName))
            {
                this.ofd.InitialDirectory = Path.GetDirectoryName(FileName);
                this.ofd.FileName = Path.GetFileName(FileName);
            }
            else
            {
                this.ofd.InitialDirectory = NinjaTrader.Cbi.Core.InstallDir + "sounds";
                this.ofd.FileName = string.Empty;
            }

            this.ofd.RestoreDirectory = true;
            this.ofd.CheckFileExists = true;
            this.ofd.CheckPathExists = true;

            this.ofd.Filter = "Sound files (*.wav;*.mp3;*.ogg)|*.wav;*.mp3;*.ogg";

            if (this.ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                return this.ofd.FileName;

            return base.EditValue(context, provider, value);
        }
    }

    /// <summary>
    /// Utility type-editor for zip packs.
    /// </summary>
    class Zip_EX_Editor_UI : System.Drawing.Design.UITypeEditor
    {
        // Default file browser
        private System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();

        /// <summary>
        /// UI frame style.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Edits/returns the relevant read/write string.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="provider">provider.</param>
        /// <param name="value">Current path of the zip file.</param>
        /// <returns>Current path of the zip file.</returns>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            string FileName = Convert.ToString(value);
            if (!string.IsNullOrEmpty(FileName) && File.Exists(FileName))
            {
                this.ofd.InitialDirectory = Path.GetDirectoryName(FileName);
                this.ofd.FileName = Path.GetFileName(FileName);
            }
            else
            {
                this.ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                this.ofd.FileName = string.Empty;
            }

            this.ofd.RestoreDirectory = true;
            this.ofd.CheckFileExists = true;
            this.ofd.CheckPathExists = true;

            this.ofd.Filter = "Zip files (*.zip)|*.zip";

            if (this.ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                return this.ofd.FileName;

            return base.EditValue(context, provider, value);
        }
    }

    /// <summary>
    /// Utility type-editor for executables.
    /// </summary>
    class Exe_EX_Editor_UI : System.Drawing.Design.UITypeEditor
    {
        // Default file browser
        private System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();

        /// <summary>
        /// UI frame style.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Edits/returns the relevant read/write string.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="provider">provider.</param>
        /// <param name="value">Current path of the executable.</param>
        /// <returns>Current path of the executable.</returns>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            string FileName = Convert.ToString(value);
            if (!string.IsNullOrEmpty(FileName) && File.Exists(FileName))
            {
                this.ofd.InitialDirectory = Path.GetDirectoryName(FileName);
                this.ofd.FileName = Path.GetFileName(FileName);
            }
            else
            {
                this.ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                this.ofd.FileName = string.Empty;
            }

            this.ofd.RestoreDirectory = true;
            this.ofd.CheckFileExists = true;
            this.ofd.CheckPathExists = true;

            this.ofd.Filter = "Exe files (*.exe)|*.exe";

            if (this.ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                return this.ofd.FileName;

            return base.EditValue(context, provider, value);
        }
    }
    
    #endregion
}
