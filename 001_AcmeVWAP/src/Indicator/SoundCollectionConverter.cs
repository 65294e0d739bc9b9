namespace NinjaTrader.Indicator
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;

	/// <summary>
	/// Offers "None" and the sound files of the sounds folder in the property grid.
	/// </summary>
	public class SoundCollectionConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<string> sounds = new List<string>();
			sounds.Add("None");
			if (Directory.Exists(AcmeUtils.SoundsFolder))
				foreach (string file in Directory.GetFiles(AcmeUtils.SoundsFolder, "*.wav"))
					sounds.Add(Path.GetFileName(file));
			return new StandardValuesCollection(sounds);
		}
	}
}
