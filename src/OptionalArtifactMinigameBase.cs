/*
 * Base class for minigames that hide an optional find. Initialize picks the optional before the
 * base setup runs. WinGame sets _optionalFound at once and plays a coin or treasure sound. After a
 * delay it shows the artifact box and moves the found objects towards the centre. The real win,
 * base.WinGame, runs only when the box calls DoWinInternal back.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public abstract class OptionalArtifactMinigameBase<T> : THMinigame<T> where T : MiniGamePreset
{
    [SerializeField]
    [Required]
    private ArtifactMinigameBox _artifactBoxPrefab;

    [SerializeField]
    protected float _showBoxDelay = 2;

    [SerializeField]
    private float _maxRandomSpriteOffset = 0.1f;

    protected Optionals _optional;

    [SerializeField]
    private SFX _findCoinsSfx;
    [SerializeField]
    private SFX _findTreasureSfx;

    public override void Initialize(MiniGamePreset preset, MiniGame owner, Customer customer)
    {
        // The current currency optional comes first, then the customer's next found optional. If
        // neither exists, the dummy is used and is flagged as currency.
        _optional = ELRENOR.Singleton<ScoreSystem>.Instance.CurrentCurrencyOptional != null
            ? ELRENOR.Singleton<ScoreSystem>.Instance.CurrentCurrencyOptional
            : ELRENOR.Singleton<ScoreSystem>.Instance.GetNextFoundOptional(customer);


        if (_optional == null)
        {
            _optional = ScriptableSingleton<OptionalsSetup>.Instance.DummyOptional;
            _optional.IsCurrencyOptional = true;
        }

        base.Initialize(preset, owner,customer);
    }

    protected bool _optionalFound;

    protected abstract List<GameObject> GetObjectsToHighlite();

    protected override void WinGame()
    {
        _optionalFound = true;

        this.DelayExec(_showBoxDelay, () =>
        {
            // The currency optional is cleared only when the box appears, so it is used by one
            // minigame.
            ELRENOR.Singleton<ScoreSystem>.Instance.CurrentCurrencyOptional = null;
            var box = Instantiate(_artifactBoxPrefab, this.transform);

            box.ShowSuccess(DoWinInternal,
                GetObjectsToHighlite().Select(handler => handler.transform).ToList(), _optional.IsCurrencyOptional);
            
            

            var objectsToHighlite = GetObjectsToHighlite();
            for (var i = 0; i < objectsToHighlite.Count; i++)
            {
                var coinTransform = objectsToHighlite[i];

                var spriteRenderer = coinTransform.transform.GetComponent<SpriteRenderer>();
                // Sorting orders 400, 401 and so on stack later objects above earlier ones. Each
                // object needs a SpriteRenderer on its root.
                spriteRenderer.sortingOrder = 400 + i;

                // A single object goes exactly to the origin. Several land at random points
                // exactly _maxRandomSpriteOffset away (0.1 by default), since onUnitSphere has
                // length 1.
                var position = objectsToHighlite.Count == 1 ? Vector3.zero : _maxRandomSpriteOffset * Random.onUnitSphere;
                coinTransform.transform.DOMove(position, _artifactBoxPrefab.MoveToCenterCurve.GetDuration()).SetEase(_artifactBoxPrefab.MoveToCenterCurve);
            }
        });

        if (_optional.IsCurrencyOptional)
        {
            SFXSingletonPlayer.StaticPlay(_findCoinsSfx, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
        }
        else
        {
            SFXSingletonPlayer.StaticPlay(_findTreasureSfx, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
        }
    }

    private void DoWinInternal()
    {
        // The mouse optional also raises mouseFound and reports the Mouse find type. Every other
        // optional reports Currency or Optional, depending on its flag.
        if (_optional == ScriptableSingleton<OptionalsSetup>.Instance.MouseOptional)
        {
            GameEventSystem.Events.mouseFound.Invoke(null);
            GameEventSystem.Events.digObjectFound.Invoke(new DigFindEventData(LevelBalancing.DigFindType.Mouse, _optional.CurrencyValue));
        }
        else
        {
            GameEventSystem.Events.digObjectFound.Invoke(new DigFindEventData(_optional.IsCurrencyOptional ? LevelBalancing.DigFindType.Currency : LevelBalancing.DigFindType.Optional, _optional.CurrencyValue));
        }
        
        base.WinGame();
    }
}
