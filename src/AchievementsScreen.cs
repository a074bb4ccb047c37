/*
 * Main-menu page for achievement badges. Showing it initializes every badge, then starts a
 * coroutine that yields each badge's unlock animation in array order. Awake wires the back button
 * to the tent screen.
 */
using System.Collections;
using JetBrains.Annotations;
using ELRENOR;
using Sirenix.OdinInspector;
using SylaZo.Scripts.UI.MainMenu.Achievements;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[Il2CppSetOption(Option.DivideByZeroChecks, false)]
public class AchievementsScreen : MainMenuPage<AchievementsScreen>, IMainMenuPage
{
    [SerializeField] AchievementBadge[] _badges;
    [SerializeField] [Required] Button _backButton;

    protected override Button BackButton => _backButton;

    public override void Show()
    {
        base.Show();

        foreach (var badge in _badges)
        {
            badge.Init();
        }

        // Started after the Init loop, so every badge is initialized before any unlock animation
        // begins.
        StartCoroutine(AnimateNewBadges());
    }

    protected override void Awake()
    {
        base.Awake();
        // This listener is added once in Awake rather than in Show, so repeated Show calls do not
        // stack duplicate listeners.
        _backButton.onClick.AddListener(TentScreen.Instance.Show);
    }

    IEnumerator AnimateNewBadges()
    {
        foreach (var badge in _badges)
        {
            yield return badge.AnimateUnlockBadge();
        }
    }

    [UsedImplicitly] public AchievementsOverlay Overlay => _overlay;
    [SerializeField] [FormerlySerializedAs("_overlayPrefab")] AchievementsOverlay _overlay;
    [UsedImplicitly] public AchievementBadge[] Badges => _badges;
}
