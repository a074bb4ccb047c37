/*
 * One star of a score bar. Awake hides the filled image with zero alpha and stops the animator;
 * ShowStar reveals it in full white and can switch the score text to the unlocked material.
 * PlayBlink swaps the locked and filled images every half second while the star is unlocked and
 * its animator is off, so Play, which turns the animator on, ends the loop and leaves the filled
 * image showing.
 */
using ELRENOR;
using MiveRix;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScoreBarStar : MonoBehaviour {
	private static readonly int Unlocked = Animator.StringToHash("Unlocked");
	[SerializeField] private Image filledImage;
	[SerializeField] private Animator animator;
	[SerializeField] private Animator starShineAnimator;
	[Header("Level popups only")]
	[Space]
	[SerializeField] [Tooltip("If you need to display the score needed to unlock the star")] private TextMeshProUGUI scoreText;
	public bool IsUnlocked { get; set; }
	private Image _lockedImage;

	public bool changeTextColorIfUnlocked;
	[ConditionalHide("changeTextColorIfUnlocked")]
	public Material unlockedTextMaterial;

	private void Awake()
	{
		// GetComponentInChildren checks this object before its children, so this takes the first
		// Image found there.
		_lockedImage = GetComponentInChildren<Image>();
		animator.enabled = false;
		filledImage.color = filledImage.color.WithA(0);
	}

	public System.Collections.IEnumerator PlayBlink() {
		while (IsUnlocked && animator.enabled == false)
		{
			_lockedImage.enabled = false;
			filledImage.enabled = true;
			yield return new WaitForSeconds(.5f);
			_lockedImage.enabled = true;
			filledImage.enabled = false;
			yield return new WaitForSeconds(.5f);
		}
		_lockedImage.enabled = false;
		filledImage.enabled = true;
	}

		public void ShowStar(bool show) {
		filledImage.enabled = show;
		filledImage.color = Color.white;

		if (show && changeTextColorIfUnlocked)
		{
			scoreText.fontMaterial = unlockedTextMaterial;
			scoreText.color = Color.white;
		}
	}
	public void Play(bool isResultScreen = false) {
		if (animator)
		{
			animator.enabled = true;
		}

		if (starShineAnimator && isResultScreen)
		{
			starShineAnimator.enabled = true;
			starShineAnimator.SetTrigger(Unlocked);
		}
	}
	public void SetScore(int scoreValue)
	{
		if (scoreText)
		{
			scoreText.text = scoreValue.ToString();
		}
	}
	public Vector2 GetStarCenter()
	{
		RectTransform rt = filledImage.GetComponent<RectTransform>();
		return rt.anchoredPosition + rt.rect.center;
	}
	public Vector3 GetStarCenterInCoordinateSystem(CoordinateSystem system = CoordinateSystem.IgnoreAnchorsAndPivot)
	{
		RectTransform rt = filledImage.GetComponent<RectTransform>();
		Vector2 pos = rt.GetPosition(system, true);
		// Moves the origin to the canvas centre: on a 1920 by 1080 canvas a point at 960, 540
		// becomes 0, 0.
		return pos - rt.GetCanvas().sizeDelta * 0.5f;
	}
}
