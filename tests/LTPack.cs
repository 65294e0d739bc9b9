using System;
using System.Reflection;
using pECZXKy;

/// <summary>What a passed licence check of an LT pack indicator sets, and the start-up steps that follow it in XnQJjCy.OnStartUp.</summary>
static class LTPack
{
	public static void PassLicenceCheck(XnQJjCy indicator)
	{
		Host.SetField(indicator, "LUGEWM", true);
		Host.SetField(indicator, "uNKblZy", false);
		Host.SetField(indicator, "IHTZy", string.Empty);
		Call(indicator, "uDEESBy");
		Call(indicator, "plndowy");
		Host.SetField(indicator, "uzxdMs", true);
		Call(indicator, "USHsoL");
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
}
