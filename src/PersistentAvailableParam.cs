/*
 * Hands a PersistentCustomerSpawnStation, set after construction, to PersistentAvailableState.
 */
using ELRENOR.Core;

public class PersistentAvailableParam : ParamForState<PersistentAvailableState>
{
  public PersistentCustomerSpawnStation SpawnStation;
}
