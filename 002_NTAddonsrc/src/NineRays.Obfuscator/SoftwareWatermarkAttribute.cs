/*
 * Attribute carrying a single read-only Watermark string, which only this assembly can construct.
 */
using System;

namespace NineRays.Obfuscator
{
	internal class SoftwareWatermarkAttribute : Attribute
	{
		internal SoftwareWatermarkAttribute(string watermark)
		{
			Watermark = watermark;
		}
		internal readonly string Watermark;
	}
}
