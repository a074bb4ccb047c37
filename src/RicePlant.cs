/*
 * Groups the cuttable branches of one rice plant and counts as done once every branch is done. It
 * finds its owning minigame among its parents. Under a ClearDigsiteMinigame it widens the good
 * area so any cut height counts as perfect. Branches call HideUI and TutorialDone through it after
 * a cut.
 */
using System.Linq;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public class RicePlant : MinigameWinBehaviour<CutRiceMinigame>
{
    public MiveRix.RangeFloat GoodArea => _goodArea;
    [SerializeField] [MinMaxSlider(0, 1, true)]
    private MiveRix.RangeFloat _goodArea = default;
    [SerializeField] private SpriteRenderer _arrowSprite = default;

    public override bool IsDone => _plants.All(branch => branch.IsDone);

    private RicePlantBranch[] _plants;

    protected override void Awake()
    {
        base.Awake();
        
        // Starts disabled; CutRiceMinigame enables each row when it reaches it.
        this.enabled = false;

        _plants = GetComponentsInChildren<RicePlantBranch>();

        Owner = GetComponentInParent<ITHMinigame>();

        if (Owner is ClearDigsiteMinigame)
        {
            //allow cutting anywhere
            _goodArea = new MiveRix.RangeFloat(-1000, 1000);
        }
    }

    public ITHMinigame Owner { get; private set; }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green.WithA(0.5f);
        // Draws the good area as a box centred between its min and max heights above the plant.
        Gizmos.DrawCube(transform.position + UnityEngine.Vector3.up * (GoodArea.min * 0.5f + GoodArea.max * 0.5f),
            new Vector3(1, GoodArea.max - GoodArea.min, 1));
    }

    public void CancelCut()
    {
        foreach (var ricePlantBranch in _plants)
        {
            ricePlantBranch.CancelCut();
        }
    }

    public void HideUI()
    {
        _arrowSprite.enabled = false;
        PlaySFX(_minigame.CuttingSfx, true);
    }

    public bool IsCleard => IsDone;

    public void TutorialDone()
    {
        _minigame.TutorialDone();
    }
}
