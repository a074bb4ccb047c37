/*
 * Shows the achievement book two pages at a time, with even indices on the left and odd indices on
 * the right. OpenPagesAtLeftIndex clamps the left index, rebuilds both page slots from prefabs,
 * gives each page its mask, colour and index, and animates it. It then broadcasts the spread index
 * (left index / 2) that the tab buttons use for highlighting. The book opens on the spread holding
 * the first unseen achievement, jumps on tab presses, and turns one spread for each horizontal
 * swipe longer than dragThreshold.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsViewer : MonoBehaviour
{
	[SerializeField] public Transform leftPageParent;
	[SerializeField] public Transform rightPageParent;

	[SerializeField] public Image leftPageMask;
	[SerializeField] public Image rightPageMask;

	[SerializeField] public Color pageMaskColor;

	[SerializeField] private AchievementPage[] pages;

	private int currentLeftPageIndex;

	bool hasStartedDrag;
	Vector2 startTouchPositinon;
	[SerializeField] float dragThreshold = 200;

	[Space]
	[SerializeField] private SFX turnPageSFX;
	
	void OnEnable()
	{
		// An odd first unseen index is a right page, so the spread starts one page earlier: index
		// 5 opens pages 4 and 5.
		if (Achievements.AchievementsTracker.GetInstance().GetFirstUnseenAchievement() % 2 == 1)
		{
			OpenPagesAtLeftIndex(Achievements.AchievementsTracker.GetInstance().GetFirstUnseenAchievement() - 1);
		}
		else
		{
			OpenPagesAtLeftIndex(Achievements.AchievementsTracker.GetInstance().GetFirstUnseenAchievement());
		}

		GameEventSystem.Events.achievementBookButtonPressed.AddListener(OnButtonPressed, this);

		if (pages.Length % 2 != 0)
		{
			Debug.LogError("The number of pages in thebook must be even !");
		}
	}

	void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	void OnButtonPressed(int arg0)
	{
		OpenPagesAtLeftIndex(arg0 * 2);
	}

	void OpenPagesAtLeftIndex(int leftIndex)
	{
		// The index is clamped to 0..pages.Length-2, so with 10 pages a request for 12 opens pages
		// 8 and 9.
		if (leftIndex < 0)
		{
			leftIndex = 0;
		}

		if (leftIndex > pages.Length - 2)
		{
			leftIndex = pages.Length - 2;
		}

		currentLeftPageIndex = leftIndex;

		OpenPageAtIndex(leftIndex);
		OpenPageAtIndex(leftIndex + 1);
		
		Debug.Log("Opening pages " + leftIndex + " and " + (leftIndex + 1));

		GameEventSystem.Events.achievementBookPageChange.Invoke(leftIndex / 2);
	}

	public void OpenPageAtIndex(int index)
	{
		// A right page past the end of the array, when the page count is odd, is skipped.
		if (index >= pages.Length) return;

		
		var pageParent = index % 2 == 0 ? leftPageParent : rightPageParent;
		var pageMask = index % 2 == 0 ? leftPageMask : rightPageMask;

		var page = OpenPage(pages[index], pageParent);

		page.pageLockImage = pageMask;
		page.pageLockColor = pageMaskColor;
		page.pageIndex = index;
		
		page.Animate();
		
		hasStartedDrag = false;
	}

	public AchievementPage OpenPage(AchievementPage pagePrefab, Transform parent = null)
	{
		var targetParent = parent == null ? leftPageParent : parent;
		// Each slot holds one page: the slot's existing children are cleared before the new
		// instance is parented to it.
		targetParent.DestroyAllChildren();
		var page = Instantiate(pagePrefab);
		page.transform.SetParent(targetParent, false);
		return page;
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			hasStartedDrag = true;
			
			startTouchPositinon = Input.mousePosition;
		}
		else if (hasStartedDrag)
		{
			if (Input.GetMouseButtonUp(0))
			{
				// A positive drag (swipe right) goes back one spread and a negative drag goes
				// forward. With threshold 200, releasing 250 px to the right of the press while on
				// pages 4-5 opens pages 2-3.
				var dragAmmount = Input.mousePosition.x - startTouchPositinon.x;

				if (Mathf.Abs(dragAmmount) > dragThreshold)
				{
					if (dragAmmount > 0)
					{
						OpenPagesAtLeftIndex(currentLeftPageIndex - 2);
					}

					if (dragAmmount < 0)
					{
						OpenPagesAtLeftIndex(currentLeftPageIndex + 2);
					}
					
					SFXSingletonPlayer.Instance.Play(turnPageSFX, ScriptableObjectSingleton<GameParameters>.Instance.worldMapAMG);
				}
			}
		}
	}


	private IEnumerator AchievementPageLocalUpdate(Transform parentTransform, AchievementPage pageObject)
	{
		yield return new WaitForSeconds(0.5f);

		//The page needs to be his parent
		var parentWith = parentTransform.gameObject.GetComponent<RectTransform>().sizeDelta.x;
		var childWith = pageObject.gameObject.GetComponent<RectTransform>().sizeDelta.x;

		var newScale = parentWith / childWith;
		pageObject.transform.localScale = new Vector3(newScale, newScale, newScale);

		pageObject.transform.localPosition = Vector3.zero;
	}
}
