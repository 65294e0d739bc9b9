/// <summary>
/// Five duration choices: Continuous, Monthly, Weekly, Session and SessionSplit.
/// </summary>
public enum AVWAPDuration
{
    Continuous,
    Monthly,
    Weekly,
    Session,
    SessionSplit
}
