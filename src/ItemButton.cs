/*
 * Base for clickable item buttons that can have stock, tracked twice: CurrentQuantity is the real
 * count shown by the stock sprite, and predictedQuantity is what will be left once pending clicks
 * and restocks resolve. Listeners added in OnEnable drive the flow: a restock click raises the
 * prediction, and a restock aimed at this button flies a ghost sprite over and adds the quantity
 * when it arrives. PreConsumeItem lowers the prediction ahead of ConsumeItem, which lowers the
 * real count and retints the button.
 */
using DG.Tweening;
using ELRENOR;
using ELRENOR.Core;
using MiveRix;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;

public abstract class ItemButton : ServiceButton
{
	public SFX _workSFX;

	public bool hasStock = false;
	[ConditionalHide("hasStock", true)]
	public int initialQuantity = 0;
	[ConditionalHide("hasStock", true)]
	public int maxQuantity = 0;

	private int _currentQuantity = 0;
	public int CurrentQuantity
	{
		get { return _currentQuantity; }
		// Raising the count also raises the prediction to the new value, while lowering it leaves
		// the prediction alone. The stored value is clamped to 0..maxQuantity, e.g. setting 7 with
		// maxQuantity 5 stores 5.
		set
		{
			if (value > _currentQuantity)
				predictedQuantity = value;
			_currentQuantity = value;
			if (_currentQuantity < 0)
				_currentQuantity = 0;
			if (_currentQuantity > maxQuantity)
				_currentQuantity = maxQuantity;
			if (stockRenderer != null)
				stockRenderer.sprite = ScriptableObjectSingleton<GameParameters>.Instance.spriteForStock(_currentQuantity);
		}
	}

	private int _predictedQuantity = 0;
	public int predictedQuantity
	{
		get => _predictedQuantity;
		// Clamped only from above at maxQuantity; nothing here sets a lower bound.
		set
		{
			_predictedQuantity = value;
			if (_predictedQuantity > maxQuantity)
				_predictedQuantity = maxQuantity;
		}
	}

	[FormerlySerializedAs("workDuration")]
	public TimedAnimation workAnimation;

	[ConditionalHide("hasStock", true)]
	public SpriteRenderer stockRenderer;

	protected override void OnEnable()
	{
		using (GameEventSystem.Context(this))
		{
			EventHolder eventHolder = GameEventSystem.Events;
			eventHolder.workFinished.AddListener(OnWorkFinished);
			eventHolder.workStarting.AddListener(OnWorkStarting);
			eventHolder.restockClicked.AddListener(OnRestockClicked);
			// Each enable resets the real count to initialQuantity.
			CurrentQuantity = initialQuantity;
			if (hasStock)
				eventHolder.restock.AddListener(OnRestock);

			// The button's sorting order is read later through DelayExec, not now, and the stock
			// sprite is then placed one order above it.
			if (stockRenderer)
				this.DelayExec(0, ()=> stockRenderer.sortingOrder = GetSpriteRenderer().sortingOrder + 1);
		}

		base.OnEnable();
	}

	protected virtual void OnWorkStarting(GameButton arg0)
	{
		if(_workSFX && arg0 == this)
			SFXSingletonPlayer.StaticPlay(_workSFX, ScriptableObjectSingleton<GameParameters>.Instance.productsAMG);
	}

	private void OnRestockClicked(RestockButton arg0)
	{
		if (hasStock)
		{
			predictedQuantity++;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	/// <summary>
	/// Buttons without stock are always available; stocked ones need a real count above zero.
	/// WillBeAvailable asks the same of the predicted count.
	/// </summary>
	public virtual bool IsAvailable()
	{
		if (hasStock == false)
			return true;
		return CurrentQuantity > 0;
	}

	/// <summary>
	/// The count stops at zero and the tint turns to the not-available colour once it gets there;
	/// consumeItem is raised whether or not the button has stock.
	/// </summary>
	public virtual void ConsumeItem()
	{
		if (hasStock)
		{
			if (CurrentQuantity > 0)
				CurrentQuantity--;
			MaterialControllerSetDefaultTintAndApply(CurrentQuantity > 0 ? Color.white : ScriptableObjectSingleton<GameParameters>.Instance.productButtonNotAvailableColor);
		}
		GameEventSystem.Events.consumeItem.Invoke(this);
	}

	public virtual bool WillBeAvailable()
	{
		var result = (hasStock == false || predictedQuantity > 0);
		if (!result)
			Debug.Log("Wont be available");
		return result;
	}

	/// <summary>
	/// Lowers only the prediction, so further clicks can be refused before the real consumption
	/// happens; e.g. with 1 in stock, one click takes the prediction to 0 and WillBeAvailable then
	/// returns false.
	/// </summary>
	public virtual void PreConsumeItem()
	{
		if (hasStock)
		{
			predictedQuantity--;
		}
	}

	public void CheckMaterialForQuantity()
	{
		MaterialControllerSetDefaultTintAndApply(CurrentQuantity > 0 ? Color.white : ScriptableObjectSingleton<GameParameters>.Instance.productButtonNotAvailableColor);
	}

	protected virtual void OnWorkFinished(GameButton theItemButton)
	{
		//if that's not me, no work for me to do
		if (theItemButton != this)
			return;
		Debug.Log("Work finished on " + theItemButton.gameObject);
	}

	public virtual void OnRestock(Restock restock)
	{
		//if I don't actually have stock, simple.
		if (!hasStock)
			return;
		//if the buttons are not the same, I'm not interested
		if (restock == null)
			return;
		if (restock.ContainsItem(this) == false)
			return;
		//if my stock is full, I'm not interested anymore.
		if (CurrentQuantity >= maxQuantity)
			return;
		//Job on me. 
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.flyingProductSFX, audioMixerGroup);
		// The quantity is not added now but only when this ghost sprite reaches the button.
		GameObject restockGhost = new GameObject("Restock Ghost", typeof(SpriteRenderer));
		SpriteRenderer sr = restockGhost.GetComponent<SpriteRenderer>();
		Color color = Color.white;
		int transitionDuration = 500;
		RestockButton rb = restock.parentButton as RestockButton;
		if (rb)
		{
			color = rb.movingSpriteColor;
			transitionDuration = rb.movingSpriteTransitionDuration;
		}
		sr.color = color;
		sr.sprite = GetSprite();
		sr.sortingOrder = PlaneProjHelper.MOVING_SPRITE_SORTING_ORDER;
		AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(restockGhost.transform, restock.parentButton.transform.position,
			transform.position, transitionDuration, 1.0f, () => OnRestockGhostArrivedOnButton(restockGhost, restock.quantity));
	}

	void OnRestockGhostArrivedOnButton(GameObject restockGhost, int quantity)
	{
		// Measures what the clamped setter actually added: with 4 of a maximum of 5 and a restock
		// of 3, the count becomes 5 and only 1 is reported in restockCount.
		var original = CurrentQuantity;
		CurrentQuantity += quantity;
		quantity = CurrentQuantity - original;
		if (quantity > 0)
			GameEventSystem.Events.restockCount.Invoke(new ItemButtonRestock() {button = this, count = quantity});
		if (CurrentQuantity > 0)
			MaterialControllerSetDefaultTintAndApply(Color.white);
		GameObject.Destroy(restockGhost);
	}

#region hover / click management

	private Sequence _doScale;

	/// <summary>
	/// Any running tween is completed first so the new press starts from its end state.
	/// </summary>
	private void ClickScaleStart()
	{
		if (_doScale != null && _doScale.IsActive())
			_doScale.Complete();
		_doScale = DOTween.Sequence();
		_doScale.Append(transformCached.DOScale(ScriptableObjectSingleton<GameParameters>.Instance.itemButtonScaleOnPressed, 0.15f));
	}

	private void ClickScaleStop()
	{
		// Delayed by what is left of the press sequence so the shrink back waits until the
		// press-in scale has played.
		float delay = (_doScale != null && _doScale.IsActive()) ? Mathf.Max(0f, _doScale.Duration() - _doScale.Elapsed()) : 0f;
		_doScale = DOTween.Sequence();
		_doScale.AppendInterval(delay);
		_doScale.Append(transformCached.DOScale(Vector3.one, 0.15f));
	}


	/// <summary>
	/// Entering or leaving while still pressed replays the press or release scale, so dragging off
	/// lets the button shrink back and dragging on scales it again.
	/// </summary>
	public override void OnPointerEnter()
	{
		base.OnPointerEnter();
		if (pointable.isPressed)
			ClickScaleStart();
	}

	public override void OnPointerExit()
	{
		base.OnPointerExit();
		if (pointable.isPressed)
			ClickScaleStop();
	}

	public override void OnPointerPressed()
	{
		base.OnPointerPressed();
		ClickScaleStart();
	}

	public override void OnPointerReleased()
	{
		base.OnPointerReleased();
		ClickScaleStop();
	}

	/// <summary>
	/// The out-of-stock sound replaces the click sound when the real count is zero.
	/// </summary>
	protected override void OnClickedSFX()
	{
		if (IsAvailable())
			SFXSingletonPlayer.StaticPlay(onClickedSFX, audioMixerGroup);
		else
			SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.noStockSFX, audioMixerGroup);
	}

	#endregion

	public override void SanityCheck()
	{
		base.SanityCheck();
		// Every count is clamped to maxQuantity, so a stocked button needs at least 1.
		if (hasStock)
			if (maxQuantity < 1)
				Debug.LogError("ItemButton " + name + " is supposed to have stock but has no max quantity.");
	}
}
