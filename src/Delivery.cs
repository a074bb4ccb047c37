/*
 * Serializable settings for a single delivery: animations, timing, the parcel carried, the stock
 * object shown once delivered, the delivery man prefab and the requested product. Init binds it to
 * its DeliveryObjective and prepares these scene objects before any delivery man appears.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class Delivery
{
    public DeliveryObjective owner { get; private set; }
    public GameObject instanciedObject { get; private set; }

    [FormerlySerializedAs("giveAnimation")] [SerializeField] public TimedAnimation deliveryManExchangeAnimation;
    [FormerlySerializedAs("takeAnimation")] [SerializeField] public TimedAnimation heroExchangeAnimation;
    [SerializeField] public TimedAnimation stockAnimation;

    [SerializeField] public int giveTime;
    [SerializeField] public GameObject carriedObjectPrefab;
    [SerializeField] public GameObject stockObject;
    [SerializeField] public DeliveryMan deliveryManPrefab;
    [SerializeField] public int cancelDelay;
    public AnchorPoint stockPosition { get; set; }

    [SerializeField] public ProductRequest product;

    public void Init(DeliveryObjective owner, int index)
    {
        this.owner = owner;

        // A cancelDelay of 0 falls back to the duration of the owner's appearance parameters.
        if (cancelDelay == 0)
            cancelDelay = owner.appearances.Duration;

        if (carriedObjectPrefab)
        {
            // Each delivery gets its own hidden parcel instance, named after its index in the
            // owner's array, e.g. "Parcel 2".
            instanciedObject = Object.Instantiate(carriedObjectPrefab);
            instanciedObject.gameObject.name = "Parcel " + index;
            instanciedObject.SetActive(false);
        }

        if (stockObject)
        {
            // The stock object stays hidden until DeliveryObjective.OnDeliverySuccess shows it.
            stockObject.SetActive(false);
        }
    }
}
