using System.ComponentModel;

[TypeConverter(typeof(cWBlEhZ.BgjALjZ))]
public enum EActionBarMode {
	[Description("Pullback")]
	Pullback,
	[Description("Continuation")]
	Continuation
}
