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

/// <summary>What a passed licence check of an LT pack indicator sets, and the start-up steps that follow it in LT_IndicatorTemplate.OnStartUp.</summary>
static class LTPack
{
	public static void PassLicenceCheck(LT_IndicatorTemplate indicator)
	{
		Host.SetField(indicator, "LUGEWM", true);
		Host.SetField(indicator, "hasError", false);
		Host.SetField(indicator, "errorMessage", string.Empty);
		Call(indicator, "InitializeContextMenus");
		ToolStripItem[] menu = (ToolStripItem[])Host.GetField(indicator, "contextMenuItems");
		if (menu != null)
		{
			string series = (string)Host.GetField(indicator, "chartLabelText");
			Array.Resize(ref menu, menu.Length + 1);
			menu[menu.Length - 1] = new ToolStripMenuItem(Host.GetField(indicator, "indicatorName") + " (" +
				(string.IsNullOrEmpty(series) ? indicator.SessionType + " " + indicator.SessionValue : series) + ")") { Enabled = false };
			Host.SetField(indicator, "contextMenuItems", menu);
		}
		Call(indicator, "Activate");
		Host.SetField(indicator, "initializationFinished", true);
		Call(indicator, "OnStarted");

		// then the chart's settings, the instance's id and its lines with text
		ProfileSettings settings = (ProfileSettings)Host.GetField(indicator, "profileSettings");
		ChartControl chart = indicator.ChartControl;
		chart.EquidistantBars = true;
		if (!settings.ShowBars) chart.HorizontalGridLines = chart.VerticalGridLines = false;
		if ((bool)Host.GetField(indicator, "useCustomAutoScale"))
		{
			chart.AutoScaleMarginTypeRight = AutoScaleMarginType.Price;
			chart.AutoScaleMarginUpperRight = chart.AutoScaleMarginLowerRight = 0;
		}
		Host.SetField(indicator, "instanceId", PackGlobals.NextRowId());
		string key = string.Join("::", LT_IndicatorTemplate.GetWorkspaceName(), indicator.Instrument.FullName, Host.GetField(indicator, "indicatorName"),
			settings.SessionType, settings.SessionValue, Host.GetField(indicator, "chartLabelText"));
		int handle = chart.ParentForm.Handle.ToInt32();
		Host.SetField(indicator, "linesWithTextKey", key);
		Host.SetField(indicator, "chartWindowHandle", handle);
		LineWithTextStore.OnChanged += (NotifyHandler)Delegate.CreateDelegate(typeof(NotifyHandler), indicator,
			typeof(LT_IndicatorTemplate).GetMethod("ReloadLinesWithText", BindingFlags.Instance | BindingFlags.NonPublic));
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
