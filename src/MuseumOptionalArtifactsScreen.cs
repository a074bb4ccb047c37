/*
 * Grid screen for optional artifacts. Awake first records as found every optional dug up in
 * present-period levels, then binds each optional to the child tile at the same index. Show
 * updates the unlocked count and clears the saved new-optional flag once no tile highlight is
 * active.
 */
using System.Linq;
using ELRENOR;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

public class MuseumOptionalArtifactsScreen : MuseumSubScreen<MuseumOptionalArtifactsScreen>, IMainMenuPage
{
    [SerializeField][Required] private TextMeshProUGUI _unlockedCountText;

    private MuseumOptionalArtifactButton[] _buttons;

    protected override void Awake()
    {
        base.Awake();
        _buttons = GetComponentsInChildren<MuseumOptionalArtifactButton>();

        var presentLocs = LevelsManifest.Instance.GetLocations(l => l.timePeriod == LevelTimePeriod.Present);

        foreach (var location in presentLocs)
        {
            foreach (var level in location.levels)
            {
                var levelResult = ScoreSystem.GetLevelResult(level.balancing);
                if (levelResult == null) continue;
                // Only finds before the level result's nextFindIndex are counted; nextFindIndex 3,
                // for example, checks entries 0, 1 and 2 of the level's dig-find list.
                for (int i = 0; i < levelResult.nextFindIndex; i++)
                {
                    LevelBalancing.DigFindHolder holder = level.balancing.digFindConfig.DigFindRelativeScores[i];
                    // The found flag is written only while it is still 0, so flags that are
                    // already set stay as they are.
                    if (holder.Type == LevelBalancing.DigFindType.Optional &&
                        PlayerData.LoadInt("OptionalFound_" + holder.OptionalIndex, 0) == 0)
                    {
                        PlayerData.SaveInt("OptionalFound_" + holder.OptionalIndex, 1);
                    }
                }
            }
        }

        for (int i = 0; i < OptionalsSetup.Instance.Optionals.Count; i++)
        {
            _buttons[i].Setup(OptionalsSetup.Instance.Optionals[i]);
        }
    }

    protected override void GoBack()
    {
        MuseumMainScreen.Instance.Show();
    }

    public override void Show()
    {
        base.Show();
        _unlockedCountText.text = MuseumMainScreen.OptionalArtifactAmountUnlockedText;
        if (_buttons.All(b=>!b.Optional.NewHighlight.activeSelf))
            PlayerData.SaveInt("NewOptionalFound",0);
    }
}
