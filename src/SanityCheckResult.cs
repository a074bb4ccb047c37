/// <summary>
/// Check outcomes Ok, Warning and Error, numbered 0 to 2; Ok is the default.
/// </summary>
public enum SanityCheckResult
{
    Ok,
    Warning,
    Error
}
