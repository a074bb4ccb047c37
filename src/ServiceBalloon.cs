using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The balloon over a customer showing the service it asks for; clicking it raises
/// serviceBalloonClicked for that customer.
/// </summary>
public class ServiceBalloon : Balloon
{
    private static readonly int MistakeTrigger = Animator.StringToHash("Mistake");

    [SerializeField]
    public Image serviceImage;

    [HideInInspector]
    public Customer Customer;

    private Service service;
    private Sprite serviceSprite;

    public Service Service => service;

    public void InitWithService(Service theService)
    {
        service = theService;
        serviceSprite = theService ? theService.GetBalloonSprite() : null;
        ChangeBalloonDisplayedSprite(serviceSprite);
        if (pointable && parentCanvas)
        {
            pointable.ActivateUIPointable(parentCanvas.transform.position, true);
        }
    }

    public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
    {
        if (serviceImage)
        {
            serviceImage.sprite = newSprite;
        }
    }

    // While a station is broken, the services it cannot provide show the replacement sprite; a
    // null sprite puts the real service sprite back.
    public void ReplaceWithFakeService(Sprite replacementSprite, List<Service> unavailableServices)
    {
        bool replace = replacementSprite && service && unavailableServices != null && unavailableServices.Contains(service);
        ChangeBalloonDisplayedSprite(replace ? replacementSprite : serviceSprite);
    }

    public void DisplayMistake()
    {
        if (BalloonAnimator)
        {
            BalloonAnimator.SetTrigger(MistakeTrigger);
        }
    }

    public void OnClicked()
    {
        if (Customer != null)
        {
            GameEventSystem.Events.serviceBalloonClicked.Invoke(Customer);
        }
        else
        {
            Debug.LogError("Service balloon was clicked but it has no customer");
        }
    }

    public void OnPointerEnter()
    {
        if (Customer)
        {
            Customer.OnPointerEnter();
        }
    }

    public void OnPointerExit()
    {
        if (Customer)
        {
            Customer.OnPointerExit();
        }
    }
}
