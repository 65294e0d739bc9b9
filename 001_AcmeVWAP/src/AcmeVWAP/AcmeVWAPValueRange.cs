/// <summary>
/// Value range choices: None, or one of four numbered envelopes.
/// </summary>
public enum AVWAPValueRange
{
    None,
    Envelope1,
    Envelope2,
    Envelope3,
    Envelope4
}
