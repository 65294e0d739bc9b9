using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using iKEumy;
using MarketProfitPack.Events;
using NinjaTrader.Gui.Chart;
using pECZXKy;
using uzLbxZ;

/// <summary>What a passed licence check of an LT pack indicator sets, and the start-up steps that follow it in XnQJjCy.OnStartUp.</summary>
static class LTPack
{
	public static void PassLicenceCheck(XnQJjCy indicator)
	{
		Host.SetField(indicator, "LUGEWM", true);
		Host.SetField(indicator, "uNKblZy", false);
		Host.SetField(indicator, "IHTZy", string.Empty);
		Call(indicator, "uDEESBy");
		ToolStripItem[] menu = (ToolStripItem[])Host.GetField(indicator, "pjyXIC");
		if (menu != null)
		{
			string series = (string)Host.GetField(indicator, "DtDyyy");
			Array.Resize(ref menu, menu.Length + 1);
			menu[menu.Length - 1] = new ToolStripMenuItem(Host.GetField(indicator, "paGhPA") + " (" +
				(string.IsNullOrEmpty(series) ? indicator.SessionType + " " + indicator.SessionValue : series) + ")") { Enabled = false };
			Host.SetField(indicator, "pjyXIC", menu);
		}
		Call(indicator, "plndowy");
		Host.SetField(indicator, "uzxdMs", true);
		Call(indicator, "USHsoL");

		// then the chart's settings, the instance's id and its lines with text
		ProfileSettings settings = (ProfileSettings)Host.GetField(indicator, "kYDlk");
		ChartControl chart = indicator.ChartControl;
		chart.EquidistantBars = true;
		if (!settings.ShowBars) chart.HorizontalGridLines = chart.VerticalGridLines = false;
		if ((bool)Host.GetField(indicator, "JdemX"))
		{
			chart.AutoScaleMarginTypeRight = AutoScaleMarginType.Price;
			chart.AutoScaleMarginUpperRight = chart.AutoScaleMarginLowerRight = 0;
		}
		Host.SetField(indicator, "UNPSufy", PackGlobals.NextRowId());
		string key = string.Join("::", XnQJjCy.XXcEcg(), indicator.Instrument.FullName, Host.GetField(indicator, "paGhPA"),
			settings.SessionType, settings.SessionValue, Host.GetField(indicator, "DtDyyy"));
		int handle = chart.ParentForm.Handle.ToInt32();
		Host.SetField(indicator, "linesWithTextKey", key);
		Host.SetField(indicator, "LjJitO", handle);
		LineWithTextStore.OnChanged += (NotifyHandler)Delegate.CreateDelegate(typeof(NotifyHandler), indicator,
			typeof(XnQJjCy).GetMethod("ugoVSzy", BindingFlags.Instance | BindingFlags.NonPublic));
		LineWithTextStore.OnPriceChanged += chart.Refresh;
		LineWithTextStore.Load(key, handle, indicator.LinesWithText);
	}

	public static object Call(object target, string name, params object[] args)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (method != null) return method.Invoke(target, args);
		}
		throw new MissingMethodException(target.GetType().Name, name);
	}

	/// <summary>The drop-down item of the menu or toolbar with the tool tip.</summary>
	public static ToolStripDropDownItem Item(ToolStripItemCollection items, string toolTip)
	{
		return (ToolStripDropDownItem)items.Cast<ToolStripItem>().First(item => item.ToolTipText == toolTip);
	}

	/// <summary>Opens a drop-down as a click on its button does, and gives its item of the tag.</summary>
	public static ToolStripMenuItem Open(ToolStripDropDownItem button, int tag)
	{
		Call(button.DropDown, "OnOpening", new CancelEventArgs());
		return (ToolStripMenuItem)button.DropDown.Items[tag];
	}

	/// <summary>Each item of the Show drop-down, in turn, is checked as its setting is and, clicked, turns it over.</summary>
	public static void ClickEachSetting(object indicator, ToolStripDropDownItem show, string settings)
	{
		string[] names = settings.Split(' ');
		for (int i = 0; i < names.Length; i++)
		{
			PropertyInfo setting = indicator.GetType().GetProperty(names[i]);
			bool shown = (bool)setting.GetValue(indicator);
			ToolStripMenuItem item = Open(show, i);
			Xunit.Assert.Equal(shown, item.Checked);
			item.PerformClick();
			Xunit.Assert.Equal(!shown, setting.GetValue(indicator));
		}
	}

	/// <summary>A colour, pen or font as a string, so that a setting read back can be compared with the one saved.</summary>
	public static string Describe(object value)
	{
		return value is Pen ? ((Pen)value).Color.ToArgb() + " " + ((Pen)value).Width + " " + ((Pen)value).DashStyle
			: value is Font ? ((Font)value).Name + " " + ((Font)value).Size + " " + ((Font)value).Style : ((Color)value).ToArgb().ToString();
	}
}
