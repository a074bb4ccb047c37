/*
 * Shows an achievement's description and progress over a book page and steers its popup animator
 * through locked, unlocked, open and closed states. Opening one overlay broadcasts its index, and
 * any other overlay in the reopened state closes. A click that leaves no UI element selected also
 * closes an overlay that is in the reopened state.
 */
using Achievements;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AchievementLockedOverlay : PopupBaseWindow
{
	[SerializeField] private TextMeshProUGUI descriptionText;
	[SerializeField] private TextMeshProUGUI progessionText;
	
	[SerializeField] public RectTransform windowRectTransform;
	[SerializeField] public Button button;

	[SerializeField] private Image fillImage;
	
	public int index;

	public AchievementDefinition AchievementDefinition
	{
		set
		{
			descriptionText.SetText(value.achievedDescription.Localize());
			// Completion is a percentage: with Completion 40 and occurenceCount 5 the text reads
			// 40*5/100 = 2, shown as "2/5", and the fill amount is 0.4.
			progessionText.SetText(((value.Completion * value.occurenceCount) / 100d).ToString("0")+ "/" + value.occurenceCount.ToString());
			fillImage.fillAmount = (float)(value.Completion / 100d);
		}
	}

	private RectTransform _rectTransform;

	public RectTransform RectTransform
	{
		get
		{
			if (_rectTransform == null)
			{
				_rectTransform = GetComponent<RectTransform>();
			}
			
			return _rectTransform;
		}
	}

	void OnEnable()
	{
		GameEventSystem.Events.achievementDescriptionOpened.AddListener(OnAchievementDescriptionOpened, this);
	}

	void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void OnAchievementDescriptionOpened(int p_index)
	{
		// The overlay that raised the event ignores it, so opening one overlay does not close that
		// same overlay.
		if (p_index == index)
			return;

		if (animator.GetCurrentAnimatorStateInfo(0).IsName("LockedAnimationPopup_Reopen"))
		{
			animator.SetTrigger("close");
		}
	}
	
	public void StartAsUnlocked()
	{
		animator.SetTrigger("start_unlocked");
	}

	public void StartAsLocked()
	{
		animator.SetTrigger("start_locked");
	}
	

	public void PlayUnlock()
	{
		animator.SetTrigger("unlock");
	}

	
	public void OnButtonPressed()
	{
		// A press toggles the overlay: the reopened state closes, the icon state opens and
		// announces its index, and any other state ignores the press.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("LockedAnimationPopup_Reopen"))
		{
			animator.SetTrigger("close");
		}
		else if (animator.GetCurrentAnimatorStateInfo(0).IsName("LockedAnimationPopup_Icon"))
		{
			animator.SetTrigger("open");
			GameEventSystem.Events.achievementDescriptionOpened.Invoke(index);
		}
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			//if the clic is not one of a button, we can close, otherwise wait for the next clic
			if (EventSystem.current.currentSelectedGameObject == null)
			{
				if (animator.GetCurrentAnimatorStateInfo(0).IsName("LockedAnimationPopup_Reopen"))
				{
					animator.SetTrigger("close");
				}
			}
		}
	}
}
