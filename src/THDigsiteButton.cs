/*
 * A world-map button for one dig-site level. On Start it reads the level's stored result, shows
 * found/required counts for artifact pieces and optional objects, and sets the mouse-found image.
 * It then copies the found artifact count into artifactPiecesFoundPreviously and saves the result
 * back. A click either starts the intro cinematic at once or sets the before-level ad flag and
 * opens the level presentation popup. The button counts as completed when ScoreSystem reports all
 * artifact pieces found.
 */
using System;
using PellaNo;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SylaZo.Scripts.UI.WorldMap;

[RequireComponent(typeof(Button))]
public class THDigsiteButton : THWorldMapButton {
    [SerializeField, Required] 
    private LevelBalancing _levelBalancing;

    [SerializeField] private TextMeshProUGUI _artifactsCountText;
    [SerializeField] private TextMeshProUGUI _optionalsCountText;
    
    [SerializeField]
    private Image _mouseFoundImage;

    [SerializeField] private bool _requiresAd;

    public override bool IsCompleted => ScoreSystem.AllArtifactPiecesFound(_levelBalancing);

    protected override string UniqueButtonString => _levelBalancing.name;

    protected override void Start() {
        base.Start();

        int maxArtifacts = _levelBalancing.digFindConfig.ArtifactPiecesToFind;
        int maxOptionals = _levelBalancing.digFindConfig.OptionalsToFind;
        // Both counts stay 0 when no result is stored, so the text reads like "0/5".
        int currentArtifacts = 0;
        int currentOptionals = 0;

        var levelResult = ScoreSystem.GetLevelResult(_levelBalancing);
        if (levelResult != null) {
            currentArtifacts = levelResult.artifactPiecesFound;
            currentOptionals = levelResult.optionalObjectsFound;
            
            // After this save the previous and current counts match until the level is played
            // again.
            levelResult.artifactPiecesFoundPreviously = currentArtifacts;
            ScoreSystem.SaveLevelResult(_levelBalancing, levelResult);
            
            if (_mouseFoundImage != null) {
                _mouseFoundImage.enabled = levelResult.mouseFound;
            }


        }

        // For the tutorial level the whole container holding the mouse image is hidden.
        if (_levelBalancing.Equals(GameParameters.Instance.TutorialLevel)) {
            _mouseFoundImage.transform.parent.gameObject.SetActive(false);
        }

        if (_artifactsCountText != null) {
            _artifactsCountText.text = $"{currentArtifacts}/{maxArtifacts}";
        }
        
        if (_optionalsCountText != null) {
            _optionalsCountText.text = $"{currentOptionals}/{maxOptionals}";
        }

    }

    public override void OnButtonClicked() {
        // While input is blocked, clicks are ignored. The base call sets the block and records
        // Index.
        if (PopupBaseWindow.BlockInput) {
            return;
        }
        
        base.OnButtonClicked();
        // No popup opens for the intro cinematic, so the block set by the base call is lifted
        // right away.
        if (_levelBalancing == GameParameters.Instance.MainIntroCinematic) {
            LevelsManifest.StartLevel(_levelBalancing);
            PopupBaseWindow.BlockInput = false;
            return;
        }

        // An ad is required only when this button is flagged and the enclosing WorldmapPage
        // reports that its previous gate was not bought. A WorldmapPage parent must exist.
        BeforeLevelAdManager.RequiresAd = _requiresAd && !GetComponentInParent<WorldmapPage>().IsPreviousGateBought();
        
        var popup = ELRENOR.Singleton<MainMenuManager>.Instance.PopWindow<WorldMapPresentLevelPopup>(PopupManager.popupList.WorldMapPresentLevelPopup);
        popup.InitWithBalancing(_levelBalancing, ScoreSystem.GetLevelResult(_levelBalancing));
        // Input stays blocked until 0.1 s after the popup reports that it has opened.
        popup.OnWindowOpenend += () => {
            popup.DelayExec(0.1f, () => {
                PopupBaseWindow.BlockInput = false;
            });
        };
    }

}
