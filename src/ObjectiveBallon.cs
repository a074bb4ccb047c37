using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The balloon over an objective asking for the hero; clicking it raises objectiveClicked for that
/// objective.
/// </summary>
public class ObjectiveBallon : Balloon
{
    [SerializeField]
    private Image objectiveImage;

    public BaseObjective Objective { get; private set; }

    /// <summary>
    /// The sprite is not set here; callers use ChangeBalloonDisplayedSprite.
    /// </summary>
    public void InitWithObjective(BaseObjective objective)
    {
        Objective = objective;
        if (pointable && parentCanvas)
        {
            pointable.ActivateUIPointable(parentCanvas.transform.position, true);
        }
    }

    public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
    {
        if (objectiveImage)
        {
            objectiveImage.sprite = newSprite;
        }
    }

    public void OnClicked()
    {
        // Clicks on a finished objective raise nothing.
        if (Objective && !Objective.IsFinished)
        {
            GameEventSystem.Events.objectiveClicked.Invoke(Objective);
        }
    }

    public void OnPointerEnter()
    {
        // Hover is forwarded only while the objective exists.
        if (Objective)
        {
            Objective.OnPointerEnter();
        }
    }

    public void OnPointerExit()
    {
        if (Objective)
        {
            Objective.OnPointerExit();
        }
    }
}
