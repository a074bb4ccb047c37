/*
 * Base class for speech balloons driven by an Animator. Init links the animator's destroy-state
 * behaviours back to the balloon and fires the open trigger, and Close fires the close trigger.
 * When the animator leaves the destroy state, the balloon and its canvas are removed. Subclasses
 * supply how the displayed sprite changes.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public abstract class Balloon : ELRENORMono
{
	[HideInInspector] public Canvas parentCanvas;
	public enum zPositionEnum: int
	{
		overCharacter = 0,
		onCamera = 1
	}
	public zPositionEnum zPosition = zPositionEnum.onCamera;

    // La ref a UIPointable permet de savoir si un ballon a un contenu drag&dropable ou non par comparaison, sans ajouter un bool a UIPointable.
    [SerializeField] protected UIPointable pointable;
    [SerializeField] private SFX _overrideSfx = null;
    public bool wobbles;

    private Animator _balloonAnimator;
    public Animator BalloonAnimator
    {
	    get
	    {
		    if (_balloonAnimator == null)
		    {
			    _balloonAnimator = GetComponent<Animator>();
		    }

		    return _balloonAnimator;
	    }
    }

    public SFX OverrideSfx
    {
	    get
	    {
		    return _overrideSfx;
	    }
    }

	public override System.Collections.IEnumerator Init()
	{
		// Each BalloonDestroyedState needs this back-reference before any transition reaches it.
		foreach (BalloonDestroyedState balloonDestroyedState in BalloonAnimator.GetBehaviours<BalloonDestroyedState>())
		{
			balloonDestroyedState.parentBalloon = this;
		}

		// Waits one frame, then 0.15 s of unscaled time, so the delay ignores the game time scale.
		yield return null;

		yield return new WaitForSecondsRealtime(0.15f);

		BalloonAnimator.SetTrigger( wobbles ? "OpenWobble" : "Open");
		yield return base.Init();
	}
	
	public abstract void ChangeBalloonDisplayedSprite(Sprite newSprite);

	public void DestroyBalloonAndCanvas()
	{
		Destroy(gameObject);

		if (parentCanvas)
		{
			Destroy(parentCanvas.gameObject);
		}
	}

	[SerializeField]
	private UnityEvent onOpened;
	private bool hasBeenOpened = false;
	/// <summary>
	/// Listeners fire once and are then removed. hasBeenOpened lets SetOpenCallback run later
	/// callbacks at once instead of queuing them.
	/// </summary>
	public virtual void OnOpened()
	{
		hasBeenOpened = true;
		onOpened.Invoke();
		onOpened.RemoveAllListeners();
	}

	public void SetOpenCallback(UnityAction onBallonOpened)
	{
		if (hasBeenOpened)
		{
			onBallonOpened();
		}
		else
		{
			onOpened.AddListener(onBallonOpened);
		}
	}

	public virtual void Close()
	{
		BalloonAnimator.SetTrigger("Close");
	}
}
