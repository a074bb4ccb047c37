/*
 * Runs one page of the achievement book. On enable it marks itself locked if its achievement is
 * not completed. Animate is called by the viewer after the viewer injects the mask image, colour
 * and page index, and it spawns the overlay from the achievements window. A page not yet seen
 * starts locked with its elements made transparent; if it is already unlocked, it plays the unlock
 * sequence, fades the elements in and saves the page as seen. A page already seen goes straight to
 * the unlocked overlay.
 */
using System;
using System.Collections;
using Achievements;
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[Serializable]
public class AchievementPage : ELRENORMono
{
	[Serializable]
	public class BookPageElement
	{
		public MaskableGraphic targetGraphic;

		public int appearTime;
		public int fadeTime;

		/// <summary>
		/// Holds the graphic's colour captured by InitializeElement, so the fade can bring the
		/// graphic back from transparent.
		/// </summary>
		private Color _initialColor;

		public Color InitialColor
		{
			get { return _initialColor; }
			set { _initialColor = value; }
		}
	}

	[SerializeField] private BookPageElement[] apparitionOrder;

	[SerializeField] private RectTransform achievementAnchor;

	[SerializeField] public bool locked;
	[SerializeField] AchievementDefinition achievementDefinition;

	public Image pageLockImage; //subscribers will inject this reference
	public Color pageLockColor; //subscribers will inject this reference

	public int pageIndex;

	[SerializeField] private SFX unlockingSFX;
  

	bool HasSeenPage()
	{
		return PlayerData.LoadInt("HasSeenAchievementPage_" + pageIndex, 0) == 1;
	}

	private AchievementLockedOverlay overlay;

	void OnEnable()
	{
		locked = !achievementDefinition.Completed;
		var graphics = GetComponentsInChildren<Graphic>();

		foreach (var t in graphics)
		{
			// The overlay is instantiated later, in Animate, so its graphics keep their raycast
			// setting.
			t.raycastTarget = false;
		}
	}

	private void OnDisable()
	{
		// The overlay only exists after Animate.
		if (overlay != null)
		{
			Destroy(overlay.gameObject);
		}
	}

	public void Animate()
	{
		AchievementsWindow window = FindObjectOfType<AchievementsWindow>();
		overlay = Instantiate(window.achievementLockedPrefab);
		overlay.transform.SetParent(transformCached, false);
		overlay.index = pageIndex;
		overlay.AchievementDefinition = achievementDefinition;
		
		// Even page indices use side 0 and odd ones use side 1, matching the viewer's left and
		// right page slots.
		overlay.animator.SetFloat("side", pageIndex % 2 == 0 ? 0 : 1);
		
		if (!HasSeenPage())
		{
			Debug.Log("has not seen page");
			
			overlay.StartAsLocked();

			foreach (var element in apparitionOrder)
			{
				InitializeElement(element);
			}

			// A page that is unseen and still locked stays masked; it is not saved as seen, so it
			// starts locked again next time.
			if (!locked)
			{
				StartCoroutine(AnimateUnlockPage());
			}
			
			overlay.GetComponent<Canvas>().overrideSorting = true;
			
			pageLockImage.enabled = true;
			pageLockImage.color = pageLockColor;
			overlay.transform.SetAsLastSibling();

		}
		else
		{
			
			pageLockImage.enabled = false;
			
			overlay.StartAsUnlocked();
			overlay.RectTransform.localPosition = achievementAnchor.localPosition;
		}
	}

	private IEnumerator AnimateUnlockPage()
	{
		GameEventSystem.Events.achievementPageUnlocked.Invoke(achievementDefinition);
		

		// The seen flag is saved only after the 0.5 s and 7.5 s waits, so deactivating the page
		// before then stops the coroutine and the sequence replays next time.
		yield return new WaitForSeconds(0.5f);

		pageLockImage.enabled = true;
		pageLockImage.DOFade(0, 1f);
		overlay.PlayUnlock();
	    
		yield return new WaitForSeconds(7.5f);

		foreach (var element in apparitionOrder)
		{
			StartCoroutine(AnimateElement(element));
		}

		PlayerData.SaveInt("HasSeenAchievementPage_" + pageIndex, 1);
	}

	private void InitializeElement(BookPageElement element)
	{
		element.InitialColor = element.targetGraphic.color;
		element.targetGraphic.color = Color.clear;
	}

	private IEnumerator AnimateElement(BookPageElement element)
	{
		if (element.appearTime > 0)
		{
			// appearTime and fadeTime are in milliseconds, so appearTime 250 waits 0.25 s.
			yield return new WaitForSeconds(element.appearTime / 1000f);
		}

		var milli = 0;
		while (milli < element.fadeTime)
		{
			// Alpha grows as milli/fadeTime: with fadeTime 500 and 16 ms frames it steps 0, 0.032,
			// 0.064 and so on, and the line after the loop sets the full original colour.
			element.targetGraphic.color = element.InitialColor.Alpha(milli / (float) element.fadeTime);
                milli += (int) (Time.deltaTime * 1000);
			yield return new WaitForEndOfFrame();
		}

		element.targetGraphic.color = element.InitialColor;
	}


	[CheatFunction(CheatCategory.Data, true)]
	static void SetAllPagesAsNotSeen()
	{
		// Resets the seen flags for page indices 0 to 19 only.
		for (int i = 0; i < 20; i++)
		{
			PlayerData.SaveInt("HasSeenAchievementPage_" + i, 0);
		}
	}
}
