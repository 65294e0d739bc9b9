/*
 * Selects how the engine's action bar tracks price: Pullback or Continuation.
 */
using System.ComponentModel;

[TypeConverter(typeof(cWBlEhZ.EnumDescriptionConverter))]
public enum EActionBarMode {
	[Description("Pullback")]
	Pullback,
	[Description("Continuation")]
	Continuation
}
