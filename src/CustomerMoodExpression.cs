/*
 * Drives a customer's face blend and the animator "angriness" integer from its CustomerMood. Init
 * finds the customer through the mood, sets a neutral face and a starting angriness, then listens
 * to mood and selection events. Each handler drops events for other customers, turns the
 * filled-heart count into a ratio of max hearts, and compares that ratio with the angry and happy
 * thresholds from GameParameters to pick a face. All listeners are registered under this object
 * and removed in OnDestroy.
 */
using ELRENOR;
using UnityEngine;

public class CustomerMoodExpression : ELRENORMono
{
	/// <summary>
	/// Hashed once and shared by every instance; the handlers below write only 0, 1 or 2 to this
	/// parameter.
	/// </summary>
	protected static int angrinessParamHash = Animator.StringToHash("angriness");

    [NotNull("Please assign the Customer Mood.")] [SerializeField] protected CustomerMood customerMood;
    protected Customer customer;

    [Header("Expressions")]
    [Tooltip("Face expressed when the CustomerMood reaches 0 hearts.")]
    [SerializeField] protected FacialExpression veryAngryFace;
    [Tooltip("Face expressed when the Customer just lost 1 heart and his current mood is below 30% of his maxHearts.")]
    [SerializeField] protected FacialExpression angryFace;
    [Tooltip("Default face expression when the Customer arrives and when his current mood is between 30% and 70% of his maxHearts.")]
    [SerializeField] protected FacialExpression neutralFace;
    [Tooltip("Face expressed when the Customer just gained 1 heart and his current mood is above 70% of his maxHearts.")]
    [SerializeField] protected FacialExpression happyFace;
    [Tooltip("Face expressed when the CustomerMood reaches max hearts.")]
    [SerializeField] protected FacialExpression veryHappyFace;

    public override System.Collections.IEnumerator Init()
    {
        // GetCustomer falls back to the Customer on the mood's own GameObject; when none is found,
        // no listener is registered and this component stays inert.
        customer = customerMood.GetCustomer();
        if (customer)
        {
            ApplyFacialExpressionToCustomer(neutralFace);

            GameParameters gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
            // Strict less-than here, while OnMoodDecreased uses less-or-equal, so a ratio exactly
            // on the threshold starts at 0. Example: 1 filled heart of 5 gives 0.2.
            int isAngry = ((float)customerMood.GetnumberOfFilledHearts() / customerMood.GetMaxHearts()) < gameParameters.angryMoodThreshold ? 1 : 0;
            customer.Character.AnimatorSetInt(angrinessParamHash, isAngry);
			// Registering through a context keyed on this object lets OnDestroy remove all four
			// listeners with one call.
			using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this))
            {
                EventHolder events = (EventHolder)context;
                events.moodDecreased.AddListener(OnMoodDecreased);
                events.moodIncreased.AddListener(OnMoodIncreased);
				events.customerSelected.AddListener(OnSelected);
				events.customerDeselected.AddListener(OnDeselect);
			}
		}

        return base.Init();
    }
	
	/// <summary>
	/// Selecting or deselecting re-evaluates the expression only when no full hearts remain, by
	/// reusing OnMoodDecreased; its customer check drops events for other customers.
	/// </summary>
	private void OnDeselect(Customer customer) {
		if (customerMood.GetNumberOfFullHearts() > 0)
			return;
		OnMoodDecreased(customer);
	}
	
	private void OnSelected(Customer customer) {
		if (customerMood.GetNumberOfFullHearts() > 0)
			return;
		OnMoodDecreased(customer);
	}

	private void OnDestroy()
    {
		GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Event Called when the Customer looses 1 heart.
    /// </summary>
    /// <param name="customer"></param>
    protected void OnMoodDecreased(Customer customer)
    {
        if (this.customer != customer)
        {
            return;
        }

        // moodDecreased is raised after CustomerMood has lowered fullHearts and refilled the
        // current heart, so this ratio shows the new mood. Example: 2 full of 5 plus the refilled
        // heart gives 3/5 = 0.6.
        float currentMoodRatio = (float)customerMood.GetnumberOfFilledHearts() / customerMood.GetMaxHearts();
        GameParameters gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
        // The death event is raised after the state becomes Dead, so death is checked first and
        // returns before the zero-hearts override below.
        if (customer.mood.IsDead())
        {
            ApplyFacialExpressionToCustomer(veryAngryFace);
			customer.Character.AnimatorSetInt(angrinessParamHash, 0);
            return;
        }
        else if (currentMoodRatio <= gameParameters.angryMoodThreshold)
        {
            ApplyFacialExpressionToCustomer(angryFace);
            customer.Character.AnimatorSetInt(angrinessParamHash, 1);
        }
        else if (currentMoodRatio > gameParameters.angryMoodThreshold && currentMoodRatio < gameParameters.happyMoodThreshold)
        {
            ApplyFacialExpressionToCustomer(neutralFace);
			customer.Character.AnimatorSetInt(angrinessParamHash, 0);
        }
        else if (currentMoodRatio >= gameParameters.happyMoodThreshold)
        {
            ApplyFacialExpressionToCustomer(happyFace);
			customer.Character.AnimatorSetInt(angrinessParamHash, 0);
		}

		// Overrides the choice above: with zero full hearts and the hand down, angriness becomes 2
		// and the face is cleared instead of blended.
		if (customerMood.GetNumberOfFullHearts() == 0 && !customer.handUp)
		{
			customer.Character.AnimatorSetInt(angrinessParamHash, 2);
			customer.Character.ClearCurrentFacialExpression();
		}
    }

    /// <summary>
    /// Event called when the Customer gains 1 heart.
    /// </summary>
    /// <param name="customer"></param>
    protected void OnMoodIncreased(Customer customer)
    {
        if (this.customer != customer)
        {
            return;
        }

        // Fires before the mood gain is applied, so the count is advanced by the gained heart.
        int numberOfFilledHearts = Mathf.Min(customerMood.GetnumberOfFilledHearts() + 1, customerMood.GetMaxHearts());
        // Example: 3 filled of 5 becomes 4, a ratio of 0.8; at the cap the very happy face is
        // chosen before any threshold is checked.
        float currentMoodRatio = (float)numberOfFilledHearts / customerMood.GetMaxHearts();
        if (numberOfFilledHearts == customerMood.GetMaxHearts())
        {
            ApplyFacialExpressionToCustomer(veryHappyFace);
			customer.Character.AnimatorSetInt(angrinessParamHash, 0);
		}
		else if (currentMoodRatio >= ScriptableObjectSingleton<GameParameters>.Instance.happyMoodThreshold)
        {
            ApplyFacialExpressionToCustomer(happyFace);
			customer.Character.AnimatorSetInt(angrinessParamHash, 0);
		}
        else if (currentMoodRatio > ScriptableObjectSingleton<GameParameters>.Instance.angryMoodThreshold 
            && currentMoodRatio < ScriptableObjectSingleton<GameParameters>.Instance.happyMoodThreshold)
        {
            ApplyFacialExpressionToCustomer(neutralFace);
			customer.Character.AnimatorSetInt(angrinessParamHash, 0);
		}
    }

    /// <summary>
    /// Blends the new settings in rather than replacing them, and reads customer, which is set only
    /// when Init found one.
    /// </summary>
    protected void ApplyFacialExpressionToCustomer(FacialExpression facialExpression)
    {
        customer.Character.BlendInFacialExpressionSettings(facialExpression.settings);
    }
}
