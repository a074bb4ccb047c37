/*
 * Drives the on-screen objective gauge: it shows the level's objective text, a fill bar, bracket
 * marks and a second bar tied to dig-find optionals, then shows a success or failure result. Init
 * sets it up from a BaseObjective and opens it. OnEnable subscribes it to game events that track
 * minigames, pause, score, dig finds and level end. The description, result and shrink states are
 * driven through Animator triggers. Instance points at the enabled gauge and is cleared again in
 * OnDisable.
 */
using System.Collections;
using System.Linq;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveGauge : PopupBaseWindow
{
	[SerializeField]
	private float maxFillAmount =  0.845f;

	[SerializeField]
	private int descriptionTime = 10000;
	
	[SerializeField]
	private int showResultTime = 4000;

	// cached
	private static int showDescriptionTrigger = Animator.StringToHash("show");
	private static int hideDescriptionTrigger = Animator.StringToHash("hide");
	private static int showResultTrigger = Animator.StringToHash("result");
	private static int reduceTrigger = Animator.StringToHash("reduce");
	private static int progressTrigger = Animator.StringToHash("progress");

	/// <summary>
	/// Computed in Init as 1 - maxFillAmount, e.g. 0.155 for the default 0.845, before
	/// SetProgress(0) first reads it.
	/// </summary>
	private float minFillAmount;

	[SerializeField]
	private TextMeshProUGUI objectiveDescription;
	[SerializeField]
	private Image objectiveImage;
	[SerializeField]
	private Image progressImage;
	[SerializeField]
	private Image resultImage;
	[SerializeField]
	private Sprite successSprite;
	[SerializeField]
	private Sprite failureSprite;
	[SerializeField]
	private GameObject bracket;
	[SerializeField]
	private GameObject iconsGroup;
	[SerializeField]
	private AnimationCurve pauseSizeChangeCurve;

	public static ObjectiveGauge Instance { get; private set; }

	[SerializeField]
	[Space]
	private GameObject objectiveProgressVFX;

	[SerializeField]
	private Transform VFXposition;

	[SerializeField]
	private GameObject _optionalHighlight;

	[SerializeField]
	private TextMeshProUGUI _optionalCountText;

	[SerializeField]
	private Image _presentBarFill;
	
	private bool minigameOpened = false;
	private bool pauseAllowed = false;

	private CanvasGroup canvasGroup;
	/// <summary>
	/// Set only while a pause-menu size change is in progress; LateUpdate scales the canvas alpha
	/// through pauseSizeChangeCurve while it holds a value.
	/// </summary>
	private float? forceAlpha;

	public void Init(BaseObjective objective)
	{
		// Must run before SetProgress(0) below, which lerps from this minimum.
		minFillAmount = 1 - maxFillAmount;
		
		objectiveDescription.SetText(Localization.Localize(Singleton<LevelScheduler>.Instance.CurrentLevel.objectiveDescription));
		SetProgress(0);
		resultImage.enabled = false;
		if (Singleton<LevelScheduler>.Instance.CurrentLevel.IsPastLevel())
		{
			// The image is turned on only when the level supplies a non-null sprite, through
			// Unity's object-to-bool conversion of the assigned value.
			objectiveImage.enabled = (objectiveImage.sprite = Singleton<LevelScheduler>.Instance.CurrentLevel.objectiveSprite);
		}
		else
		{
			// Outside past levels, score 0 initialises the present bar from the current
			// ScoreSystem state.
			OnScoreChanged(0);
		}

		// Bracket marks are drawn only when the objective shows progress and a bracket template is
		// assigned; otherwise the icon group is hidden.
		if (objective.showProgress && bracket)
		{
			GenerateBrackets(objective.MaxCount);
		}
		else
		{
			HideProgress();
		}

		Open();

		if (!objective.IsFinished)
		{
			StartCoroutine(ShowDescriptionForAWhile(descriptionTime));
		}

		GameEventSystem.Events.objectiveGaugeInstantiated.Invoke(this);
		
		if (_optionalCountText != null)
		{
			// Shows found optionals over the level's target, e.g. "1/3".
			_optionalCountText.text = 
				$"{Singleton<ScoreSystem>.Instance.OptionalsFound}/{Singleton<LevelScheduler>.Instance.CurrentLevel.digFindConfig.OptionalsToFind}";
		}
	}

	public Vector2 BottomLeftScreenPoint
	{
		get
		{
			// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order,
			// so index 0 is the bottom-left corner of the first child.
			var corners = new Vector3[4];
			transform.GetChild(0).GetComponent<RectTransform>().GetWorldCorners(corners);
			return Camera.main.WorldToScreenPoint(corners[0]);
		}
	}

	/// <summary>
	/// The gauge cannot be unblocked while a minigame is open, as tracked by the minigame open and
	/// close listeners.
	/// </summary>
	public override bool UnBlocable => !minigameOpened;

	public Image PresentBarFill => _presentBarFill;

	private void OnEnable()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		minigameOpened = false;
		// Listeners are added under this object's context, which pairs with
		// UnregisterFromAllEvents(this) in OnDisable.
		using (GameEventSystem.Context(this))
		{
			var events = GameEventSystem.Events;
			events.aboutToOpenMinigame.AddListener((mini) => minigameOpened = true);
			events.miniGameClosed.AddListener((mini) => minigameOpened = false);
			events.pauseClicked.AddListener(OnPauseClicked);
			events.levelFinished.AddListener(Close);
			events.onClearLevel.AddListener(() => Destroy(gameObject));
			events.pauseMenuChangeSize.AddListener(ChangeAlpha);
			events.levelReady.AddListener((LevelComposition l) => AllowPause(!l.balancing.forbidPause));
			events.scoreChanged.AddListener(OnScoreChanged);
			events.digObjectFound.AddListener(OnDigObjectFound);
		}

		pauseAllowed = true;
		Instance = this;
	}

	private void OnDigObjectFound(DigFindEventData arg0)
	{
		// Only optional finds change the present bar; the other known types are ignored and any
		// other value throws.
		switch (arg0.Type)
		{
			case LevelBalancing.DigFindType.Optional:
				OnScoreChanged(0);
				break;
			case LevelBalancing.DigFindType.Artifact:
			case LevelBalancing.DigFindType.Currency:
			case LevelBalancing.DigFindType.Mouse:
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Fills the present bar with progress from the previous optional threshold to the next one. It
	/// stays empty until all artifact pieces are unlocked and is full once every optional is found.
	/// Example: one optional found, CumulativeOptionalScores[0]=500 and [1]=800, earlier finds
	/// summing to 600 with NextFindScore 50, gives (650-500)/(800-500) = 0.5.
	/// </summary>
	private void OnScoreChanged(int arg0)
	{
		if (Singleton<LevelScheduler>.Instance.CurrentLevel.IsPastLevel())
			return;
		
		// Reset first so that the early return below leaves an empty bar.
		_presentBarFill.fillAmount = 0;
		
		var config = Singleton<LevelScheduler>.Instance.CurrentLevel.digFindConfig;
		if (Singleton<ScoreSystem>.Instance.ArtifactPiecesUnlocked < config.ArtifactPiecesToFind)
			return;

		if (Singleton<ScoreSystem>.Instance.OptionalsFound == config.OptionalsToFind)
		{
			_presentBarFill.fillAmount = 1;
			return;
		}
		
		// With no optional found yet, the baseline is the sum of the artifact scores.
		int previousOptionalThreshold =
			Singleton<ScoreSystem>.Instance.OptionalsFound > 0
				? config.CumulativeOptionalScores[Singleton<ScoreSystem>.Instance.OptionalsFound - 1]
				: config.CumulativeArtifactScores.Sum();
		
		int nextOptionalThreshold = config.CumulativeOptionalScores[Singleton<ScoreSystem>.Instance.OptionalsFound];

		var presentCollected = config.DigFindRelativeScores
			.Take(Singleton<ScoreSystem>.Instance.NextFindIndex)
			.Sum(d => d.ScoreNeeded) + Singleton<ScoreSystem>.Instance.NextFindScore - previousOptionalThreshold;

		var ratio = (float)presentCollected / (nextOptionalThreshold - previousOptionalThreshold);
		_presentBarFill.fillAmount = ratio;
	}

	private void AllowPause(bool value)
	{
		// If pausing becomes forbidden while the game is paused, the pause-time description is
		// hidden so it does not stay up.
		if (!value && PauseManager.IsPaused)
		{
			HideDescription();
		}
		pauseAllowed = value;
	}
	
	private void OnPauseClicked()
	{
		if (!pauseAllowed)
			return;

		// Already paused means this click leaves pause, so the description is hidden; otherwise
		// the gauge is moved to the last sibling to draw above the others, and the description is
		// shown.
		if (PauseManager.IsPaused)
		{
			HideDescription();
		}
		else
		{
			transform.SetAsLastSibling();
			ShowDescription();
		}
	}

	private void LateUpdate()
	{
		if (!forceAlpha.HasValue)
			return;

		// Scales alpha by the curve sampled at the size-change value stored by ChangeAlpha.
		canvasGroup.alpha *= pauseSizeChangeCurve.Evaluate(forceAlpha.Value);
	}

	private void ChangeAlpha(float f)
	{
		// Values of 1 or more end the override, so LateUpdate stops touching alpha.
		if(f < 1f)
			forceAlpha = f;
		else 
			forceAlpha = null;
	}

	public override void OnClosed()
	{
		base.OnClosed();
		
		Destroy(gameObject);
	}

	private void OnDisable ()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
		Instance = null;
	}
	public void HideIcons()
	{
		if (iconsGroup != null)
			iconsGroup.gameObject.SetActive(false);
	}

	void HideProgress()
	{
		if (iconsGroup != null)
			iconsGroup.SetActive(false);
	}

	public void ShowDescription()
	{
		// Animator triggers stay set until consumed, so the opposite trigger is cleared first to
		// stop a pending hide from firing after the show.
		ResetTrigger(hideDescriptionTrigger);
		SetTrigger(showDescriptionTrigger);
	}
	
	public void HideDescription()
	{
		ResetTrigger(showDescriptionTrigger);
		SetTrigger(hideDescriptionTrigger);
	}

	IEnumerator ShowDescriptionForAWhile(int duration)
	{
		ShowDescription();
		yield return new WaitForSeconds(duration / 1000f);
		HideDescription();
	}

	void GenerateBrackets(int count)
	{
		// One or zero steps need no divider, so the template bracket is hidden.
		if (count <= 1)
		{
			bracket.gameObject.SetActive(false);
			return;
		}
		// count steps need count-1 dividers; the template itself is the first, and the rest are
		// clones under the same parent.
		RectTransform[] brackets = new RectTransform[count - 1];
		brackets[0] = bracket.GetComponent<RectTransform>();

		for (int i = 1; i < brackets.Length; i++)
		{
			brackets[i] = Instantiate(bracket, bracket.transform.parent, false).GetComponent<RectTransform>();
		}

		var parentRect = bracket.transform.parent.GetComponent<RectTransform>();
		for (int i = 0; i < brackets.Length; i++)
		{
			// Divider i sits at width*(i+1)/count; for count 4 and a 300-wide parent that gives
			// 75, 150 and 225.
			brackets[i].SetPosition(new Vector2(parentRect.sizeDelta.x * (i + 1) / count, 0), CoordinateSystem.IgnoreAnchorsAndPivot, false);
		}
	}

	public void SetProgress(float progress)
	{
		if (progressImage)
			progressImage.fillAmount = Mathf.Lerp(minFillAmount, maxFillAmount, progress);
	}
	
	public void End(bool success)
	{
		StartCoroutine(ShowResult(success));
	}

	IEnumerator ShowResult(bool success)
	{
		// The success VFX plays only on success; after showResultTime milliseconds (4 seconds by
		// default) the result trigger is cleared and the reduce state starts.
		resultImage.sprite = success ? successSprite : failureSprite;
		resultImage.enabled = true;
		if(success)
			PlayProgressVFX();
		SetTrigger(showResultTrigger);

		yield return new WaitForSeconds(showResultTime / 1000f);

		ResetTrigger(showResultTrigger);
		SetTrigger(reduceTrigger);
	}

	void PlayProgressVFX()
	{
		if (!objectiveProgressVFX)
			return;

		// Instantiated without a parent, then attached under VFXposition with its local values
		// kept rather than its world position.
		var vfx = Instantiate(objectiveProgressVFX);
		vfx.transform.SetParent(VFXposition, false);
		// Places the effect at the anchor's own position.
		vfx.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}

	public void PlayProgressAnimation()
	{
		animator.SetTrigger(progressTrigger);
	}

	public void ActivateHighlight(int index, bool animate = true)
	{
		// Animated mode enables the highlight's Animator; otherwise the highlight image is set
		// straight to white.
		if (animate)
		{
			_optionalHighlight.GetComponent<Animator>().enabled = true;
		}
		else
		{
			_optionalHighlight.GetComponent<Image>().color = Color.white;
		}
		// index is zero-based, so index 0 of 3 optionals shows "1/3".
		_optionalCountText.text = $"{index + 1}/{Singleton<LevelScheduler>.Instance.CurrentLevel.digFindConfig.OptionalsToFind}";
	}
}
