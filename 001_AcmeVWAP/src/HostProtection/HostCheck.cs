using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

namespace HostProtection
{
    internal class HostCheck
    {
        [Obfuscation]
        public static void Vee(bool throwOnError)
        {

            // Compared after lowercasing, so "NinjaTrader.exe" passes, but any other file name
            // fails.
            string text = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            if (!text.ToLower().Equals("ninjatrader.exe"))
            {
                Fail(throwOnError);
            }

            Type type = typeof(AssemblyProductAttribute);
            object[] customAttributes = GetEntryAttributes(type, throwOnError);
            // Only the first attribute is tested, as a case-insensitive substring.
            if (!((AssemblyProductAttribute[])customAttributes)[0].Product.ToLower().Contains("ninjatrader"))
            {
                Fail(throwOnError);
            }

            type = typeof(AssemblyCompanyAttribute);
            customAttributes = GetEntryAttributes(type, throwOnError);
            if (!((AssemblyCompanyAttribute[])customAttributes)[0].Company.ToLower().Contains("ninjatrader"))
            {
                Fail(throwOnError);
            }

            type = typeof(AssemblyCopyrightAttribute);
            customAttributes = GetEntryAttributes(type, throwOnError);
            if (!((AssemblyCopyrightAttribute[])customAttributes)[0].Copyright.ToLower().Contains("ninjatrader"))
            {
                Fail(throwOnError);
            }
        }
		
		private static Object[] GetEntryAttributes(Type attributeType, bool throwOnError)
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			Object[] customAttributes = entryAssembly.GetCustomAttributes(attributeType, true);
			// Because Fail throws here, callers can index [0] without a length check.
			if (customAttributes == null || customAttributes.Length == 0) 
			{
				Fail(throwOnError);
			}
			return customAttributes;
		}

		private static void Fail(bool throwOnError)
		{
			String assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
			String text = String.Format("Assembly '{0}' was protected using CliSecure for NinjaTrader, it can only be executed by a NinjaTrader executable.", assemblyName);
			// Both branches throw. When throwOnError is false, a message box is shown before the
			// exception.
			if (throwOnError) {
				throw new Exception(text);
			}

			MessageBox.Show(text);
			throw new Exception(text);
		}
    }
}
