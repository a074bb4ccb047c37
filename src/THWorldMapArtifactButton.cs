/*
 * A map button for one artifact, linked to a list of levels. Start counts stamps over the
 * non-cutscene levels. Each level adds its starScore length plus one to the maximum, and adds its
 * stars reached plus one for a completed objective to the current count. A level with a stored
 * result counts as done. A click opens the artifact map with the artifact, its levels and this
 * button, and lifts the input block after 0.1 s.
 */
using System.Linq;
using PellaNo;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SylaZo.Scripts.UI.WorldMap;

public class THWorldMapArtifactButton : THWorldMapButton {
    [SerializeField] private ArtifactSetup _artifact;
    [SerializeField] private TextMeshProUGUI _stampsCountText;
    [SerializeField] private TextMeshProUGUI _levelsDoneText;

    [SerializeField, Required, ListDrawerSettings(Expanded = true)]
    private System.Collections.Generic.List<LevelBalancing> _levels;

    [SerializeField]
    private bool _requiresAd;

    public ArtifactSetup Artifact => _artifact;

    /// <summary>
    /// Completion depends only on the list's last level, cutscene or not, having a stored result.
    /// </summary>
    public override bool IsCompleted => _cheatUnlocked || 
        ScoreSystem.GetLevelResult(_levels.Last()) != null;

    protected override string UniqueButtonString => _artifact.name;

    public bool RequiresAd => _requiresAd;

    protected override void Start() {
        base.Start();

        var levels = _levels.Where(o => !(o.IsCutscene)).ToArray();
        int levelNumber = levels.Length;

        int maxScore = 0;
        int completedLevelsCount = 0;
        int scoreCount = 0;
        for (int i = 0; i < levelNumber; i++) {
            var level = levels[i];
            // Example: two levels with three star thresholds give 8. A result with 2 stars and a
            // completed objective adds 3.
            maxScore += level.starScore.Length + 1;
            var result = ScoreSystem.GetLevelResult(level);
            if (result != null) {
                scoreCount += result.starsReached;
                if (result.objectiveCompleted) {
                    scoreCount += 1;
                }
                if (!level.IsCutscene) {
                    completedLevelsCount += 1;
                }
            }
        }

        _stampsCountText.text = $"{scoreCount}/{maxScore}";
        _levelsDoneText.text = $"{completedLevelsCount}/{levelNumber}";
    }

    public override void OnButtonClicked() {
        if (PopupBaseWindow.BlockInput) {
            return;
        }
        
        base.OnButtonClicked();
        ShowCorrespondingArtifact();
        
        this.DelayExec(0.1f, () => {
            PopupBaseWindow.BlockInput = false;
        });
    }

    public void ShowCorrespondingArtifact() {
        ArtifactMapManager.Instance.ShowArtifactMap(Artifact, _levels, this);
    }

}
