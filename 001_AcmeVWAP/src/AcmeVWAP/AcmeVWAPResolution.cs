/// <summary>
/// Two resolution settings, High and Maximum, in that order.
/// </summary>
public enum AVWAPResolution
{
    High,
    Maximum
}
