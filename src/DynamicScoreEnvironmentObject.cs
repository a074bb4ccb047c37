/*
 * Shows one graphic from a score-threshold list whenever the score changes or a saved score is
 * loaded. The first entry whose Score is at least the current score is activated, and every other
 * entry is deactivated. Entries are checked in list order, so with ascending thresholds the lowest
 * threshold not below the score wins. Listeners are removed on destroy.
 */
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[Il2CppSetOption(Option.DivideByZeroChecks, false)]
public class DynamicScoreEnvironmentObject : MonoBehaviour
{
    [System.Serializable]
    class ScoreGraphicHolder
    {
        [HorizontalGroup(50)] [LabelWidth(50)]
        public int Score;

        [HorizontalGroup] [LabelWidth(130)] public GameObject GraphicToActivate;
    }

    [SerializeField] [InlineProperty] List<ScoreGraphicHolder> _scoreGraphicList;

    void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.scoreChanged.AddListener(ScoreChanged);
            GameEventSystem.Events.presentScoreLoaded.AddListener(ScoreChanged);
        }
    }

    void ScoreChanged(int score)
    {
        var activatedGraphic = false;
        for (var i = 0; i < _scoreGraphicList.Count; i++)
        {
            var cached = _scoreGraphicList[i];
            if (activatedGraphic)
            {
                cached.GraphicToActivate.SetActive(false);
            }
            else
            {
                // With thresholds 10, 20, 30 and a score of 15, the 10 graphic is off, 20 is on
                // and 30 is off. A score above 30 leaves every graphic off.
                var value = cached.Score >= score;
                cached.GraphicToActivate.SetActive(value);
                if (value)
                {
                    activatedGraphic = true;
                }
            }
        }
    }

    void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
}
