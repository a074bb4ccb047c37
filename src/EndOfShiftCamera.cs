/*
 * Keeps a copy of the hero character, drawn by its own camera, for the end-of-shift and rank
 * screens. Game events drive it: a loaded level rebuilds the copy, pressing continue at end of
 * shift or starting a location load destroys it, and a rank-up with a new outfit rebuilds it right
 * away. The copy is an empty root object holding clones of the hero's children (or of a default
 * character), on the "Special" layer, with an animator controller chosen by the current level.
 * Other code places it by screen position, sets its star and result animator parameters, and
 * blends animator layer 1 for the rank pose.
 */
using DG.Tweening;
using ELRENOR;
using MiveRix;
using UnityEngine;
using UnityEngine.Serialization;

public class EndOfShiftCamera : MiveRix.Singleton<EndOfShiftCamera>
{
    [SerializeField] private GameObject defaultHeroCharacter;

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old field name.
    /// </summary>
    [FormerlySerializedAs("endOfShiftAnimatorController")] [SerializeField]
    private RuntimeAnimatorController endOfShiftXiNiuAnimator;

    [SerializeField] private RuntimeAnimatorController _endOfShiftPrinceAnimator;
    [SerializeField] private RuntimeAnimatorController _endOfShiftIvyAnimator;
    [SerializeField] private float heroScale = 1.21f;

    public Camera selfCamera;

    private readonly int levelFinished_ID = Animator.StringToHash("levelFinished");
    private readonly int resultFinished_ID = Animator.StringToHash("resultFinished");
    private readonly int stars_ID = Animator.StringToHash("stars");

    private GameObject heroCharacter;

    private Animator heroAnimator;
    private static readonly int OutfitChange = Animator.StringToHash("outfitChange");
    /// <summary>
    /// ShowCharacter records this position and scale, and HideRankCharacter tweens back to them.
    /// </summary>
    private Vector3 heroCharacterPosition;
    private Vector3 heroCharacterScale;

    private AnimatorStateKeeper.AnimatorStateSave _animatorStateSave;

    /// <summary>
    /// The last star count, which HideRankCharacter applies again.
    /// </summary>
    private int _starsObtained;

    /// <summary>
    /// The prefab last applied by SwitchOutfit; asking for the same one again returns false without
    /// a rebuild.
    /// </summary>
    private GameObject _currentRankPrefab;

    private void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            var gameEventSystem = GameEventSystem.Events;
            gameEventSystem.levelLoaded.AddListener(SetCharacter);
            gameEventSystem.endOfShiftContinuePressed.AddListener(DestroyCharacter);
            gameEventSystem.startingLocationLoad.AddListener(OnLocationLoad);
            gameEventSystem.heroRankUp.AddListener(OnRankUp);
        }

        // Hides any existing copy and turns the camera off; if there is no copy yet, ShowCharacter
        // returns without touching the camera.
        ShowCharacter(false, 0, Vector3.one);
    }

    public void SetCharacter(LevelComposition composition)
    {
        CreateHeroCharacter(true);
    }

    /// <summary>
    /// Any existing copy gives up its position and scale to the new empty root before it is
    /// destroyed. With delay, the children and animator are added 0.01 s later, so callers that use
    /// heroAnimator at once pass false, as ShowRankCharacter does.
    /// </summary>
    public void CreateHeroCharacter(bool delay = true, bool deactivate = true)
    {
        var pos = Vector3.zero;
        var scale = Vector3.one;
        if (heroCharacter)
        {
            pos = heroCharacter.transform.position;
            scale = heroCharacter.transform.localScale;
            Destroy(heroCharacter);
        }

        heroCharacter = new GameObject();
        heroCharacter.name = "EndOfShiftCharacter";
        if (delay)
        {
            this.DelayExec(0.01f, () => { CreateHeroCharacterObjectsIntenal(pos, scale, deactivate); });
        }
        else
        {
            CreateHeroCharacterObjectsIntenal(pos, scale, deactivate);
        }
    }

    public void SetLayerRecursively(GameObject go, int layerNumber)
    {
        if (go == null) return;
        // Passing true includes inactive children, so the whole hierarchy changes layer.
        foreach (var trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }

    /// <summary>
    /// With show, the copy is moved to the world point under screenPosition, using zPosition as z,
    /// and takes the given scale. In both cases the current transform is then recorded as the pose
    /// that HideRankCharacter returns to, and the object and the camera are switched on or off
    /// together.
    /// </summary>
    public void ShowCharacter(bool show, float zPosition, Vector3 scale, Vector3 screenPosition = default)
    {
        if (!heroCharacter)
        {
            return;
        }

        if (show)
        {
            heroCharacter.transform.position = selfCamera.ScreenToWorldPoint(screenPosition).WithZ(zPosition);
            heroCharacter.transform.localScale = scale;
        }

        heroCharacterPosition = heroCharacter.transform.position;
        heroCharacterScale = heroCharacter.transform.localScale;

        heroCharacter.SetActive(show);
        selfCamera.enabled = show;
    }

    public void ShowRankCharacter(float zPosition, Vector3 scale, Vector3 screenPosition, bool fromResultScreen)
    {
        if (!heroCharacter)
        {
            // The copy is built synchronously so heroAnimator exists for the layer switch below.
            CreateHeroCharacter(false);
        }

        heroCharacter.SetActive(true);
        var middlePos = selfCamera.ScreenToWorldPoint(screenPosition).WithZ(zPosition);
        // Coming from the result screen, the copy tweens to its place over 0.5 s; otherwise it
        // snaps there.
        if (fromResultScreen)
        {
            heroCharacter.transform.DOMove(middlePos.WithZ(zPosition), .5f);
            heroCharacter.transform.DOScale(scale, .5f);
        }
        else
        {
            heroCharacter.transform.position = middlePos.WithZ(zPosition);
            heroCharacter.transform.localScale = scale;
        }

        SwitchCharacterAnimationLayer(true);
        selfCamera.enabled = true;
    }

    /// <summary>
    /// With a LevelScheduler present, it applies the saved star count again, fires the result
    /// trigger, blends layer 1 back to 0 and tweens to the recorded pose. Without one, it hides the
    /// copy and the camera.
    /// </summary>
    public void HideRankCharacter()
    {
        if (heroCharacter != null)
        {
            if (LevelScheduler.Instance != null)
            {
                SetCharacterAnimator(_starsObtained);
                ResultFinished();
                SwitchCharacterAnimationLayer(false);
                heroCharacter.transform.DOMove(heroCharacterPosition, .5f);
                heroCharacter.transform.DOScale(heroCharacterScale, .5f);
            }
            else
            {
                heroCharacter.SetActive(false);
                selfCamera.enabled = false;
            }
        }
    }

    public bool HasRankCharacter()
    {
        return heroCharacter != null;
    }

    public void SetCharacterAnimator(int starsObtained)
    {
        _starsObtained = starsObtained;
        heroAnimator.SetInteger(stars_ID, starsObtained);
    }

    public void ResultFinished()
    {
        heroAnimator.SetTrigger(resultFinished_ID);
    }

    /// <summary>
    /// Returns true only when a new prefab was built and the outfit trigger fired. It returns false
    /// for null, for the same prefab, or when isSwitch is false, though in that last case the
    /// rebuild still happens. It reads the existing copy's transform, so a copy must exist.
    /// </summary>
    public bool SwitchOutfit(GameObject characterPrefab, bool isSwitch = true)
    {
        if (characterPrefab == null)
        {
            return false;
        }

        if (_currentRankPrefab == characterPrefab)
        {
            return false;
        }

        _currentRankPrefab = characterPrefab;
        var pos = Vector3.zero;
        var scale = Vector3.one;
        pos = heroCharacter.transform.position;
        scale = heroCharacter.transform.localScale;
        Destroy(heroCharacter);
        heroCharacter = new GameObject();
        heroCharacter.name = "EndOfShiftCharacter";
        var character = Instantiate(characterPrefab);
        character.transform.SetParent(heroCharacter.transform);
        character.transform.localPosition = characterPrefab.transform.localPosition;
        character.transform.localEulerAngles = new Vector3(0, -180, 0);
        heroCharacter.transform.SetParent(transform);
        heroAnimator = heroCharacter.GetComponentInChildren<Animator>(true);
        heroAnimator.runtimeAnimatorController = endOfShiftXiNiuAnimator;
        SetLayerRecursively(heroCharacter, LayerMask.NameToLayer("Special"));
        heroCharacter.transform.position = pos;
        heroCharacter.transform.localScale = scale;
        // Layer 1 is set to full weight, the rank layer.
        heroAnimator.SetLayerWeight(1, 1);
        if (!isSwitch)
        {
            return false;
        }

        heroAnimator.SetTrigger(OutfitChange);
        return true;
    }

    public void SwitchCharacterAnimationLayer(bool toRankLayer, bool instant = false)
    {
        // Unless instant, the weight first jumps to the opposite end and then tweens to the target
        // over 0.5 s, so the blend covers the full range; for toRankLayer it goes from 0 to 1.
        var to = toRankLayer ? 1 : 0;
        if (!instant)
        {
            heroAnimator.SetLayerWeight(1, 1 - to);

            DOTween.To(() => { return heroAnimator.GetLayerWeight(1); }, x => { heroAnimator.SetLayerWeight(1, x); }, to,
                0.5f);
        }
        else
        {
            heroAnimator.SetLayerWeight(1, to);
        }
    }

    private void OnLocationLoad(Location arg0)
    {
        DestroyCharacter();
    }

    private void OnRankUp(RankUpData newRank)
    {
        // Only a rank-up that brings a new outfit rebuilds the copy; it is built at once and left
        // active.
        if (!newRank.Bonus.NewOutfit) return;
        var pos = heroCharacter ? heroCharacter.transform.position : Vector3.zero;
        var scale = heroCharacter ? heroCharacter.transform.localScale : Vector3.one;
        CreateHeroCharacter(false, false);
    }

    private void CreateHeroCharacterObjectsIntenal(Vector3 position, Vector3 scale, bool deactivate)
    {
        // Clones the live Hero when one exists, otherwise the default character.
        var source = Hero.Instance ? Hero.Instance.gameObject : defaultHeroCharacter.gameObject;

        for (var i = 0; i < source.transform.childCount; i++)
        {
            var trans = source.transform.GetChild(i);
            // Children that carry a CharacterShadow are not copied.
            if (trans.gameObject.GetComponent<CharacterShadow>()) continue;
            var character = Instantiate(trans.gameObject);
            character.transform.SetParent(heroCharacter.transform);
            character.transform.localPosition = trans.localPosition;
            character.transform.localEulerAngles = new Vector3(0, -180, 0);
        }

        heroCharacter.transform.SetParent(transform);
        heroAnimator = heroCharacter.GetComponentInChildren<Animator>(true);
        if (LevelScheduler.Instance)
        {
            // A past level gets the prince controller if GameParameters marks it a prince level,
            // otherwise the XiNiu controller. Any other level gets the Ivy controller.
            heroAnimator.runtimeAnimatorController =
                LevelScheduler.Instance.CurrentLevel.IsPastLevel()
                    ? (ScriptableObjectSingleton<GameParameters>.Instance
                        .IsPrinceLevel(LevelScheduler.Instance.CurrentLevel)
                        ? _endOfShiftPrinceAnimator
                        : endOfShiftXiNiuAnimator)
                    : _endOfShiftIvyAnimator;
        }
        else
        {
            heroAnimator.runtimeAnimatorController = endOfShiftXiNiuAnimator;
        }

        // An AnimatorStateKeeper is attached with AutoSave turned off.
        heroAnimator.gameObject.AddComponent<AnimatorStateKeeper>().AutoSave = false;
        SetLayerRecursively(heroCharacter, LayerMask.NameToLayer("Special"));
        heroCharacter.transform.position = position;
        heroCharacter.transform.localScale = scale;
        // With deactivate the copy starts hidden until ShowCharacter or ShowRankCharacter
        // activates it.
        if (deactivate)
        {
            heroCharacter.SetActive(false);
        }
    }

    private void DestroyCharacter()
    {
        Destroy(heroCharacter);
    }
}
