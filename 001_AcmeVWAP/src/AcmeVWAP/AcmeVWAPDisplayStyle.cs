/// <summary>
/// Three display style choices: All, None and CurrentOnly.
/// </summary>
public enum AVWAPPLDisplayStyle
{
    All,
    None,
    CurrentOnly
}
