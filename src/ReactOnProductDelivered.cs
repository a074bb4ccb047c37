/*
 * Advances the base event list when the hero starts serving a customer whose order is a
 * ProductRequest for the configured product, optionally at one station.
 */
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

public class ReactOnProductDelivered : ReactOnEventBase
{
    [SerializeField]
    private Product reactOnProduct;
    [SuffixLabel("Optional")]
    [SerializeField]
    private Station _onStation;


    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.heroStartedCustomerInteraction.AddListener(
                OnHeroStartsWorking
                );
        }

    }

    private void OnHeroStartsWorking(Customer arg0)
    {
        // An order for any other service type yields null here and is skipped.
        var req = arg0.currentOrder.service as ProductRequest;
        if (req != null && req.product == reactOnProduct)
        {
            if (_onStation == null || _onStation == arg0.currentStation)
            {
                ExecuteNextEvent();
            }
        }
    }
}
