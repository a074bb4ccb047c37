/// <summary>
/// Three generation choices: none, move to last, or not allowed first; None is 0 and so the
/// default.
/// </summary>
public enum GenerationAction
{
    None,
    MoveToLast,
    CantBeFirst
}
