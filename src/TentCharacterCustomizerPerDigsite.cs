/*
 * Places tent characters using the last digsite setting in the list whose balancing level has a
 * recorded result. For that setting only, each character is moved to its position, given a look-at
 * target and started on its animation if it has a clip.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class TentCharacterCustomizerPerDigsite : MonoBehaviour
{
    [Serializable]
    public class DigsiteSetting
    {
        public LevelBalancing EnableAfterBalancingPlayed;

        public List<CharacterSetting> CharacterSettings;
    }

    [Serializable]
    public class CharacterSetting
    {
        public Character Character;
        public Transform Position;
        [Wrap(0f, 360)]
        public float LookAt;
        public TimedAnimation Animation;
    }

    [SerializeField] private List<DigsiteSetting> _settings;
    
    private void Start()
    {
        CheckAndSet();
    }

    [Button]
    private void CheckAndSet()
    {
        // Scanning backwards means later entries win. With results for entries 0 and 2, entry 2 is
        // applied and the loop stops.
        for (int i = _settings.Count - 1; i >= 0; i--)
        {
            var settings = _settings[i];
            if (ScoreSystem.HasLevelResult(settings.EnableAfterBalancingPlayed))
            {
                foreach (var characterSetting in settings.CharacterSettings)
                {
                    characterSetting.Character.transformCached.position = characterSetting.Position.position;
                    // The look-at point lies 20 units away on the XZ plane. LookAt 0 gives an
                    // offset of (-20, 0, 0), and 90 gives (0, 0, 20).
                    characterSetting.Character.lookAtTarget = characterSetting.Character.transformCached.position + new Vector3(-Mathf.Cos(characterSetting.LookAt * Mathf.Deg2Rad) * 20, 0, Mathf.Sin(characterSetting.LookAt * Mathf.Deg2Rad) * 20);
                    if (characterSetting.Animation.HasClip())
                    {
                        characterSetting.Animation.StartPlayOn(characterSetting.Character);
                    }
                }
                break;
            }
        }
    }
}
