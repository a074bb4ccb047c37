using ELRENOR;
using static ELRENOR.GameEventSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomerMoodUI : ELRENORMono
{
    public Vector3 BalloonOffset { get; set; }

    public Canvas parentCanvas;

    [NotNull("Missing object reference for property.")]
    [SerializeField] protected CustomerMood customerMood;
    [NotNull("Missing object reference for property.")]
    [SerializeField] public Transform moodUIAnchor;
    
    protected List<HeartUI> hearts;
    public Transform heartUIPrefab;
    public Transform glowVFXPrefab;
    public Sprite moodIncreaseGlowSprite;
    public Sprite moodDecreaseGlowSprite;
    public AnimationCurve spacingForHearts;
    public Vector3 AnchorOffset;
    private GameObject glowObject;

    
    private int checkedoutHearts = 0;

    private int currentNbFullHearts;

    public override IEnumerator Init()
    {
        // Waits one frame so the mood has been initialised before the heart count is read.
        yield return null;
        hearts = new List<HeartUI>();
        parentCanvas = PlaneProjHelper.AddMoodCanvas(new Vector3(moodUIAnchor.position.x, moodUIAnchor.position.y, 0));
        // Pushes the canvas slightly back in depth.
        parentCanvas.transform.position += new Vector3(0, 0, 0.1f);
        parentCanvas.name = customerMood.name + " Mood Canvas";
        // Kept hidden until the hearts are built and laid out, then enabled at end of frame.
        parentCanvas.enabled = false;
        if (glowVFXPrefab)
        {
            Transform glow = Transform.Instantiate(glowVFXPrefab);
            glow.SetParent(parentCanvas.transform, false);
            glowObject = glow.gameObject;
        }
        else
        {
            Debug.LogWarning(customerMood.GetCustomer().name + " has no glow prefab. No VFX will be played on its mood bar");
        }
        // Fill hearts and position them according to initial mood.
        InitForCurrentMood();
    }

    void OnDisable()
    {
        // Reset unregisters events and destroys hearts; the loop after it then finds an empty
        // list.
        Reset();
        foreach (HeartUI heart in hearts)
        {
            if(heart)
            {
                Destroy(heart.gameObject);
            }
        }

        hearts.Clear();
        if (parentCanvas)
        {
            Destroy(parentCanvas.gameObject);
        }
    }

    /// <summary>
    /// Reset all to start from the beginning.
    /// </summary>
    public void Reset()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        RemoveAllHearts();
    }

    /// <summary>
    /// Init the UI, add the empty hearts and fill them with the proper amount of full and empty hearts.
    /// </summary>
    public void InitForCurrentMood()
    {
        // The checkout listener is added without an owner, so UnregisterFromAllEvents(this) may
        // not remove it.
        Events.customerCheckout.AddListener(OnCustomerCheckout, false);
        Events.customerHeartCheckedout.AddListener(OnCustomerHeartPoppedToScore, this);
        Events.moodDecreased.AddListener(OnMoodDecreased, this);
        Events.tutorialCheckoutHeartPop.AddListener(OnTutorialHeartPoppedToScore, this);
        int maxHearts = customerMood.GetMaxHearts();

        for (int i = 0; i < maxHearts; i++)
        {
            HeartUI heart = Instantiate(heartUIPrefab).GetComponent<HeartUI>();
            heart.transform.SetParent(parentCanvas.transform, false);
            heart.SetIndex(i, customerMood.GetMaxHearts());
            heart.ChangeTransformParent();
            hearts.Add(heart);
        }

		currentNbFullHearts = customerMood.GetNumberOfFullHearts();
		FillHearts();
		UpdatePositions();
		UpdateSortingOrder();
        StartCoroutine(EnableParentCanvas());
    }

    private IEnumerator EnableParentCanvas()
    {
        yield return new WaitForEndOfFrame();
        parentCanvas.enabled = true;
    }

    /// <summary>
    /// Remove all hearts and all events registered. Destroy only the gameobject of the hearts, need to call remove
    /// </summary>
    public void RemoveAllHearts()
    {
        GameEventSystem.UnregisterFromAllEvents(this);

        foreach (HeartUI heart in hearts)
        {
            if (heart)
            {
                heart.DestroyAttachedSprites();

                if (heart.gameObject)
                {
                    Destroy(heart.gameObject);
                }
            }
        }
        hearts.Clear();
        currentNbFullHearts = 0;
        if (glowObject)
        {
            glowObject.SetActive(false);
        }
    }

	public void OnHeartArrivedOnMoodUI()
	{
		currentNbFullHearts = customerMood.GetNumberOfFullHearts();
        ShowGlowOnCurrentHeart(customerMood.GetCustomer(), moodIncreaseGlowSprite);
        if (customerMood.IsGolden())
        {
            SetHeartsToGolden();
        }
	}

    /// <summary>
    /// Event linked to the mood decreased to call when a hearts is lost.
    /// </summary>
    /// <param name="customer"></param>
	private void OnMoodDecreased(Customer customer)
	{
		if (customer != customerMood.GetCustomer())
		{
			return;
		}

		currentNbFullHearts = customerMood.GetNumberOfFullHearts();
		ShowGlowOnCurrentHeart(customer, moodDecreaseGlowSprite);
	}

    private void ShowGlowOnCurrentHeart(Customer customer, Sprite glowSprite)
    {
        if (customer != customerMood.GetCustomer())
        {
            return;
        }

        if(glowObject == null)
        {
            return;
        }

        if(hearts == null || hearts.Count == 0)
        {
            return;
        }

        if (glowSprite)
        {
            glowObject.GetComponent<Image>().sprite = glowSprite;
        }

        // Stops any earlier glow so a new change restarts the one-second show and hide.
        StopAllCoroutines();
        StartCoroutine(ShowAndHideGlowOnNextHeart());
    }

    private IEnumerator ShowAndHideGlowOnNextHeart()
    {
        yield return new WaitForEndOfFrame();

        glowObject.SetActive(true);
        // Points at the first non-full heart, clamped into the list so a full mood uses the last
        // heart.
        int index = Mathf.Clamp(customerMood.GetNumberOfFullHearts(), 0, hearts.Count - 1);
        if (index != -1)
        {
            Vector3 offset = hearts[index].GetComponent<RectTransform>().rect.center * hearts[index].transform.localScale.x;
            glowObject.transform.localPosition = hearts[index].transform.localPosition + offset;

            yield return new WaitForSeconds(1);
            glowObject.GetComponent<Animator>().SetTrigger("Close");
            yield return new WaitForSeconds(1);
            glowObject.SetActive(false);
        }
    }

    private void LateUpdate()
    {
        if (!parentCanvas)
        {
            return;
        }
        // Follows the anchor each frame while keeping the canvas depth.
        Vector3 moodTransformCameraSpace = new Vector3(moodUIAnchor.position.x, moodUIAnchor.position.y + BalloonOffset.y, parentCanvas.transform.position.z) + AnchorOffset;
        if (moodTransformCameraSpace != moodUIAnchor.position)
        {
            parentCanvas.transform.position = moodTransformCameraSpace;
        }

        bool updateUI = false;
        // Golden hearts are laid out once by SetHeartsToGolden and must not be refilled here.
        if (!customerMood.IsGolden())
        {
            updateUI = FillHearts();
        }

        if (updateUI)
        {
            UpdatePositions();
            UpdateSortingOrder();
        }
    }

    private void OnCustomerCheckout(Customer arg0)
    {
        if (arg0 == customerMood.GetCustomer())
        {
            FadeEmptyHearts();
            if (arg0.mood.currentState == CustomerMood.State.Golden)
            {
                Events.checkedOutGoldenMoodCustomer.Invoke();
            }
        }
    }

    /// <summary>
    /// Fade the Image component of all empty hearts. Keeping the MonoBehaviour component fading to signal the removal of
    /// the HeartUI.
    /// </summary>
    public void FadeEmptyHearts()
    {
        // Filled hearts stay visible to be counted; only those from the filled count upward fade.
        for (int i = customerMood.GetnumberOfFilledHearts(); i < customerMood.GetMaxHearts(); ++i)
        {
            hearts[i].FadeOut();
        }
    }

    /// <summary>
    /// Recalculate the hearts position based on the Horizontal Layout Rules.
    /// </summary>
    private void UpdatePositions()
    {
		if (hearts.Count == 0)
		{
			return;
		}

		float fSizeLerp = spacingForHearts.Evaluate((float)hearts.Count); // How much space between hearts.
		float totalSize = 0.0f;

        // Number of elements / element size (with margnins)
        float widthForOneHeart = hearts[0].GetSizeRect().width;
        // The selected heart is larger, so one width is counted at selectedHeartScale; 5 hearts of
        // width 10 at scale 1.5 and spacing 1 give 55.
        totalSize = ((hearts.Count - 1) * widthForOneHeart + widthForOneHeart * hearts[0].selectedHeartScale) * fSizeLerp;
        
        // Starts half the total width left of centre so the row is centred.
        Vector3 position = Vector3.right * totalSize / -2.0f;

        for (int i = 0; i < hearts.Count; ++i)
        {
            // Each step advances half a heart to its centre and half again to its end, using its
            // own scale.
            Vector3 hearSize = (Vector3.right * hearts[i].GetSizeRect().size.x * fSizeLerp * hearts[i].transform.localScale.x) / 2.0f;
            position += hearSize;
            hearts[i].GetComponent<RectTransform>().anchoredPosition = position;
            position += hearSize;
        }
    }

    private void UpdateSortingOrder()
    {
        // Starting at last child which is an heart
        for (int i = 0; i < hearts.Count; i++)
        {
            hearts[i].MoveHeartAtBottomIfUnselected();
        }
        // Following the previous for loop, the first children are the hearts reversed, then we can set all backgrounds at the bottom after
        for (int i = 0; i < hearts.Count; i++)
        {
            hearts[i].MoveBGAtBottomIfUnselected();
        }

        // And finally, move the selected one back up !
        for (int i = 0; i < hearts.Count; i++)
        {
            hearts[i].MoveHeartAtTopIfSelected();
        }
    }

    /// <summary>
    /// Fill the number of Full/Empty hearts based on the CustomerMood component current values. Set the selected state which will have increase the size.
    /// </summary>
    protected bool FillHearts()
    {
        bool moodChanged = false;

        for (int i = 0; i < customerMood.GetMaxHearts(); ++i)
        {
            // currentNbFullHearts only changes on events, so filling can lag the mood until the
            // matching heart arrives.
            if (i < currentNbFullHearts)
            {
                hearts[i].Fill(1f);
            }
            else if (i == currentNbFullHearts)
            {
                if (customerMood.GetState() == CustomerMood.State.MoodDropping)
                {
                    // The blink time is carved from the end of the drop: with a duration of 10 and
                    // a blink of 3, the heart empties over 7 and then blinks for 3.
                    if (customerMood.GetElapsedTime() < customerMood.GetMoodDroppingDuration() - ScriptableObjectSingleton<GameParameters>.Instance.heartBlinkTimeDuration)
                    {
                        hearts[i].Fill(1 - ((float)customerMood.GetElapsedTime() / (customerMood.GetMoodDroppingDuration() - ScriptableObjectSingleton<GameParameters>.Instance.heartBlinkTimeDuration)));
                    }
                    else if (customerMood.GetElapsedTime() < customerMood.GetMoodDroppingDuration())
                    {
                        hearts[i].StartBlinking();
                    }
                }
                else if (customerMood.GetState() == CustomerMood.State.Dead)
                {
                    hearts[i].Fill(0);
                }
                else
                {
                    hearts[i].Fill(1);
                }
            }
            else
            {
                hearts[i].Fill(0);
            }

            // Returns whether any heart's selection changed, so layout reruns only then.
            moodChanged = moodChanged || hearts[i].SetSelected(i == currentNbFullHearts);
        }

        return moodChanged;
    }

    /// <summary>
    /// Sets the visibility of the hearts. As a check-out heart "fades" a heart is hidden once it has been counted.
    /// </summary>
    protected void SetCheckoutHeartsVisibility()
	{
        for (int i = 0; i < customerMood.GetMaxHearts(); i++)
        {
            hearts[i].SetVisible(i >= checkedoutHearts);
        }
    }

    /// <summary> 
    /// Called after a heart has been flown to score
    /// </summary>
    /// <param name="customer"></param>
	private void OnCustomerHeartPoppedToScore(Customer customer)
	{
		if (customer != customerMood.GetCustomer())
        {
            return;
        }

        if(customer.mood.currentState == CustomerMood.State.Golden)
        {
            Events.checkedOutGoldenMood.Invoke();
        }

		// Clamped so extra checkout events keep hiding the last heart instead of going out of
		// range.
		int currentHeart = Mathf.Clamp(checkedoutHearts, 0, hearts.Count - 1);
		hearts[currentHeart].SetVisible(false);
		checkedoutHearts++;
	}

    /// <summary> 
    /// Called after a heart has been flown to score
    /// </summary>
    private void OnTutorialHeartPoppedToScore()
    {

        int currentHeart = Mathf.Clamp(checkedoutHearts, 0, hearts.Count - 1);
        hearts[currentHeart].SetVisible(false);
        checkedoutHearts++;
    }

    /// <summary>
    /// Return the position of the image of the next heart being filled.
    /// </summary>
    /// <returns>The worldSpace heart position + offsets.</returns>
    public Vector3 NextHeartPosition()
    {
        int heartIndext = Mathf.Clamp(customerMood.GetNumberOfFullHearts(), 0, hearts.Count - 1);
        return hearts[heartIndext].transform.localPosition * PlaneProjHelper.CanvasScale;
    }

    /// <summary>
    /// Return the position of the last full heart.
    /// </summary>
    /// <returns>The WorldSpace position of the heart + any offsets.</returns>
    public Vector3 SelectedHeartPosition()
    {
        // With no full hearts this falls back to the first heart.
        int heartIndex = Mathf.Clamp(customerMood.GetNumberOfFullHearts() - 1, 0, hearts.Count - 1);
        return hearts[heartIndex].transform.localPosition * PlaneProjHelper.CanvasScale;
    }

    /// <summary>
    /// Get the position of the first check-out heart
    /// </summary>
    /// <returns>The WorldSpace position of the heart + any offsets.</returns>
    public Vector3 FirstHeartPosition()
    {
        int heartIndex = Mathf.Clamp(checkedoutHearts, 0, hearts.Count - 1);
        return hearts[heartIndex].transform.localPosition * PlaneProjHelper.CanvasScale;
    }

    /// <summary>
    /// Sets all the hearts to golden state and sets them all selected, starting from first to last one
    /// </summary>
    public void SetHeartsToGolden()
    {
        for(int i = 0; i < customerMood.GetMaxHearts(); ++i)
        {
            hearts[i].SetSelected(false);
            hearts[i].SetGolden(true);
        }

        // Only the last heart is shown as selected in the golden row.
        hearts[customerMood.GetMaxHearts() - 1].SetSelected(true);
        UpdatePositions();
        UpdateSortingOrder();
    }
}
