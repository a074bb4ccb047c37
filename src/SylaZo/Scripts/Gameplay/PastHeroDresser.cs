/*
 * Swaps the hero's visual child object for an outfit prefab when a level loads, a shift starts, or
 * the hero ranks up, using listeners added in OnEnable and removed in OnDestroy. A swap destroys
 * the current child, waits until Unity reports it gone, then instantiates the new prefab under
 * this transform and runs the character setup again. A static flag flipped by a cheat stops swaps
 * on level load and shift start.
 */
using ELRENOR;
using MiveRix;
using UnityEngine;

namespace SylaZo.Scripts.Gameplay
{
    public class PastHeroDresser : MonoBehaviour
    {
        private static bool _preventOutfitSwitch = false;

        [SerializeField]
        private GameObject _defaultCharacterPrefab;
        private GameObject _characterObj;
        private Character _heroCharacterScript;

        private void Awake()
        {
            _heroCharacterScript = GetComponent<Character>();
            // Needs a child named "Character" on this object; without one, reading .gameObject
            // throws.
            _characterObj = transform.Find("Character").gameObject;
        }

        private void OnEnable()
        {
            using (GameEventSystem.Context(this))
            {
                var events = GameEventSystem.Events;
                events.levelLoaded.AddListener(OnLevelLoaded);
                events.startOfShift.AddListener(OnLevelLoaded);
                events.heroRankUp.AddListener(OnRankUp);
            }
        }

        private void OnDestroy()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void OnRankUp(RankUpData rank) 
        {
            if (!rank.Bonus.NewOutfit && !_preventOutfitSwitch)
                return;

            SetForOutfitData(rank.Bonus.CharacterPrefab);
        }

        private void OnLevelLoaded(LevelComposition arg0) 
        {
            if (!PastRankConfig.RanksEnabled || _preventOutfitSwitch)
                return;

            // With no current prefab the default is used, and choosing the default means no swap
            // happens.
            var newPrefab = PastRankManager.GetCurrentCharacterPrefab() ?? _defaultCharacterPrefab;
            if (newPrefab.Equals(_defaultCharacterPrefab))
                return;

            SetForOutfitData(newPrefab);
        }

        [CheatFunction(CheatCategory.InGame, true)]
        private static void SetOutfit(int outfitIndex) 
        {
            var character = Hero.Instance.Character;
            // Instances get Unity's "(Clone)" suffix, so this finds the child created from the
            // prefab named Character; it throws if none exists.
            Destroy(character.transform.Find(nameof(Character) + "(Clone)").gameObject);

            // outfitIndex must be a valid index into the outfit list.
            Instantiate(PastRankManager.GetAllOutfits()[outfitIndex], character.transform);
            character?.SetupPastHeroCharacter();
        }

        [CheatFunction(CheatCategory.InGame, true)]
        private static void TogglePreventOutfitSwitch()
        {
            _preventOutfitSwitch = !_preventOutfitSwitch;
        }

        private void SetForOutfitData(GameObject characterPrefab)
        {
            // Destroy only takes effect later in the frame, so the new child is created once the
            // old reference compares null, which keeps old and new from existing together.
            Destroy(_characterObj);

            this.DelayUntil(() => _characterObj == null, () =>
            {
                _characterObj = Instantiate(characterPrefab, transform);
                _heroCharacterScript?.SetupPastHeroCharacter();
            });
        }
    }
}
