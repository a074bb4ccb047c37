/*
 * Points the player to the product a waiting customer ordered once the player has been inactive
 * long enough. Button clicks, customer selection and work starting or finishing all count as
 * activity: each one restarts the timer and hides the hint, and the timer uses a separate delay
 * parameter in level 1. The customer helped is the one with the lowest non-dead mood among those
 * in AskForServiceState with a product request and no work under way. The hint button is the
 * product's own button, or else the first ingredient of a compound assembler.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using TakeOff.Scripts.Hints;

/// <summary>
///     A hint that appears when a <see cref="Customer"/> has a <see cref="Product"/> 
///     in its current service and the player is inactive for a certain duration.
/// </summary>
public class ProductAskedHint : ProductButtonHint
{
    private Customer helpedCustomer = null;
    private List<Customer> customersAskingForProduct = new List<Customer>();
    private Type askForServiceType = typeof(AskForServiceState);
    private List<IngredientButton> ingredientsForAskedProduct = null;
    private int currentIngredientForAskedProduct = 0;
    private const int defaultPriority = 80;
    private bool isInTuto = false;
    public override int Priority => defaultPriority;
    /// <summary>
    /// Counted from the last activity. Last active at 12000 with a delay of 5000 puts the hint at
    /// 17000.
    /// </summary>
    protected override int showHintAtLevelTime
    {
        get
        {
            return isInTuto ? lastTimePlayerWasActive + GameParameters.Instance.firstLevelProductAskedHintAppearanceDelay :
                lastTimePlayerWasActive + GameParameters.Instance.productAskedHintAppearanceDelay;
        }
    }
    private int lastTimePlayerWasActive = 0;


    public override void OnEnable()
    {
        base.OnEnable();
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.moodDecreased.AddListener(OnCustomerMoodDecreased);
            events.gameButtonClicked.AddListener(OnGameButtonClicked);
            events.customerSelected.AddListener(OnCustomerSelected);
            events.workStarting.AddListener(OnWorkStarting);
            events.workFinished.AddListener(OnWorkFinished);
        }
    }

    protected override void OnStartOfShift(LevelComposition levelCompo)
    {
        base.OnStartOfShift(levelCompo);
        // Level 1 switches the timer to the first-level delay parameter.
        isInTuto = levelCompo.balancing.levelNumber == 1;
        helpedCustomer = null;
        ingredientsForAskedProduct = null;
        currentIngredientForAskedProduct = 0;
    }

    private void OnCustomerMoodDecreased(Customer customer)
    {
        // Only a customer whose mood has run out matters here, and only when it is the one the
        // hint is helping.
        if (customer.mood.IsDead() == false) return;

        if (customer == helpedCustomer)
        {
            helpedCustomer = null;
            ingredientsForAskedProduct = null;
            HintManager.Instance.RequestHideHint(this);
        }
    }

    private void OnGameButtonClicked(GameButton gameButton) 
    {
        if (!gameButton) return;
        // Clicking a non-ingredient button drops the held ingredient sequence. Ingredient clicks
        // keep it but still count as activity.
        if (!(gameButton is IngredientButton)) ingredientsForAskedProduct = null;
        ResetLastTimePlayerWasActive();
    }

    private void OnCustomerSelected(Customer customer) 
    {
        if (!customer) return;
        ingredientsForAskedProduct = null;
        ResetLastTimePlayerWasActive();
    }

    private void OnWorkStarting(GameButton gameButton)
    {
        if (!(gameButton is IngredientButton)) ingredientsForAskedProduct = null;
        ResetLastTimePlayerWasActive(); 
    }

    private void OnWorkFinished(GameButton gameButton) 
    {
        // With a sequence held, a finished ingredient that is not in it sends the index back to 0
        // and asks for the hint again. A matching one moves the index forward. With 3 ingredients,
        // finishing the second sets the index to 2 and the hint points at the third; finishing the
        // third makes the index 3, which equals Count, and the sequence is dropped.
        if (gameButton is IngredientButton && ingredientsForAskedProduct != null) 
        {
            ResetLastTimePlayerWasActive();
            if (!ingredientsForAskedProduct.Contains(gameButton as IngredientButton))
            {
                currentIngredientForAskedProduct = 0;
                HintManager.Instance.RequestShowHint(this);
                return;
            }

            currentIngredientForAskedProduct++;
            if (currentIngredientForAskedProduct < ingredientsForAskedProduct.Count) 
            {
                HintManager.Instance.RequestShowHint(this);
                return;
            }
            ingredientsForAskedProduct = null;
        }
        else 
        {
            ingredientsForAskedProduct = null;
            ResetLastTimePlayerWasActive();
        }
    }

    /// <summary>
    /// Every activity handler ends up here: the helped customer is forgotten, the timer restarts
    /// from now and the hint is hidden.
    /// </summary>
    private void ResetLastTimePlayerWasActive()
    {
        helpedCustomer = null;
        lastTimePlayerWasActive = LevelScheduler.levelTime;
        HintManager.Instance.RequestHideHint(this);
    }

    public override GameButton GetGameButtonHint()
    {
        // The candidates are rebuilt here rather than reusing the result from WantToShowHint.
        GetCustomersAskingForProduct();
        if (customersAskingForProduct.Count < 1)
        {
            this.helpedCustomer = null;
            ingredientsForAskedProduct = null;
            return null;
        }

        Customer helpedCustomer = GetLowestMoodCustomer(customersAskingForProduct);
        if (helpedCustomer == null)
        {
            this.helpedCustomer = null;
            ingredientsForAskedProduct = null;
            return null;
        }
        this.helpedCustomer = helpedCustomer;

        // A held ingredient sequence takes precedence over looking up the product again.
        if (ingredientsForAskedProduct != null) return ingredientsForAskedProduct[currentIngredientForAskedProduct];

        Product productAsked = (helpedCustomer.currentOrder.service as ProductRequest)?.product;

        // If the hero already carries the ordered product, no button is pointed at.
        if (Hero.Instance.Inventory.Contains(productAsked)) return null;

        // The product's own button is tried first, then the first ingredient of an assembler that
        // builds it. If neither exists, an exception is thrown.
        return GetButtonForProduct(productAsked) ?? //return button corresponding to the product
            GetFirstIngredientOfCompoundAssembler(productAsked) ?? throw new Exception($"Unable to find a way to give Customer '{helpedCustomer}' what they want.");
    }

    private void GetCustomersAskingForProduct()
    {
        customersAskingForProduct.Clear();

        if (CustomerSpawner.Instance)
        {
            List<Customer> customers = CustomerSpawner.Instance.activeCustomers;

            // The loop walks backward, and GetLowestMoodCustomer walks this list backward again,
            // which is the order of activeCustomers. Its strict < then leaves ties with the
            // customer that comes first in activeCustomers.
            for (int i = customers.Count; --i >= 0;) 
            {
                var customer = customers[i];
                if (customer.GetCurrentStateType() == askForServiceType && customer.currentOrder.service is ProductRequest) //if customer is waiting for a product request
                {
                    // Customers are skipped when the hero is working at their station or when they
                    // are working themselves.
                    if (Hero.Instance.currentStation == customer.currentStation && Hero.Instance.Character.work) continue;
                    if (customer.Character.work) continue;
                    customersAskingForProduct.Add(customer);
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the list is empty or every mood in it is dead.
    /// </summary>
    private Customer GetLowestMoodCustomer(List<Customer> customers) 
    {
        Customer lowestMoodCustomer = null;

        for (int i = customers.Count; --i >= 0;)
        {
            var customer = customers[i];
            if (lowestMoodCustomer == null) 
            {
                if(customer.mood.IsDead()) continue;
                lowestMoodCustomer = customer;
                continue;
            }

            if (customer.mood.IsDead()) continue;
            if (customer.mood.GetCurrentMood() < lowestMoodCustomer.mood.GetCurrentMood()) //current is higher than candidate ?
            {
                lowestMoodCustomer = customer;
            }
        }

        return lowestMoodCustomer;
    }

    public override bool WantToShowHint()
    {
        GetCustomersAskingForProduct();
        if (customersAskingForProduct.Count < 1)
        {
            this.helpedCustomer = null;
            ingredientsForAskedProduct = null;
            return false;
        }

        Customer helpedCustomer = GetLowestMoodCustomer(customersAskingForProduct);
        if (!helpedCustomer)
        {
            this.helpedCustomer = null;
            ingredientsForAskedProduct = null;
            return false;
        }

        // The same inventory check as GetGameButtonHint: the hint is not wanted while the hero
        // already holds the product.
        if (Hero.Instance.Inventory.Contains((helpedCustomer.currentOrder.service as ProductRequest).product)) return false;

        return true;
    }
}
