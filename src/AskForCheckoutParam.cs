/*
 * Carries no data; its base type ties it to AskForCheckoutState.
 */
using ELRENOR.Core;

public class AskForCheckoutParam : ParamForState<AskForCheckoutState>
{
}
