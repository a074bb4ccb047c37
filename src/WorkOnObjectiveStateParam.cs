/// <summary>
/// Objective work parameter that targets WorkOnObjectiveState and copies the objective's work
/// animation.
/// </summary>
public class WorkOnObjectiveStateParam : WorkStateParam<BaseObjective>
{
  public WorkOnObjectiveStateParam(BaseObjective objective) : base(objective)
  {
    stateType = typeof(WorkOnObjectiveState);
    timedAnimation = objective.workAnimation;
  }
}
