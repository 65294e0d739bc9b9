// Stand-in for NinjaTrader 7 (NinjaTrader.Gui, NinjaTrader.Gui.Design): workspaces, property-grid attributes and editors,
// colour and font serialisation.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;

namespace NinjaTrader.Gui
{
	public static class WorkspaceOptions
	{
		/// <summary>The workspace file open now: NinjaTrader's default workspace in the user data folder.</summary>
		public static string GetCurrentFilename()
		{
			return Path.Combine(Path.Combine(NinjaTrader.Cbi.Core.UserDataDir, "workspaces"), "Untitled 1.xml");
		}
	}
}

namespace NinjaTrader.Gui.Tools
{
	// NinjaTrader's tool windows live here; the indicators only name the namespace.
	class ToolWindow { }
}

namespace NinjaTrader.Code
{
	// NinjaTrader's NinjaScript output window lives here; the indicators only name the namespace.
	class OutputWindow { }
}

namespace NinjaTrader.Gui.Design
{
	[AttributeUsage(AttributeTargets.All)]
	public class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
	{
		public DisplayNameAttribute(string displayName) : base(displayName) { }
	}

	/// <summary>Marks a property that changes only how the indicator looks, not what it calculates.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class VisualizationOnlyAttribute : Attribute
	{
	}

	/// <summary>Shows a pen's colour, width and dash style in the property grid.</summary>
	public class PenConverter : ExpandableObjectConverter
	{
	}

	/// <summary>Edits a pen in the property grid through its expanded members.</summary>
	public class PenEditor : UITypeEditor
	{
	}

	public static class SerializableColor
	{
		public static string ToString(Color color)
		{
			return color.IsNamedColor ? color.Name : color.ToArgb().ToString();
		}

		public static Color FromString(string value)
		{
			int argb;
			return int.TryParse(value, out argb) ? Color.FromArgb(argb) : Color.FromName(value);
		}
	}

	public static class SerializableFont
	{
		public static string ToString(Font font)
		{
			return new FontConverter().ConvertToInvariantString(font);
		}

		public static Font FromString(string value)
		{
			return (Font)new FontConverter().ConvertFromInvariantString(value);
		}
	}
}
