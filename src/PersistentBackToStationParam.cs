/*
 * Carries no data; its base type ties it to PersistentBackToStationState.
 */
using ELRENOR.Core;

public class PersistentBackToStationParam : ParamForState<PersistentBackToStationState>
{
}
